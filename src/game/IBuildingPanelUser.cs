/*
 * Has no access modifier, so it is internal to its assembly. Implementers receive a chosen index
 * through Choice.
 */
using UnityEngine;

namespace game
{
    interface IBuildingPanelUser
    {
        void Choice(int i);
    }
}
