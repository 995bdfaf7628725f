/*
 * A viewer for the children of the object named "3D". A dropdown picks which model is shown, and
 * the arrow keys spin it. Each time a model is shown, or the application regains focus, its
 * textures are reloaded from image files on disk. Per-model timestamps ensure that only files
 * written since the last check are loaded again, so edited textures appear without a restart.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class Helper3D : MonoBehaviour
{
    List<Transform> models;
    int curentModel;
    List<List<PropertyBlockHolder>> modelsProperty;
    List<System.DateTime> lastChecks;
    Text UsingTextures;
    
    void Start ()
    {
        Transform checked_models = GameObject.Find("3D").transform;
        models = new List<Transform>(checked_models.childCount);
        List<string> options = new List<string>(checked_models.childCount);
        modelsProperty = new List<List<PropertyBlockHolder>>(checked_models.childCount);
        lastChecks = new List<System.DateTime>(checked_models.childCount);
        
        for (int i = 0; i < checked_models.childCount; ++ i)
        {
            lastChecks.Add(System.DateTime.MinValue);
            models.Add(checked_models.GetChild(i));
            // Each model is switched on while its PropertyBlockHolders are collected, then hidden
            // again.
            models[i].gameObject.SetActive(true);
            options.Add(models[i].name);
            modelsProperty.Add(new List<PropertyBlockHolder>());
            modelsProperty[i].AddRange(checked_models.GetChild(i).GetComponentsInChildren<PropertyBlockHolder>(true));
            models[i].gameObject.SetActive(false);
        }
        UsingTextures = GameObject.Find("UsingTextures").GetComponentInChildren<Text>();
        Dropdown dd = GetComponentInChildren<Dropdown>();
        dd.AddOptions(options);
        dd.onValueChanged.AddListener(showModel);
        dd.value = 0;
        // curentModel starts at 0, so this first call hides and reshows the same model.
        showModel(0);

    }
	
	// Update is called once per frame
	void Update ()
    {
        if(Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow))
        {
            // Rotates at 40 degrees per second around the local Y axis.
            float angle = Input.GetKey(KeyCode.LeftArrow) ? 40.0f : -40.0f;
            models[curentModel].localRotation *= Quaternion.Euler(0, angle * Time.deltaTime,0);
        }
            
    }

    void showModel(int index)
    {
        models[curentModel].gameObject.SetActive(false);
        models[index].gameObject.SetActive(true);
        curentModel = index;
        checkTextures();
        string texts = "";
        foreach (var item in modelsProperty[curentModel])
        {
            texts += item.MainTex.name + "\r\n";
        }
        UsingTextures.text = texts;
    }
    void checkTextures()
    {
        // Guards against focus events that arrive before Start has built the lists.
        if (modelsProperty == null)
            return;
        foreach (var item in modelsProperty[curentModel])
        {
            Texture texture = LoadNewTexture(item.MainTex.name, lastChecks[curentModel]);
            if (texture)
            {
                item.MainTex = texture;
            }
        }
        // Recording the time after loading means later checks skip files that have not changed.
        lastChecks[curentModel] = System.DateTime.Now;
    }
    string subDirName = "assets/textures/";
    Texture LoadNewTexture(string fileName, System.DateTime lastCheck, float PixelsPerUnit = 100.0f, bool isMinimazed = true)
    {
        string filePath = subDirName + fileName ;
        // The path is relative to the working directory, and .jpg wins when both a .jpg and a .png
        // file exist.
        if (!System.IO.File.Exists(filePath + ".jpg") && !System.IO.File.Exists(filePath +".png"))
            return null;
        filePath += System.IO.File.Exists(filePath + ".jpg")  ? ".jpg" : ".png";
		// The first check compares against DateTime.MinValue, so any existing file loads.
		if(System.IO.File.GetLastWriteTime(filePath) < lastCheck)
			return null;
		byte[] pngBytes = System.IO.File.ReadAllBytes(filePath);
		Texture2D tex = new Texture2D(4, 4, TextureFormat.ARGB32, isMinimazed);
		// Keeping the file name as the texture name lets the next check find the same file again.
		tex.name = fileName;
		// LoadImage resizes the 4x4 placeholder to the image's real size.
		if (tex.LoadImage(pngBytes)) {
            return tex;
		}
		return null;
	}

	void OnApplicationFocus(bool hasFocus)
	{
        if (hasFocus)
            checkTextures();
	}
}
