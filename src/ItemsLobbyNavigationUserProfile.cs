/*
 * Lobby navigation profile picture that defers to the friend-profile base class, always passing an
 * empty id.
 */
using UnityEngine;

public class ItemsLobbyNavigationUserProfile : BaseItemsFriendProfileImage
{
    public override void Start()
    {
        base.Start();
    }

    private void Update()
    {
    }

    public void SetItem(int index)
    {
        base.SetItem(string.Empty);
    }
}
