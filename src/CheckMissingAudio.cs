using UnityEngine;

public class CheckMissingAudio : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        // Runs the missing-audio check once, when this object starts.
        SoundSFX.CheckMissingAudioFile();
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
