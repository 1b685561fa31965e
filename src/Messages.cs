using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace norviNix
{
    public enum EMessageType
    {
        Msg_LoadMap,                //Tells all gameobjects to drop their current contents, to reset themselves
        Msg_Harvest,                //Sent to the Tower to tell it to collect money from a Miner
        Msg_Mined,                  //Sent to the Mine to acknoledge that the Tower has collected its money
        Msg_Idel,                   //The miner reports that it's back from the base
        Msg_Hit,                    //Tells either the towers or the player that they were hit by a projectile.
        Msg_Upgrade,                //Tells the sent object to change its range and acceleration of projectiles
        Msg_Died,
        Msg_BurnHit,
        Msg_Heald,
        Msg_FreezeHit,
        Msg_SendNextWave,
        Msg_Cash,
        Msg_Theif
    }

    //Its intended to always to be sent with messages, however since I intend to copy it, the copy is going to store its 
    //own values, so changing a value here will have no real impact
    public struct SMessage
    {
        public EMessageType eType;
        
        /// <summary>
        /// Only the fields a given message type needs are filled; others keep their defaults.
        /// </summary>
        public int iFrom;           // Who sent the message
        public Vector2 vData;       // A vector to used to send information depending on the message
        public Vector2 vData1;

        public int iData;           // This value is used sort of like the vector to give aditional information that
        public float fData;         //Might need to be given


        public TimeSpan tTimeData;  // this is like a little clock the resorces it has if its a mine and how long the tower has to cold down (tower does this, not the sprite base)
    }
}
