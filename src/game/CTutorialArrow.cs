/*
 * Places and animates one tutorial arrow for a CTutorialHint. InitializeByParent resolves the
 * target from a button, a button name searched under the level controller, or an
 * InteractableObject, and hooks clicks or state changes to a countdown. When stopCount reaches
 * zero the arrow reports through ArowDeactiv and deactivates. Update shows the arrow only after
 * Show and while the target is active, bobs it, and follows an InteractableObject target.
 */
using game;
using Interactable;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CTutorialArrow : MonoBehaviour
    {
        private Button tipButton;
        private string tipObjectName;
        private GameObject tipObject;
        private InteractableObject universalObject;
        private int stopCount = 1;
        private bool isUniversalObject;
        private bool isShow = false;
        private CTutorialHint parent;
        private Image self;

        private float time;
        private Transform arrowTransform;
        public void InitializeByParent(CTutorialHint _parent, TutorialArrowConfig config)
        {
            tipButton = config.tipButton;
            tipObjectName = config.tipObjectName;
            universalObject = config.universalObject;
            stopCount = config.stopCount;

            //Hide arrow immeadetly
            GetComponentInChildren<Image>().enabled = false;

            parent = _parent;
            if (tipButton )
            {
                tipObject = tipButton.gameObject;
            }
            else if (tipObjectName != "")
            {
                // The search includes inactive buttons and does not stop at a match, so the last
                // button with that name wins.
                var buttons = CLevelController.Instance.transform.GetComponentsInChildren<Button>(true);
                foreach (var button in buttons)
                {
                    if (button.name == tipObjectName)
                    {
                        tipButton = button;
                    }
                }
                // If no button matches, the arrow counts as done and is put away.
                if (tipButton == false)
                {
                    parent.ArowDeactiv();
                    gameObject.SetActive(false);
                    return;
                }
                tipObject = tipButton.gameObject;
            }
            if (tipButton)
                tipButton.onClick.AddListener(() => DecreaseStopCount());
            // An InteractableObject takes over placement from any button target, while a button
            // found above still counts its clicks.
            if (universalObject)
            {
                var mImage = universalObject.transform.Find("main_image");
                if (mImage)
                {
                    tipObject = mImage.gameObject;
                }
                else
                {
                    tipObject = universalObject.gameObject;
                }
                isUniversalObject = true;
                universalObject.OnStateChange.AddListener(DecreaseStopCount);
            }
            SetTransform();

            isShow = false;
            // A starting count of zero or less reports done at once, while the arrow itself stays
            // active.
            if (stopCount <= 0)
                parent.ArowDeactiv();

            self = gameObject.GetComponentInChildren<Image>();
            if (config.isHide)
            {
                self.gameObject.SetActive(false);
            }
            arrowTransform = transform.GetChild(0);
        }

        public void Show()
        {
            isShow = true;
            if (transform.position.y > 4.5)
            {//dirty hack for constelation task at level 35
                transform.localRotation = Quaternion.Euler(0, 0, 120);
            }
        }

        void SetTransform()
        {
            transform.localScale = Vector3.one;
            transform.position = tipObject.transform.position;
            // Casting to Vector2 drops z, so the arrow keeps the target's x and y but sits at
            // local depth 0.
            transform.localPosition = (Vector2)transform.localPosition;
        }

        /// <summary>
        /// Matches the OnStateChange listener signature, so the same method can be added and later
        /// removed.
        /// </summary>
        private void DecreaseStopCount(EventInfo i)
        {
            DecreaseStopCount();
        }
        private void DecreaseStopCount()
        {
            stopCount--;
            if (stopCount <= 0)
            {
                parent.ArowDeactiv();
                gameObject.SetActive(false);
                if (isUniversalObject)
                {
                    universalObject.OnStateChange.RemoveListener(DecreaseStopCount);
                }
            }
        }
        void Update()
        {
            self.enabled = isShow && tipObject.activeInHierarchy;
            UpAndDown();
            if (!isUniversalObject)
                return;
            // Only an InteractableObject target is followed every frame; a button target is placed
            // once.
            SetTransform();
        }

        void UpAndDown()
        {
            // Unscaled time keeps the bobbing going while the game is paused; the offset swings 25
            // units either way with a period of about 3.1 seconds.
            time += Time.unscaledDeltaTime * 2;
            arrowTransform.localPosition = new Vector3(0, Mathf.Sin(time) * 25);
        }
    }
}
