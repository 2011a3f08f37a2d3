public class ViewRankingList
{
    /// <summary>
    /// 1 when this lobby visit drew the guest-bonus ad offer (LobbyManager rolls it each visit).
    /// </summary>
    public static int ranValForGuestBonus = 0;
}
