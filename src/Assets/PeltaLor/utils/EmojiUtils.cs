/*
 * Rebuilds a space-separated string, replacing each word that contains "U+" with the character for
 * the hex code after the plus and copying other words unchanged.
 */
using System;
using System.Text;
using UnityEngine;

namespace Assets.PeltaLor.utils
{
    public class EmojiUtils
    {
        public static string Convert2Utf16(string src) {
			string[] dataArray = src.Split(' ');

			var builder = new System.Text.StringBuilder();

			foreach (string data in dataArray)
			{
				if (data.Contains("U+"))
				{
					try
					{
						var code = data.Split('+')[1];
						// Only the first five characters are parsed as hex, so "U+1F600," gives
						// 0x1F600. A word that fails to parse is dropped, but a space is still
						// appended after it, as after every word.
						var numb = code.Substring(0, Math.Min(5, code.Length));
						var intValue = int.Parse(numb, System.Globalization.NumberStyles.HexNumber);
						var emoji = char.ConvertFromUtf32(intValue);
						builder.Append(emoji);
					}
					catch (Exception) { }

				}
				else
				{
					builder.Append(data);
				}

				builder.Append(" ");
			}

			return builder.ToString();
		}
    }
}
