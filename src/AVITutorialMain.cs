using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AVITutorialMain : MonoSingleton<AVITutorialMain>
{
    public AVITutorialMain()
    {
        ;
    }

    void Start()
    {
        ;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
