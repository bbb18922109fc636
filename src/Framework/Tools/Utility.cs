using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Framework.Tools
{
    /// <summary>
    /// General helpers: files, random picks, arrays and UI layout.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// The MD5 of the file at InPath as 32 lower-case hex digits, or an empty string when the
        /// file is missing.
        /// </summary>
        public static string GetFileMD5(string InPath)
        {
            if (!File.Exists(InPath))
            {
                return string.Empty;
            }
            using (FileStream stream = File.OpenRead(InPath))
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(stream);
                StringBuilder builder = new StringBuilder(hash.Length * 2);
                for (int i = 0; i < hash.Length; i++)
                {
                    builder.Append(hash[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// The StreamingAssets folder as a URL for WWW, ending with a slash so a file name can be
        /// appended.
        /// </summary>
        public static string GetStreamingAssetsPath()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return Application.streamingAssetsPath + "/";
            }
            return "file://" + Application.streamingAssetsPath + "/";
        }

        /// <summary>
        /// Destroys every child of InParent at once, so the panel is empty before it is filled
        /// again.
        /// </summary>
        public static void clearPanel(Transform InParent)
        {
            if (null == InParent)
            {
                return;
            }
            for (int i = InParent.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.DestroyImmediate(InParent.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// One of InValues, each picked with the chance of its weight at the same index.
        /// </summary>
        public static int RandomWithWeight(int[] InValues, float[] InWeights)
        {
            float total = 0f;
            int count = Mathf.Min(InValues.Length, InWeights.Length);
            for (int i = 0; i < count; i++)
            {
                total += Mathf.Max(0f, InWeights[i]);
            }
            if (count == 0)
            {
                return 0;
            }
            if (total <= 0f)
            {
                return InValues[0];
            }
            float point = UnityEngine.Random.Range(0f, total);
            for (int i = 0; i < count; i++)
            {
                float weight = Mathf.Max(0f, InWeights[i]);
                if (point < weight)
                {
                    return InValues[i];
                }
                point -= weight;
            }
            return InValues[count - 1];
        }

        public static int RandomWithWeight(int[] InValues, int[] InWeights)
        {
            float[] weights = new float[InWeights.Length];
            for (int i = 0; i < InWeights.Length; i++)
            {
                weights[i] = InWeights[i];
            }
            return RandomWithWeight(InValues, weights);
        }

        /// <summary>
        /// InCount different random indexes from InMin (included) to InMax (excluded), in
        /// ascending order; fewer when the range is smaller.
        /// </summary>
        public static int[] RandomIndex(int InMin, int InMax, int InCount)
        {
            List<int> pool = new List<int>();
            for (int i = InMin; i < InMax; i++)
            {
                pool.Add(i);
            }
            int count = Mathf.Max(0, Mathf.Min(InCount, pool.Count));
            for (int i = 0; i < count; i++)
            {
                int j = UnityEngine.Random.Range(i, pool.Count);
                SwapNumber(ref pool, i, j);
            }
            List<int> result = pool.GetRange(0, count);
            result.Sort();
            return result.ToArray();
        }

        private static void SwapNumber(ref List<int> InList, int InA, int InB)
        {
            int tmp = InList[InA];
            InList[InA] = InList[InB];
            InList[InB] = tmp;
        }

        public static void SwapNumber(ref int InA, ref int InB)
        {
            int tmp = InA;
            InA = InB;
            InB = tmp;
        }

        /// <summary>
        /// True when both arrays hold the same strings in the same order (two nulls are equal).
        /// </summary>
        public static bool IsStringArrayEqual(string[] InA, string[] InB)
        {
            if (InA == null || InB == null)
            {
                return InA == InB;
            }
            if (InA.Length != InB.Length)
            {
                return false;
            }
            for (int i = 0; i < InA.Length; i++)
            {
                if (InA[i] != InB[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Moves the pivot of InTrans to InPivot and shifts its position so it stays in place on
        /// screen.
        /// </summary>
        public static void ResetPivot(RectTransform InTrans, Vector2 InPivot)
        {
            if (null == InTrans)
            {
                return;
            }
            Vector2 size = InTrans.rect.size;
            Vector2 delta = InPivot - InTrans.pivot;
            Vector3 scale = InTrans.localScale;
            Vector3 offset = new Vector3(delta.x * size.x * scale.x, delta.y * size.y * scale.y, 0f);
            InTrans.pivot = InPivot;
            InTrans.localPosition += InTrans.localRotation * offset;
        }

        /// <summary>
        /// The scale that makes a picture of InWidth by InHeight cover a screen of another shape;
        /// with InKeepRatio both axes take the same factor, otherwise only the wider one grows.
        /// </summary>
        public static Vector3 GetScreenFitFactor(float InWidth, float InHeight, bool InKeepRatio)
        {
            float designRatio = InWidth / InHeight;
            float screenRatio = Screen.width / (float)Screen.height;
            float factorX = Mathf.Max(1f, screenRatio / designRatio);
            float factorY = Mathf.Max(1f, designRatio / screenRatio);
            if (InKeepRatio)
            {
                float factor = Mathf.Max(factorX, factorY);
                return new Vector3(factor, factor, 1f);
            }
            return new Vector3(factorX, factorY, 1f);
        }

        /// <summary>
        /// A new list with the same items, or null for null.
        /// </summary>
        public static List<T> CloneListSerializable<T>(List<T> InList)
        {
            return null == InList ? null : new List<T>(InList);
        }
    }
}
