/*
 * Caps the frame rate at 30 and keeps the music and audio clip objects across scene loads.
 */
using UnityEngine;

public class InitDontDestroyGo : MonoBehaviour {

    public GameObject Go_Music;
    public GameObject Go_AudioClipSet;

	void Awake()
    {
        Application.targetFrameRate = 30;
        DontDestroyOnLoad(Go_Music);
        DontDestroyOnLoad(Go_AudioClipSet);
    }

    
}
