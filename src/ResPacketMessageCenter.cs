/*
 * Message center response with message groups, help entries and CS reward entries, all under
 * m_MESSAGE_CENTER. The Entry type serves both HelpData and CSData.
 */
using System.Collections.Generic;

public class ResPacketMessageCenter : ResPacketBase
{
    public Data m_MESSAGE_CENTER;

    public class Data
    {
        public List<MessageGroup> msg;
        public HelpData help;
        public CSData cs;
    }

    public class MessageGroup
    {
        public string type;
        public List<PacketDataMessage> list;

        /// <summary>
        /// Keeps only messages that exist and have at least one send_uid. For example, [null, a
        /// message with empty send_uid, a message with one uid] yields one message. A null list
        /// returns null, not an empty list.
        /// </summary>
        public List<PacketDataMessage> GetValidItemList()
        {
            return list == null ? null : list.FindAll(m => m != null && m.send_uid != null && m.send_uid.Count > 0);
        }
    }

    public class HelpData
    {
        public List<Entry> level;
    }

    public class CSData
    {
        public List<Entry> rwd;
    }

    public class Entry
    {
        public string send_uid;
        public string action;
        public string type;
        public PacketDataHelpMessage help;
        public PacketDataMessageCenterCSReward reward;
    }
}
