/*
 * Turns mouse input on the object's 2D collider into inspector-configured events, and shows or
 * hides the info bubble. The collider's enabled flag is the single switch for interaction:
 * disabling it stops hover and click events and hides the bubble.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Interactable{
    public class InteractionController : MonoBehaviour
    {
        internal InteractableObject self; 
        Collider2D collider;
        
        [System.NonSerialized]
        public bool IsClickActive = true;
        
        [SerializeField]
        protected UnityEvent MouseEnterInteraction;
        [SerializeField]
        protected UnityEvent MouseLeftDownInteraction;
        [SerializeField]
        protected UnityEvent MouseRightDownInteraction;
        [SerializeField]
        protected UnityEvent MouseExitInteraction;

        public bool IsInteractionDisabled
        {
            // Interaction state is held only by the collider; no separate flag is kept.
            get { return !collider.enabled; }
            set
            {
                collider.enabled = !value;
                if (value)
                {
                    HideBubble();
                }
            }
        }

        internal void OnStartObject()
        {
            collider = GetComponent<Collider2D>();
            IsInteractionDisabled = false;
            self = GetComponent<InteractableObject>();
        }

        protected void OnMouseEnter()
        {
            if (IsInteractionDisabled)
                return;

            MouseEnterInteraction.Invoke();
        }

        public void OnMouseOver()
        {
            if (IsInteractionDisabled || !IsClickActive)
                return;

            // Clicks fire on button release while the pointer hovers. Left is button 0 and right
            // is button 1, and both can fire in the same frame.
            if (Input.GetMouseButtonUp(0))
            {
                MouseLeftDownInteraction.Invoke();
            }
            if (Input.GetMouseButtonUp(1))
            {
                MouseRightDownInteraction.Invoke();
            }
        }


        protected void OnMouseExit()
        {
            if (IsInteractionDisabled)
                return;

            MouseExitInteraction.Invoke();
        }

        public void ShowBubble()
        {
            // Listeners registered by InteractableObject and StateController fill the title,
            // position and resources into this fresh info before it is shown.
            game.BubbleInfo info = new game.BubbleInfo();
            self.OnBubbleInfoUpdate.Invoke(info);
            game.CLevelController.Instance.Bubble.ShowBubble(info, gameObject);
        }

        public void HideBubble()
        {
            game.CLevelController.Instance.Bubble.HideBubble(gameObject);
        }

        public void LateInvoke()
        {
            // Runs HandleInteraction 0.01 seconds later through a coroutine, so it does not run
            // inside the calling event.
            StartCoroutine(game.CommonIncludes.DoAfterSeconds(0.01f, self.HandleInteraction));
        }
    }
}
