/*
 * Collectable ball on the map that offers its linked item and acts only on items of type Critter.
 * An interact message while the ball can be collected sets m_ReadyToCollect and posts a yes/no
 * prompt to chat. Later frames read the shared Globe.gResponce: 1 sends the critter to the player
 * and broadcasts Msg_Deactivate to every interact UID, while -1 blocks collection for three
 * seconds. Draw shows the offered critter above the player while the prompt is pending, and draws
 * the ball only while it is active.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
namespace norviNix
{
    [XmlInclude(typeof(CNode))]
    [XmlInclude(typeof(CItemBall))]
    public class CItemBall : CNode
    {

        /// <summary>
        /// Texture of the offered critter, looked up once in Draw and then reused.
        /// </summary>
        private Texture2D m_Critter;
        private Boolean m_ReadyToCollect = false;
        /// <summary>
        /// False during the three-second wait after the player declines.
        /// </summary>
        private Boolean m_CanToCollect = true;
        /// <summary>
        /// Receives incoming messages; the inherited m_Msg is used for outgoing ones.
        /// </summary>
        private SMessage msg = new SMessage();
        /// <summary>
        /// Time since the decline, counted only while collection is blocked.
        /// </summary>
        private TimeSpan timespanTime = new TimeSpan();


        public CItemBall(int iUID, EntityTemplate tTemplate, string sName, Vector2 vStartingPos, float fDepth, CNode node)
            : base(iUID, tTemplate, sName, vStartingPos, fDepth, node)
        {
            // "None" in the map data means no linked item; LinkedItemObject then stays unset and
            // the ball offers nothing.
            if (node.LinkedItem != "None")
            {
                LinkedItemObject = Globe.gEntMan.gItemHolder.gItems[node.LinkedItem];
            }
        }

        public CItemBall()
        {

        }

        public override bool Update(GameTime gameTime)
        {
            if (!m_CanToCollect)
            {
                timespanTime += gameTime.ElapsedGameTime;
                if (timespanTime >= TimeSpan.FromSeconds(3))
                {
                    m_CanToCollect = true;                   
                }
            }
         
            if (m_ReadyToCollect)
            {
                // Acts on the shared answer only after this ball has posted its own prompt.
                if (Globe.gWaiting)
                {
                    if (Globe.gResponce == 1)
                    {
                        HandleInteraction();
                        // The broadcast carries the collected item; any ball that receives it goes
                        // inactive through its Msg_Deactivate case below.
                        m_Msg.eType = EMessageType.Msg_Deactivate;
                        m_Msg.LinkedItemObject = LinkedItemObject;
                        for (int i = 0; i < LevelHolderAndLoader.gInteractUIDs.Count; i++)
                        {
                            Messanger.kMessanger.SendMessage(LevelHolderAndLoader.gInteractUIDs.ElementAt(i).Value, m_Msg);
                        }

                    }
                    else if (Globe.gResponce == -1)
                    {
                        // Declining resets the timer so the three seconds start now.
                        m_CanToCollect = false;
                        m_ReadyToCollect = false;
                        timespanTime = TimeSpan.Zero; 
                    }
                }
            }
            while (Messanger.kMessanger.FetchMessage(GetUID(), ref msg))
            {
                switch (msg.eType)
                {
                    case EMessageType.Msg_Interact:
                        if (m_CanToCollect && LinkedItemObject != null)
                        {
                            m_ReadyToCollect = true;
                            switch (LinkedItemObject.Type)
                            {
                                case "Critter":
                                    // This critter is built only to read its name for the prompt;
                                    // the one given to the player is described by index and level
                                    // in HandleInteraction.
                                    CCritter newCritter = Globe.gEntMan.CreateCrittermon(LinkedItemObject.Index,LinkedItemObject.QntyOrLevel);
                                    // pause the game and ask if they want it

                                    if (Active)
                                        m_Msg.sData = "Do you want " + newCritter.Name + "\nAs your starter?";

                                    break;
                                default:
                                    break;
                            }

                            // An inactive ball still sets m_ReadyToCollect but posts nothing.
                            if (Active)
                                Messanger.kMessanger.SendMessage(Globe.gChatUID, m_Msg);



                        }
                        break;
                    case EMessageType.Msg_Deactivate:
                        Deactivate();
                        break;
                    default:
                        break;
                }

            }
            return true;
        }

        /// <summary>
        /// Active guards the gift so the critter is sent only once, because the first call clears
        /// it. The player receives the item index in iData and QntyOrLevel in fData with
        /// Msg_GotCrittermon.
        /// </summary>
        private void HandleInteraction()
        {
            if (Active)
            {
                Active = false;

                SMessage sendMsg = new SMessage();                
                sendMsg.iData = LinkedItemObject.Index;
                sendMsg.fData = LinkedItemObject.QntyOrLevel;
                switch (LinkedItemObject.Type)
                {
                    case "Critter":
                        sendMsg.eType = EMessageType.Msg_GotCrittermon;
                        Messanger.kMessanger.SendMessage(Globe.gPlayer.GetUID(), sendMsg);
                        break;

                }

            }
        }

        public void Deactivate()
        {
            Active = false;
        }

        public override void Draw(SpriteBatch theSpriteBatch)
        {

            if (m_ReadyToCollect)
            {
                if (Globe.gWaiting)
                {
                    switch (LinkedItemObject.Type)
                    {
                        case "Critter":
                            CCritter tmpCrit;
                            // A level-0 critter is built once, only to look up its texture by
                            // name.
                            if (m_Critter == null)
                            { 
                                tmpCrit = Globe.gEntMan.CreateCrittermon(LinkedItemObject.Index, 0);
                                m_Critter = Globe.gEntMan.GetCrittermonTexture(tmpCrit.Name);

                            }
                            // Drawn 125 units above the player at 1.5 times size.
                            if (Active)
                                theSpriteBatch.Draw(m_Critter, new Vector2(Globe.gPlayer.GetPosition().X, Globe.gPlayer.GetPosition().Y - 125f),
                                                    null, Color.Wheat, 0f, new Vector2(0, 0), new Vector2(1.5f, 1.5f), SpriteEffects.None, m_Depth);
                            break;
                        default:
                            break;
                    }
                }
            }

            if (Active)
            {
                // Recomputed on every draw from m_CurrentSprite, then drawn centred on m_Position
                // through a half-cell origin.
                m_SpriteRec = new Rectangle((int)m_CurrentSprite.X * (int)Globe.gGridSize, (int)m_CurrentSprite.Y * (int)Globe.gGridSize, (int)Globe.gGridSize, (int)Globe.gGridSize);

                theSpriteBatch.Draw(m_Texture, m_Position, m_SpriteRec, Color.White, m_Rotation,
                              new Vector2((int)Globe.gGridSize / 2, (int)Globe.gGridSize / 2), m_Size, SpriteEffects.None, m_Depth);
            }
        }
    }
}
