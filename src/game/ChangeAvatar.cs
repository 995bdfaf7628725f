/*
 * On entering its animator state, switches the Animator to the avatar_death avatar.
 */
using UnityEngine;

namespace game
{
    public class ChangeAvatar : StateMachineBehaviour
    {
        public Avatar avatar_walk;
        public Avatar avatar_death;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.avatar = avatar_death;
        }
    }
}
