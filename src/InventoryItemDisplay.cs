/*
 * Every frame, shows how many of one item the player holds. The count comes from the level
 * controller's resource table, keyed by this item's sprite, and is 0 when the sprite has no entry.
 * The display registers itself with the controller in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using game;

public class InventoryItemDisplay : MonoBehaviour
{
    public Sprite ItemSprite;
    public TextMesh ItemCount;

    private CLevelController _levelController;

    void Start()
    {
        _levelController = CLevelController.Instance;
        _levelController.RegisterInventoryDisplayPanel(this);
    }

    void Update()
    {
        if (_levelController.PlayersResources.ContainsKey(ItemSprite))
            ItemCount.text = _levelController.PlayersResources[ItemSprite].ToString();
        else
            ItemCount.text = "0";
    }

}
