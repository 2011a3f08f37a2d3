/*
 * Shows a tutorial popup. It either loads tutorial art and a localized message by tutorial index,
 * or shows a given blocker message. The text is typed out one character at a time, and an
 * instantiated Gretel model plays an idle tutorial animation. OnEnable records the open time,
 * which gates both closing and the skip button behind the same delay. Start raises the target
 * frame rate, and a successful close lowers it again. OnDestroy destroys the render camera and the
 * Gretel instance it spawned, then unloads unused assets and forces a garbage collection.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class PopupTutorial : Popup
{
    /// <summary>
    /// One delay value is used for two things: the skip button appears this many seconds after
    /// SetPopup, and close requests are ignored until this long after OnEnable.
    /// </summary>
    private static readonly float DelayCloseButtonTime = 1.4f;

    private CharacterAnimationGretel CharacterAnimator;

    public bool IsTutorialBlockerMessage = false;

    GameObject objRenderCamera;
    public GameObject ObjSkipButton;

    /// <summary>
    /// Real-time stamp taken in OnEnable, so the close gate is not affected by Time.timeScale.
    /// </summary>
    float opendTime;
    public Transform PositionCharacter;
    public GameObject PrefabGretel;
    public GameObject PrefabTutorialRenderCamera;
    public Text TextTutorialMessage;
    public float textPauseTime = 0.1f;
    GameObject objGretel;

    public override void Start()
    {
        Application.targetFrameRate = GlobalSetting.FPS;
        base.Start();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        opendTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Example: opened at 10.0 s, close at 11.0 s gives 1.0 &lt; 1.4, so the close is ignored; at
    /// 11.5 s it passes, lowers the frame rate and closes.
    /// </summary>
    public override void OnEventClose()
    {
        if ( Time.realtimeSinceStartup - opendTime >= DelayCloseButtonTime )
        {
            Application.targetFrameRate = GlobalSetting.LOW_FPS;
            base.OnEventClose();
        }
    }

    void ActiveSkipButton()
    {
        ObjSkipButton.SetActive( true );
    }

    /// <summary>
    /// Index 0 is passed as the tutorial index. The looked-up message is only shown when
    /// IsTutorialBlockerMessage is true; otherwise the tutorial data for index 0 is loaded instead.
    /// </summary>
    public void SetForceTutorialPopup( string messageKey, System.Action skipFunc )
    {
        string message = MonoSingleton<ServerDataTable>.Instance.GetLangValue( messageKey );
        SetPopup( 0, skipFunc, message );
    }

    public void SetPopup ( int tutorialIndex, System.Action skipFunc, string msg = null )
    {
        ObjSkipButton.SetActive( false );

        // Invoke looks the method up by name, so renaming ActiveSkipButton would stop the skip
        // button from ever appearing.
        Invoke( "ActiveSkipButton", DelayCloseButtonTime );

        this.eventClose = skipFunc;
        TextTutorialMessage.font = UIManager.Instance.GetLocalizeFont ();

        var message = string.Empty;
        // The non-blocker path creates the render camera first, so the early exits below still
        // leave it in place for OnDestroy to remove.
        if (IsTutorialBlockerMessage == false)
        {
            objRenderCamera = Instantiate<GameObject>(PrefabTutorialRenderCamera);
            objRenderCamera.transform.position = PrefabTutorialRenderCamera.transform.position;

            var tutorialData = MonoSingleton<ServerDataTable>.Instance.GetTutorialData(tutorialIndex);
            // Missing data or unreadable art closes through the base class directly, which skips
            // the delay gate in this class's OnEventClose.
            if (tutorialData == null)
            {
                base.OnEventClose();
                return;
            }


            GameObject objArtResult = null;
            UnityEngine.Object objArt = Resources.Load("Tutorial/" + tutorialData.resource_file_m);
            if (objArt)
            {
                objArtResult = Instantiate(objArt) as GameObject;
            }
            // 파일이 이상해서 읽지 못하면! 무조건 닫습니다.
            if (objArt == null || objArtResult == null)
            {
                base.OnEventClose();
                return;
            }
            objArtResult.SetActive(true);
            // The art is parented under the render camera and placed at its origin so that camera
            // renders it.
            objArtResult.transform.parent = objRenderCamera.transform;
            objArtResult.transform.localPosition = Vector3.zero;
            message = MonoSingleton<ServerDataTable>.Instance.GetLangValue(tutorialData.key_string);
        }
        else
        {
            message = msg;
        }

        // The typing coroutine starts before the character is built, so it runs whether or not a
        // Gretel prefab is set.
        StartCoroutine(TypeWriterMessage(message));

        // 캐릭터를 그림.
        if (PrefabGretel)
        {
            objGretel = Instantiate( PrefabGretel );
            if ( objGretel )
            {
                CharacterAnimator = objGretel.GetComponent<CharacterAnimationGretel>();
                CharacterAnimator.PositionType = CharacterAnimationGretel.CharacterPositionType.TutorialPopup;

                objGretel.transform.parent = PositionCharacter;
                objGretel.transform.localPosition = Vector3.zero;
                // The large scale and the layer copied from PositionCharacter below fit the model
                // to the UI container it is parented to.
                objGretel.transform.localScale = new Vector3( 300, 300, 300 );

                Utils.SetLayers( objGretel, PositionCharacter.gameObject.layer );

                CharacterAnimator.ChangeAnimation(CharacterAnimationGretel.MoveStateKey.IdleTutorial);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// DestroyImmediate removes both spawned objects in this call, before UnloadUnusedAssets runs,
    /// so their assets count as unused there.
    /// </summary>
    private void OnDestroy()
    {
        if ( objRenderCamera )
        {
            DestroyImmediate(objRenderCamera);
        }

        if ( objGretel )
        {
            DestroyImmediate( objGretel );
        }

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Each character waits textPauseTime in scaled time; for example, 20 characters at 0.1 take
    /// about 2 seconds to show in full.
    /// </summary>
    IEnumerator TypeWriterMessage( string message )
    {
        TextTutorialMessage.text = string.Empty;

        foreach ( char letter in message )
        {
            TextTutorialMessage.text += letter;
            yield return new WaitForSeconds( textPauseTime );
        }
    }
}
