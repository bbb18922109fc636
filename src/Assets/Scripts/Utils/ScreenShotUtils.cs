using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Screenshots for the share window.
    /// </summary>
    public static class ScreenShotUtils
    {
        /// <summary>
        /// Reads the area InRect of what InCamera shows now into a texture and puts it on InImage
        /// as a sprite named "ScreenShot"; the texture is returned.
        /// </summary>
        public static Texture2D ScreenShotCamera(Camera InCamera, Rect InRect, Image InImage)
        {
            if (null == InCamera)
            {
                return null;
            }
            Texture2D texture = new Texture2D((int)InRect.width, (int)InRect.height, TextureFormat.RGB24, false);
            texture.ReadPixels(InRect, 0, 0);
            texture.Apply();
            texture.name = "ScreenShot";
            if (null != InImage)
            {
                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, InRect.width, InRect.height), Vector2.one * 0.5f);
                sprite.name = texture.name;
                InImage.sprite = sprite;
            }
            return texture;
        }
    }
}
