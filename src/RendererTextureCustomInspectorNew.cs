/*
 * Copies a RenderTexture into a Texture2D and writes it as a PNG file to a fixed path.
 */
using UnityEngine;
using System.IO;

public class RendererTextureCustomInspectorNew : MonoBehaviour
{
    public RenderTexture a;

    private void DumpRenderTexture()
    {
        if (a == null)
            return;

        RenderTexture active = RenderTexture.active;
        Texture2D dst = new Texture2D(a.width, a.height);
        // ReadPixels reads from the active RenderTexture, so the target is swapped in and the
        // previous one restored afterwards.
        RenderTexture.active = a;
        dst.ReadPixels(new Rect(0f, 0f, a.width, a.height), 0, 0);
        dst.Apply();
        File.WriteAllBytes("D:/111.png", dst.EncodeToPNG());
        RenderTexture.active = active;
    }
}
