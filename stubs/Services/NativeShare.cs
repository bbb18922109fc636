// Stands in for the NativeShare plug-in: a share writes one log line; no share sheet opens.
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public void ShareScreenshotWithText(string text)
    {
        Debug.Log("NativeShare: screenshot with text '" + text + "'");
    }
}
