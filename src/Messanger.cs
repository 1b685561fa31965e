/*
 * A process-wide mailbox keyed by recipient UID. SendMessage appends to that UID's list and
 * FetchMessage takes the oldest entry, so each recipient reads its messages in the order they were
 * sent. Entities drain their own queues in a while loop over FetchMessage during Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace norviNix
{
    class Messanger
    {
        /// <summary>
        /// Single shared instance that every entity sends and fetches through.
        /// </summary>
        public static Messanger kMessanger = new Messanger();

        Dictionary<int, List<SMessage>> m_Messages = new Dictionary<int, List<SMessage>>();


        public void SendMessage(int iTo, SMessage msg)
        {
            List<SMessage> lMsg;
            // A recipient's list is created on its first message.
            if (m_Messages.TryGetValue(iTo, out lMsg))
            {
                lMsg.Add(msg);
            }
            else
            {
                lMsg = new List<SMessage>();
                lMsg.Add(msg);
                m_Messages[iTo] = lMsg;
            }
        }

        /// <summary>
        /// Returns the oldest message through msg and removes it; with nothing queued it returns
        /// false and leaves msg untouched. An empty list is dropped from the dictionary when a
        /// fetch finds it empty.
        /// </summary>
        public bool FetchMessage(int iTo, ref SMessage msg)
        {
            List<SMessage> list;
            if (m_Messages.TryGetValue(iTo, out list))
            {
                list = m_Messages[iTo];
                if (list.Count() > 0)
                {
                    msg = list.First();
                    list.RemoveAt(0);
                    m_Messages[iTo] = list;
                    return true;
                }
                else
                {
                    m_Messages.Remove(iTo);
                    return false;
                }
            }
            return false;
        }


    }
}
