/*
 * Users info response, with the app friend list nested at m_GAME_INFO.User.App_Friends.
 */
using System.Collections.Generic;

public class ResPacketUsersInfo : ResPacketBase
{
    public Data m_GAME_INFO;

    public class Data
    {
        public UserData User;
    }

    public class UserData
    {
        public List<PacketDataAppFriend> App_Friends;
    }
}
