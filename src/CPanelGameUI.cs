/// <summary>
/// The in-game UI panel; TutorialGuide copies its CanvasScaler settings.
/// </summary>
public class CPanelGameUI : MonoSingleton<CPanelGameUI>
{
}
