/*
 * Toggle that shows StateOnSprite when on and the image's starting sprite when off. The off sprite
 * is captured in Start, after the base setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSpriteSwap : Toggle
{
    [SerializeField]
    public Sprite StateOnSprite;
    
    private Sprite _stateOffSprite;

    protected override void Start()
    {
        base.Start();
        _stateOffSprite = image.sprite;
        onValueChanged.AddListener((val) =>
        {
            image.sprite = (val) ? StateOnSprite : _stateOffSprite;
        });
    }
}
