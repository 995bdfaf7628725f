/*
 * On start, replaces the Image's sprite with logo.png from the StreamingAssets Logos folder,
 * passing the current sprite to the loader, then resizes the image to the sprite's native size.
 */
using UnityEngine.UI;
using UnityEngine;

namespace game
{
    public class CLogoChange : MonoBehaviour
    {
        void Start()
        {
            LoadLogoSprite();
        }

        private void LoadLogoSprite()
        {
            var path = Application.streamingAssetsPath + "/Logos/logo.png";
            Image logoImage = GetComponent<Image>();
            logoImage.sprite = CommonIncludes.LoadNewSprite(path, logoImage.sprite, 100f, false);
            logoImage.SetNativeSize();
        }
    }
}
