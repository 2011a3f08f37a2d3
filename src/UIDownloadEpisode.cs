using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks whether to download an episode's bundle; isDone turns true when the player answers, and
/// isCancel tells that the answer was cancel.
/// </summary>
public class UIDownloadEpisode : MonoBehaviour
{
    public Text TextTitle;
    public Text TextDesc;
    public GameObject ObjButtonCancel;

    public bool isDone;
    public bool isCancel;

    public void SetData(int episodeNo, string bundleName, bool canCancel)
    {
        TextTitle.text = "Episode " + episodeNo;
        TextDesc.text = "Download " + bundleName + "?";
        ObjButtonCancel.SetActive(canCancel);
    }

    public void OnPressDownload()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);
        Answer(false);
    }

    public void OnPressCancel()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);
        Answer(true);
    }

    void Answer(bool cancel)
    {
        isCancel = cancel;
        isDone = true;
        Destroy(gameObject);
    }
}
