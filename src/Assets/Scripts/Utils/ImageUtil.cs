/*
 * Loads Facebook profile pictures into UI Images with at most one download per id at a time.
 * SetHeadImage serves cached sprites at once and queues images whose id is already downloading.
 * Otherwise it starts the LoadHead coroutine, which fills every queued image when the download
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Facebook profile pictures: SetHeadImage shows the picture of a Facebook id on an Image,
    /// downloaded once and kept for the run. Without a network the image keeps its sprite.
    /// </summary>
    public class ImageUtil : MonoSingleton<ImageUtil>
    {
        private const string PICTURE_URL = "https://graph.facebook.com/{0}/picture?type=normal";

        /// <summary>
        /// Downloaded sprites by id, kept for the life of this component.
        /// </summary>
        private readonly Dictionary<string, Sprite> heads = new Dictionary<string, Sprite>();
        /// <summary>
        /// Images waiting on a running download; an id is present here exactly while its download
        /// runs.
        /// </summary>
        private readonly Dictionary<string, List<Image>> waiting = new Dictionary<string, List<Image>>();

        public void SetHeadImage(string InFbId, Image InImage)
        {
            if (string.IsNullOrEmpty(InFbId) || null == InImage)
            {
                return;
            }
            Sprite sprite;
            if (heads.TryGetValue(InFbId, out sprite))
            {
                InImage.sprite = sprite;
                return;
            }
            List<Image> images;
            if (waiting.TryGetValue(InFbId, out images))
            {
                // A download for this id is running; the image is filled when it ends.
                images.Add(InImage);
                return;
            }
            waiting.Add(InFbId, new List<Image> { InImage });
            StartCoroutine(LoadHead(InFbId));
        }

        private IEnumerator LoadHead(string InFbId)
        {
            Sprite sprite = null;
            using (WWW www = new WWW(string.Format(PICTURE_URL, InFbId)))
            {
                while (!www.isDone)
                {
                    yield return null;
                }
                if (string.IsNullOrEmpty(www.error) && null != www.bytes && www.bytes.Length > 0)
                {
                    // The 2x2 size is only a starting size; LoadImage resizes the texture to the
                    // picture.
                    Texture2D texture = new Texture2D(2, 2);
                    if (texture.LoadImage(www.bytes))
                    {
                        sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
                        sprite.name = InFbId;
                    }
                }
            }

            List<Image> images = waiting[InFbId];
            // The id leaves the queue even when the download failed, so a later call starts a
            // fresh download.
            waiting.Remove(InFbId);
            if (null == sprite)
            {
                // On failure nothing is cached and the queued images keep their current sprites.
                yield break;
            }
            heads[InFbId] = sprite;
            foreach (Image image in images)
            {
                // Images destroyed while waiting compare equal to null and are skipped.
                if (null != image)
                {
                    image.sprite = sprite;
                }
            }
        }
    }
}
