/*
 * A MonoBehaviour that draws a single GUILayout button during Unity's OnGUI pass.
 */
using UnityEngine;
public class TestParent: MonoBehaviour
{
    void Start()
    {
    }

    void OnGUI()
    {
        if (GUILayout.Button("<----------->"))
        {

        }

    }
}
