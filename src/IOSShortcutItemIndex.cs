/// <summary>
/// Home-screen shortcut the app was started from (UIManager.ShortCutStartIndex, 0 = none).
/// </summary>
public enum IOSShortcutItemIndex
{
    FriendHelpItem = 1,
    EquipBoostItem,
    FriendRank,
}
