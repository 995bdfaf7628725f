/*
 * Shows collected items as slots in a panel. On each enable, every child of the panel except the
 * last two is wrapped in a CInventoryUIObject. The static ChangeInventoryObject adds to the slot
 * already showing that sprite, or else claims the first slot with no sprite. Slots stay hidden
 * until their count first changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CUIinventory : MonoBehaviour
    {

        static CUIinventory Instance;

        CInventoryUIObject[] inventoryUI_list;

        public GameObject inventory_panel;

        void OnEnable()
        {
            Instance = this;
            // With 7 children, slots are built from children 0 to 4; the last two children are
            // never slots.
            inventoryUI_list = new CInventoryUIObject[inventory_panel.transform.childCount - 2];

            for (int i = 0; i < inventoryUI_list.Length; i++)
            {
                Transform child = inventory_panel.transform.GetChild(i);
                inventoryUI_list[i] = new CInventoryUIObject(child.gameObject);
            }
        }

        public static void ChangeInventoryObject(Sprite _sprite, int _count)
        {
            // Calls made before any instance is enabled, or made with a null sprite, are dropped.
            if (Instance == null)
            {
                return;
            }
            if (_sprite == null)
            {
                return;
            }

            for (int i = 0; i < Instance.inventoryUI_list.Length; i++)
            {
                CInventoryUIObject InventoryUIObject = Instance.inventoryUI_list[i];
                if (InventoryUIObject.getIconSprite() == _sprite)
                {
                    InventoryUIObject.changeCount(_count);
                    return;
                }
            }
            // If no slot matches and none is free, the item is not shown.
            for (int i = 0; i < Instance.inventoryUI_list.Length; i++)
            {
                CInventoryUIObject InventoryUIObject = Instance.inventoryUI_list[i];
                if (InventoryUIObject.getIconSprite() == null)
                {
                    InventoryUIObject.setIconSprite(_sprite);
                    InventoryUIObject.changeCount(_count);
                    return;
                }
            }
        }
    }

    class CInventoryUIObject
    {
        private GameObject base_image;
        private Text count_text;
        private ParticleSystem flash;
        private Image icon_image;
        private int count;

        public CInventoryUIObject(GameObject _base_image)
        {
            base_image = _base_image;
            // GetComponentsInChildren includes the object itself first, so index 1 is the next
            // Image found, used as the icon.
            icon_image = base_image.GetComponentsInChildren<Image>()[1];
            count_text = base_image.GetComponentInChildren<Text>();
            flash = base_image.GetComponentInChildren<ParticleSystem>();
            count = 0;
            setIconSprite(null);
            base_image.SetActive(false);
        }

        public void changeCount(int add)
        {
            // The count accumulates, and a negative add lowers it; the slot stays visible and
            // keeps its sprite even at zero.
            count += add;
            count_text.text = TextReplaceController.GetCulturedNumber(count);
            base_image.SetActive(true);
            flash.Stop();
        }

        public Sprite getIconSprite()
        {
            return icon_image.sprite;
        }

        public void setIconSprite(Sprite _sprite)
        {
            icon_image.sprite = _sprite;
        }

        public Vector2 getPosition()
        {
            return base_image.transform.position;
        }
    }
}
