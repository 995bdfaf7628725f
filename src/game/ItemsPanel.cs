/*
 * Base for panels of images with a hover tip. A subclass registers named groups with AddGroup,
 * then calls PanelAwake, which fills each list with the Images under the child of that name, uses
 * the first group as Items and hides the Tip. Mouse handlers turn an Image into its index in Items
 * and pass it to virtual hooks. PanelOnEnable runs from Start and on every later enable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public abstract class ItemsPanel : MonoBehaviour
    {
        /// <summary>
        /// Only used between AddGroup and PanelAwake, which clears it.
        /// </summary>
        private List<KeyValuePair<string, List<Image>>> GroupsAndNames = new List<KeyValuePair<string, List<Image>>>();

        public float itemSize = 0;

        protected List<Image> Items;
        protected List<Text> TipTexts = new List<Text>();
        protected GameObject Tip;
        protected bool isFirstEnable = true;

        int lastIndex;

        protected void AddGroup(string name, List<Image> group)
        {
            GroupsAndNames.Add(new KeyValuePair<string, List<Image>>(name, group));
        }

        protected void PanelAwake()
        {
            foreach (KeyValuePair<string, List<Image>> v in GroupsAndNames)
            {
                Transform child = transform.Find(v.Key);

                if (child != null)
                {
                    // A group whose child is missing keeps its list as it was.
                    v.Value.AddRange(child.GetComponentsInChildren<Image>());
                }
            }
            // A child named "Tip" is required.
            Transform tip = transform.Find("Tip");
            Tip = tip.gameObject;
            TipTexts.AddRange(tip.GetComponentsInChildren<Text>());
            // Hides the tip at startup; this also calls PanelOnMouseExit.
            OnMouseExit();
            // Only the first group becomes Items; the others are filled, but only the subclass
            // holds them.
            if (GroupsAndNames.Count > 0)
                Items = GroupsAndNames[0].Value;
            GroupsAndNames.Clear();
        }

        void OnEnable()
        {
            // The first OnEnable comes before Start, so PanelOnEnable is left to Start to avoid a
            // second call.
            if (isFirstEnable) {
                return;
            }
            PanelOnEnable();
        }
        void Start()
        {
            isFirstEnable = false;
            PanelOnEnable();
        }

        public void OnMouseExitImage()
        {
            OnMouseExit();
            // PanelOnMouseExit runs twice here, once inside OnMouseExit and once directly.
            PanelOnMouseExit();
        }

        public void OnMouseDownImage(Image curent)
        {
            int index = getIndexByImage(curent);
            if (index < 0) { return; }
            PanelOnMouseDown(index);
        }

        public void OnMouseOverImage(Image curent)
        {
            int index = getIndexByImage(curent);
            if (index < 0) { return; }
            // Moving from one item to another first runs the exit of the old one; lastIndex starts
            // at 0.
            if (lastIndex != index)
            {
                OnMouseExit();
            }
            ShowTip(curent.transform.position);
            PanelOnMouseOver(index);
            lastIndex = index;
        }

        int getIndexByImage(Image image)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] == image)
                {
                    return i;
                }
            }
            // Images not in Items return -1, and the handlers ignore them.
            return -1;
        }

        internal virtual void ShowTip(Vector3 position)
        {
            if (Tip == null) { return; }
            Tip.transform.position = position;
            Tip.gameObject.SetActive(true);
        }
        internal virtual void OnMouseExit()
        {
            Tip.gameObject.SetActive(false);
            PanelOnMouseExit();
        }

		internal virtual void PanelOnEnable()
		{
		}
        internal virtual void PanelOnMouseOver(int index)
        {
        }

        internal virtual void PanelOnMouseDown(int index)
        {
        }

        internal virtual void PanelOnMouseExit()
        {
        }
    }
}
