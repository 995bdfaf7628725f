/*
 * Shows a radial choice panel of up to three buttons around a building. ShowPanel moves the panel
 * to the first BubbleInfo's position, lays the buttons out on a 160-unit arc facing away from
 * nearby screen edges, and wires each button to hide the panel and report its index to the sender.
 * Hovering a button shows CLevelController's shared bubble for the matching BubbleInfo. The panel
 * is hidden by moving it away rather than deactivating it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

namespace game
{
    public class BuildingPanel : MonoBehaviour
    {
        /// <summary>
        /// Set in Start; other code reaches the panel through this.
        /// </summary>
        public static BuildingPanel Instance;

        List<BubbleInfo> bubbleInfos = new List<BubbleInfo>();
        RectTransform bubbleRectTransform;

        [SerializeField]
        Text Title;

        private readonly List<Text> incomeTexts = new List<Text>();
        private readonly List<Text> needTexts = new List<Text>();
        private readonly List<Image> incomeImage = new List<Image>();
        private readonly List<Image> needImage = new List<Image>();
        private Text nowText;
        private Image nowImage;
        private Text afterText;
        private Image afterImage;

        private Color defaultColor;
        private Color brightColor;

        void Start()
        {
            Instance = this;
            gameObject.SetActive(true);
            bubbleRectTransform = gameObject.GetComponent<RectTransform>();
        }

        void Update()
        {

        }

        /// <summary>
        /// Button i is paired with _infos[i], so the list needs an entry for each button.
        /// </summary>
        internal void ShowPanel(List<BubbleInfo> _infos, IBuildingPanelUser sender)
        {
            bubbleInfos = _infos;
            bubbleRectTransform.position = new Vector3(_infos[0].position.x, bubbleInfos[0].position.y, -10);
            SetButtonsPosition(bubbleRectTransform.anchoredPosition);
            Button[] buttomArray = GetComponentsInChildren<Button>();
            int index = 0;
            foreach (var button in buttomArray)
            {
                // Copied per iteration so each lambda captures its own index.
                int id = index;
                index++;
                button.onClick.RemoveAllListeners();
                // HidePanel is added before Choice, so the panel hides first on click.
                button.onClick.AddListener(HidePanel);
                button.onClick.AddListener(() => sender.Choice(id));
                var hero = button.GetComponentsInChildren<Image>()[1];
                hero.sprite = bubbleInfos[id].bigSprite;
                // Cleared after use so the hover bubble, which hides its picture when the sprite
                // is null, does not repeat the image; this changes the caller's BubbleInfo.
                bubbleInfos[id].bigSprite = null;
                // Unaffordable choices get a half-transparent hero and a fully transparent backing
                // image.
                hero.color = CLevelController.Instance.EnoughResources(bubbleInfos[id].needRes, false) ? Color.white : new Color(1, 1, 1, 0.5f);
                button.GetComponentsInChildren<Image>()[0].color = CLevelController.Instance.EnoughResources(bubbleInfos[id].needRes, false) ? Color.white : new Color(1, 1, 1, 0);
                bubbleInfos[id].position = GetBubblePosition(button.transform);
                // Near-zero delay so the hover bubble is placed on the next Update instead of
                // after the default 0.2 seconds.
                bubbleInfos[id].deltaTime = 0.0000001f;

                var trigger = button.GetComponent<EventTrigger>();
                // Each button needs PointerEnter and PointerExit entries already present on its
                // EventTrigger; earlier listeners are replaced.
                EventTrigger.Entry enterEntry = trigger.triggers.Find(t => t.eventID == EventTriggerType.PointerEnter);
                enterEntry.callback.RemoveAllListeners();
                enterEntry.callback.AddListener((BaseEventData data) =>
                {
                    CLevelController.Instance.Bubble.ShowBubble(bubbleInfos[id], gameObject);
                });
                EventTrigger.Entry exitEntry = trigger.triggers.Find(t => t.eventID == EventTriggerType.PointerExit);
                exitEntry.callback.RemoveAllListeners();
                exitEntry.callback.AddListener((BaseEventData data) =>
                {
                    // Passes this panel as sender so only a bubble it opened is hidden.
                    CLevelController.Instance.Bubble.HideBubble(gameObject);
                });
            }
        }

        Vector2 GetBubblePosition(Transform button)
        {
            // Pushes the bubble outward from the panel centre, stretched more along x, then one
            // unit down; a button at local (0,160) gives its position plus (0,0.5).
            Vector3 direction = button.localPosition.normalized;
            direction.x *= 2;
            direction.y *= 1.5f;
            return button.position + direction + Vector3.down*1;
        }

        void SetButtonsPosition(Vector3 panelPosition)
        {
            var borderX = transform.parent.GetComponent<RectTransform>().sizeDelta.x;
            Vector2 middleBorder = new Vector2(borderX / 2-160, 150);
            // Buttons point down when the panel is above y 150 and up otherwise; past the side
            // border they also lean toward the centre.
            Vector2 firstDirection = new Vector2(0, panelPosition.y > middleBorder.y ? -1 : 1);
            if (Math.Abs(panelPosition.x) > middleBorder.x)
            {
                firstDirection.x = -Math.Sign(panelPosition.x);
            }
            firstDirection.Normalize();

            Vector2[] positions = new Vector2[3];
            positions[1] = firstDirection * 160;
            // The middle button sits 160 along the direction, the others at plus and minus 40
            // degrees. Pointing up, (0,1): positions[1] = (0,160), positions[2] ≈ (-102.8,122.6),
            // positions[0] ≈ (102.8,122.6); pointing down, the flipped sign still keeps index 2 on
            // the left.
            float angl = 40 * (firstDirection.y < 0 || firstDirection.x == 1? -1 : 1);
            positions[2] = RotationToAngle(positions[1], angl);
            positions[0] = RotationToAngle(positions[1], -angl);

            int index = 0;
            foreach(var button in GetComponentsInChildren<Button>())
            {
                // Assumes at most three buttons, one per computed position.
                button.GetComponent<RectTransform>().anchoredPosition = positions[index];
                index++;
            }
        }

        Vector2 RotationToAngle(Vector2 a, float angl)
        {
            Vector2 b;

            // 0.017453292 is pi/180, converting degrees to radians for a counter-clockwise
            // rotation.
            float s = Mathf.Sin(0.017453292f * angl);
            float c = Mathf.Cos(0.017453292f * angl);

            b.x = (a.x * c) - (a.y * s);
            b.y = (a.x * s) + (a.y * c);

            return b;
        }


        public void HidePanel()
        {
            // Moves the panel out of view instead of deactivating it.
            bubbleRectTransform.position = new Vector3(-20, -20, 100);
        }
    }
}
