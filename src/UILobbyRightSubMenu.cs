/*
 * Drives a side panel that slides in and out, with toggles for the message, map and ranking
 * panels. Every toggle change goes through OnToggleMenu, which slides the panel closed when no
 * toggle in the group is on and open otherwise, then shows the matching check mark, panel and
 * title. The per-menu handlers then fill the message or ranking panel according to login and
 * permission state and send analytics. subMenuState follows the slide, and OrientationChange snaps
 * any slide in progress to its end.
 */
using UnityEngine;
using DG.Tweening;
using Dorteria.UnityEngine.UI.Ext;
using UnityEngine.UI;
using DG.Tweening.Core;

public class UILobbyRightSubMenu : MonoBehaviour
{
    /// <summary>
    /// Values index ObjSubMenuToggleCheckButton and ObjPanelList, so the arrays must follow this
    /// order; analytics send the value plus one.
    /// </summary>
    public enum SubMenu
    {
        None = -1,
        Message = 0,
        EpisodeMap,
        Ranking,
    }

    /// <summary>
    /// The move states last while a tween runs; its OnComplete sets Open or Close.
    /// </summary>
    public enum SubMenuState
    {
        Close,
        MoveOpen,
        MoveClose,
        Open,
    }

    public GameObject[] ObjSubMenuToggleCheckButton = new GameObject[3];
    public Toggle[] ToggleSubMenu = null;

    public GameObject[] ObjPanelList = null;
    public Text TextPanelTitle = null;
    
    public UnityEngine.GameObject ObjBackBlocking = null;
    /// <summary>
    /// Only the x of these targets is used; the panel keeps its own y and z.
    /// </summary>
    public UnityEngine.Transform PositionMenuOpen = null;
    public UnityEngine.Transform PositionMenuClose = null;

    public ToggleGroup toggleGroup = null;
    
    public UILobbyPanelMessage uiLobbyPanelMessage = null;
    public UILobbyPanelRanking uiLobbyPanelRanking = null;

    public float hideTweenTime = 0.6f;
    public float showTweenTime = 0.6f;

    /// <summary>
    /// The current slide tween, killed before a new slide starts and on orientation change.
    /// </summary>
    private Tweener tweenSubMenuMove;

    public SubMenuState subMenuState = SubMenuState.Close;

    /// <summary>
    /// The blocker stays hidden until a menu is opened.
    /// </summary>
    void Awake()
    {
        ObjBackBlocking.SetActive(false);
    }
    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps one registration while the object is
    /// active.
    /// </summary>
    void OnEnable()
    {
        MonoSingleton<UIManager>.Instance.eventOrientation += OrientationChange;
    }
    void OnDisable()
    {
        MonoSingleton<UIManager>.Instance.eventOrientation -= OrientationChange;
    }
    /// <summary>
    /// Kill does not run OnComplete by default in DOTween, so the final x and state are set here by
    /// hand: an opening slide ends at PositionMenuOpen's x as Open, and a closing one at
    /// PositionMenuClose's x as Close. Settled states are left unchanged.
    /// </summary>
    void OrientationChange(ScreenOrientation orientation)
    {
        if (null != tweenSubMenuMove && tweenSubMenuMove.IsPlaying())
        {
            tweenSubMenuMove.Kill();
        }

        if(SubMenuState.MoveOpen==subMenuState)
        {
            Vector3 pos = transform.localPosition;
            pos.x = PositionMenuOpen.localPosition.x;
            transform.localPosition = pos;            
            subMenuState = SubMenuState.Open;
        }
        else if (SubMenuState.MoveClose==subMenuState)
        {
            Vector3 pos = transform.localPosition;
            pos.x = PositionMenuClose.localPosition.x;
            transform.localPosition = pos;
            subMenuState = SubMenuState.Close;
        }
    }

    #region Event
    /// <summary>
    /// Turning every toggle off runs each active toggle's handler with false, which slides the
    /// panel closed.
    /// </summary>
    public void OnPressClose()
    {
        toggleGroup.SetAllTogglesOff();
    }

    /// <summary>
    /// Handler for the message toggle: it lays out the panel first, then, only when turned on,
    /// fills it by login and friends-permission state and sends analytics with button number 1.
    /// </summary>
    public void OnToggleMenuMessage(bool changed)
    {
        OnToggleMenu(SubMenu.Message, changed);

        if (changed)
        {
            if (MonoSingleton<FacebookManager>.Instance.IsLogin)
            {
                if (MonoSingleton<FacebookManager>.Instance.Permission_User_Friends)
                {
                    uiLobbyPanelMessage.InitWhenLogin();
                }
                else
                {
                    // 권한을 받지 못 하더라도 럭키레터나 생명을 보내야 하므로 화면은 구성을 해 놓는다.(함수가 별도로 필요하다.)
                    uiLobbyPanelMessage.InitWithoutPermission();
                }
            }
            else
            {
                uiLobbyPanelMessage.InitWhenLogout();
            }

            MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonClicked(AppEventManager.LobbyButtonType.Message_Box, AppEventManager.ButtonLocation.Right, (int)SubMenu.Message + 1);

            //추가 : UX 테스트 코드
            if (MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest())
            {
                // This test event also reports whether the parent of the message alarm count is
                // active.
                MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonAnimationTest(AppEventManager.LobbyButtonType.Message_Box,
                    AppEventManager.ButtonLocation.Right, (int)SubMenu.Message + 1, MonoSingleton<LobbyManager>.Instance.TextMessageAlarmCount.transform.parent.gameObject.activeSelf);
            }
                
            MonoSingleton<LobbyManager>.Instance.LobbyIconUXTest();
        }
    }

    /// <summary>
    /// Same flow as the message toggle, using the ranking panel and button number 3.
    /// </summary>
    public void OnToggleMenuRanking(bool changed)
    {
        OnToggleMenu(SubMenu.Ranking, changed);

        if (changed)
        {
            if (MonoSingleton<FacebookManager>.Instance.IsLogin)
            {
				if (MonoSingleton<FacebookManager>.Instance.Permission_User_Friends)
				{
					uiLobbyPanelRanking.InitWhenLogin();
				}
				else
				{
					uiLobbyPanelRanking.InitWithoutPermission();
				}
			}
            else
            {
                uiLobbyPanelRanking.InitWhenLogout();
            }

            MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonClicked(AppEventManager.LobbyButtonType.Ranking,
                AppEventManager.ButtonLocation.Right, (int)SubMenu.Ranking + 1);

            //추가 : UX 테스트 코드
            if (MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest())
            {
                MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonAnimationTest(AppEventManager.LobbyButtonType.Ranking,
                    AppEventManager.ButtonLocation.Right, (int)SubMenu.Ranking + 1, false);
            }

            MonoSingleton<LobbyManager>.Instance.LobbyIconUXTest();
        }
    }

    /// <summary>
    /// The map has no panel to fill, so only analytics are sent, with button number 2.
    /// </summary>
    public void OnToggleMenuEpisodeMap(bool changed)
    {
        OnToggleMenu(SubMenu.EpisodeMap, changed);

        if (changed)
        {
            MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonClicked(AppEventManager.LobbyButtonType.World_Map,
                AppEventManager.ButtonLocation.Right, (int)SubMenu.EpisodeMap + 1);

            //추가 : UX 테스트 코드
            if (MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest())
            {
                MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonAnimationTest(AppEventManager.LobbyButtonType.World_Map,
                    AppEventManager.ButtonLocation.Right, (int)SubMenu.EpisodeMap + 1, false);
            }

            MonoSingleton<LobbyManager>.Instance.LobbyIconUXTest();
        }
    }

    /// <summary>
    /// The group state, not changed, decides the slide: the panel closes only when no toggle is on,
    /// so turning one menu off while another is on keeps it open.
    /// </summary>
    public void OnToggleMenu(SubMenu newMenu, bool changed)
    {        
        SoundSFX.Play(SFXIndex.ButtonClick);

        // Shown first, then hidden again in the closing branch.
        ObjBackBlocking.SetActive(true);

        if (null != tweenSubMenuMove && tweenSubMenuMove.IsPlaying())
        {
            tweenSubMenuMove.Kill();
        }
        if(!toggleGroup.AnyTogglesOn())
        {
            subMenuState = SubMenuState.MoveClose;
            tweenSubMenuMove = transform.DOLocalMoveX(PositionMenuClose.localPosition.x, hideTweenTime).OnComplete(() =>
            {
                subMenuState=SubMenuState.Close;
            });
            ObjBackBlocking.SetActive(false);
        }
        else
        {
            subMenuState = SubMenuState.MoveOpen;
            // 겹쳤을 경우에는 MoveTween을 작동시키지 않는다. 위치를 변경하지 않기 때문.
            if (transform.localPosition.x != PositionMenuOpen.localPosition.x)
            {
                tweenSubMenuMove = transform.DOLocalMoveX(PositionMenuOpen.localPosition.x, showTweenTime).OnComplete(() =>
                {
                    subMenuState = SubMenuState.Open;
                });
            }
            else
            {
                subMenuState = SubMenuState.Open;
            }
            ObjBackBlocking.SetActive(true);
        }

        // The check mark and panel for this menu alone follow changed; other menus' objects are
        // switched by their own callbacks.
        ObjSubMenuToggleCheckButton[(int)newMenu].SetActive(changed);
        ObjPanelList[(int)newMenu].SetActive(changed);

        if (changed)
        {
            // The title is only set when a menu turns on.
            switch (newMenu)
            {
                case SubMenu.Message:
                    TextPanelTitle.text = "Message";
                    break;
                case SubMenu.EpisodeMap:
                    TextPanelTitle.text = "Map";
                    break;
                case SubMenu.Ranking:
                    TextPanelTitle.text = "Top ranking";
                    break;
            }
        }
    }
    #endregion
}
