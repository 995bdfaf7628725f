/*
 * Shows a grid of wallpaper thumbnails read from a folder under the working directory, opens one
 * at full size, and copies a chosen resolution of it into a folder in the user's Documents. Awake
 * prepares that target folder and Start fills the thumbnails. showBigImage, setPictureResolution
 * and hideBigImage then share imageName and resolution, so a resolution can only be saved after an
 * image has been opened and while its panel is current.
 */
using game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;

namespace game
{
public class CWallpaperController : MonoBehaviour
{
    public GameObject SmallePicturesPanel;
    public Panel BigPicturePanel;
    public Image BigPicture;
    public Button setWallPapersButton;
    public List<Image> small_images;
    public Text text;

    /// <summary>
    /// Relative path, so File.Exists and File.Copy resolve it against the process working
    /// directory; each thumbnail file is named after its GameObject plus ".jpg".
    /// </summary>
    private string resource_path = "assets/wallpapers/";
    string save_to_str;
    string document_path;

    string imageName;
    string resolution;
    
    private void Awake()
    {
        document_path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        save_to_str = TextReplaceController.GetTextWithParameter<string>("saveTo", Application.productName + "_Wallpapers");
        // The trailing slash matters, because later paths are joined to document_path by plain
        // string concatenation rather than Path.Combine.
        document_path = Path.Combine(document_path, Application.productName + "_Wallpapers/");

        Directory.CreateDirectory(document_path);
    } 
    void Start()
    {
        foreach (var im in small_images)
        {
            string tempName = resource_path + im.gameObject.name + ".jpg";
            Debug.Log("Load Sprite");
            Debug.Log("image name :" + tempName);
            Debug.Log("image exist :" + File.Exists(tempName));

            im.sprite = CommonIncludes.LoadNewSprite(resource_path + im.gameObject.name + ".jpg",null,100.0f,true);
            Debug.Log("result :" + im.sprite);
        }
    }
    void OnEnable()
    {
        hideBigImage();
    }
    public void showBigImage(Image image)
    {
        imageName = image.gameObject.name;
        // Strips a nine-character size suffix starting at the last '(', so a thumbnail named
        // "forest(640x360)" becomes "forest". A name with no '(' or a shorter suffix makes Remove
        // throw.
        imageName = imageName.Remove(imageName.LastIndexOf('('), 9);
        BigPicture.sprite = CommonIncludes.LoadNewSprite(resource_path + imageName + "(1920x1080).jpg", null, 100.0f, true);
        setWallPapersButton.interactable = false;
        changeState(true);
    }
    public void hideBigImage()
    {
        changeState(false);
        if (BigPicture.sprite)
        {
            // The full-size texture is destroyed along with the sprite, so each open and close
            // cycle does not keep it alive.
            Destroy(BigPicture.sprite.texture);
        }
        BigPicture.sprite = null;
    }

    private void changeState(bool isBigButtonActiv)
    {
        if (isBigButtonActiv)
        {
            BigPicturePanel.Open();
        }
        else
        {
            BigPicturePanel.Close();
        }
        SmallePicturesPanel.SetActive(!isBigButtonActiv);
    }
    public void setPictureResolution(string res)
    {
        text.text = save_to_str;
        // The label is set before this check; the copy runs only while the big picture panel is
        // showing, because imageName comes from the last showBigImage.
        if (!BigPicturePanel.IsCurrent) return;
        resolution = res;           
        // Example: imageName "forest" and res "(1920x1080)" copy forest(1920x1080).jpg. An
        // existing copy in Documents is never overwritten, and a missing source is skipped without
        // error while the button is still enabled.
        if (!File.Exists(document_path + getFullName()))
        {
            if (File.Exists(resource_path + getFullName()))
            {
                File.Copy(resource_path + getFullName(), document_path + getFullName());
            } 
        }
        setWallPapersButton.interactable = true;
    }

    public void onBackButtonPress()
    {
        if (BigPicturePanel.IsCurrent)
        {
            hideBigImage();
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
    public void goToFolder()
    {
        if (!Directory.Exists(document_path))
        {
            Directory.CreateDirectory(document_path);
        }
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(document_path) { UseShellExecute = true });
    }

    private string getFullName()
    {
        return imageName + resolution + ".jpg";
    }
}
}
