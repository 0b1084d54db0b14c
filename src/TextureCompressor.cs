/*
 * Shrinks a texture to fit maximum dimensions while keeping its aspect ratio, then decodes it
 * again into a new texture requested in the target format. DownsizeTexture draws the source into a
 * temporary RenderTexture and reads the pixels back. CompressTexture encodes that result as PNG,
 * loads it into the new texture and destroys the intermediate one.
 */
using UnityEngine;

public class TextureCompressor : MonoBehaviour
{
    public static Texture2D CompressTexture(Texture2D sourceTexture, TextureFormat targetFormat, int maxWidth, int maxHeight)
    {
        Texture2D resizedTexture = DownsizeTexture(sourceTexture, maxWidth, maxHeight);

        byte[] imageData = resizedTexture.EncodeToPNG();

        Texture2D compressedTexture = new Texture2D(resizedTexture.width, resizedTexture.height, targetFormat, false);
        compressedTexture.LoadImage(imageData);

        Destroy(resizedTexture);

        return compressedTexture;
    }

    private static Texture2D DownsizeTexture(Texture2D texture, int maxWidth, int maxHeight)
    {
        // Example: 2000x1000 with a 1024x1024 limit gives width 1024 and height 512. A 1000x2000
        // source first gives 1000x2000, then height is capped at 1024 and width becomes 512.
        float aspectRatio = (float)texture.width / texture.height;
        int newWidth = Mathf.Min(texture.width, maxWidth);
        int newHeight = Mathf.RoundToInt(newWidth / aspectRatio);

        if (newHeight > maxHeight)
        {
            newHeight = maxHeight;
            newWidth = Mathf.RoundToInt(newHeight * aspectRatio);
        }

        RenderTexture rendTemp = new RenderTexture(newWidth, newHeight, 0);
        RenderTexture.active = rendTemp;

        Graphics.Blit(texture, rendTemp);

        Texture2D resizedTexture = new Texture2D(newWidth, newHeight, TextureFormat.RGBA32, false);
        resizedTexture.ReadPixels(new Rect(0, 0, newWidth, newHeight), 0, 0);
        resizedTexture.Apply();

        RenderTexture.active = null;
        Destroy(rendTemp);

        return resizedTexture;
    }
}
