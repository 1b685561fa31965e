/*
 * Base for moving, animated map characters built from a PlayerTemplate. The constructor derives
 * the sprite source rectangle from a tile coordinate and takes its speed from the template. Update
 * moves toward the first point of m_Path and then animates. Subclasses call
 * SetupDetectPlayerPresence to register this entity's UID with the walkable map nodes in a
 * straight line in front of it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace norviNix
{
    [XmlInclude(typeof(CEntity))]
    [XmlInclude(typeof(CInteractBase))]
    public class CInteractBase : CEntity
    {
        /// <summary>
        /// Hides the base template field with a PlayerTemplate-typed one; the constructor's cast
        /// throws InvalidCastException for any other template type.
        /// </summary>
        private new PlayerTemplate m_Template;
        protected string m_Chat;
        protected Boolean m_ReadyToChat = false;
        protected Vector2 m_StartingPos;
        protected Vector2 m_Target;
        protected TimeSpan m_CoolDownTimer = TimeSpan.Zero;
        protected Boolean m_SetupPresence;
        /// <summary>
        /// Scan direction for SetupDetectPlayerPresence: 0 is -Y, 1 is +X, 2 is +Y and 3 is -X; any
        /// other value registers nothing.
        /// </summary>
        protected int m_Direction;

        public CInteractBase(int iUID, EntityTemplate tTemplate, string sName, Vector2 vPos, float fDepth, Vector2 vTileNumber, CNode node)
            : base(iUID, tTemplate, sName, vPos, fDepth, node.TileSheetOfset)
        {           
            m_CurrentSprite = vTileNumber;
            // The source rectangle is one grid cell at the tile coordinate; tile (3, 2) with a
            // grid of 32 gives (96, 64, 32, 32).
            m_SpriteRec = new Rectangle((int)m_CurrentSprite.X * (int)Globe.gGridSize, (int)m_CurrentSprite.Y * (int)Globe.gGridSize, (int)Globe.gGridSize, (int)Globe.gGridSize);
            m_Template = (PlayerTemplate)tTemplate;
            m_FacingDirection = Direction.North;
            m_Speed = m_Template.GetSpeed();
            m_Path = new List<Vector2>();
            m_Target = new Vector2();
            m_StartingPos = vPos;
        }

        public CInteractBase()
        {

        }

        /// <summary>
        /// Steps one grid cell at a time, starting one cell from this entity's position, and sends
        /// Msg_SetLinkedUID from this UID to the map node of each walkable tile. Globe.Hash turns
        /// each position into the index used for both the tile layer and gMapNodesUID, and the
        /// first unwalkable tile ends the line.
        /// </summary>
        protected void SetupDetectPlayerPresence()
        {            
            m_Msg.iFrom = GetUID();
            int i=1;
            switch (m_Direction)
            {
                case 0:
                    int t = Globe.Hash(new Vector2(m_Position.X, m_Position.Y - i * Globe.gGridSize));
                    while ( LevelHolderAndLoader.TilesLayers[0].Tiles[t].Walkable)
                    {
                        SMessage msg = new SMessage();
                        msg.eType = EMessageType.Msg_SetLinkedUID;
                        msg.iFrom = GetUID();
                        Messanger.kMessanger.SendMessage(LevelHolderAndLoader.gMapNodesUID[t], msg);
                        i++;
                        t = Globe.Hash(new Vector2(m_Position.X, m_Position.Y - i * Globe.gGridSize));
                    }
                    break;
                case 1:

                    int u = Globe.Hash(new Vector2(m_Position.X + i * Globe.gGridSize, m_Position.Y));
                    while ( LevelHolderAndLoader.TilesLayers[0].Tiles[u].Walkable)
                    {
                        SMessage msg = new SMessage();
                        msg.eType = EMessageType.Msg_SetLinkedUID;
                        msg.iFrom = GetUID();
                        Messanger.kMessanger.SendMessage(LevelHolderAndLoader.gMapNodesUID[u], msg);
                        i++;
                        u = Globe.Hash(new Vector2(m_Position.X + i * Globe.gGridSize, m_Position.Y));
                    }
                    break;
                case 2:
                    int v = Globe.Hash(new Vector2(m_Position.X, m_Position.Y + i * Globe.gGridSize));
                    while ( LevelHolderAndLoader.TilesLayers[0].Tiles[v].Walkable)
                    {
                        SMessage msg = new SMessage();
                        msg.eType = EMessageType.Msg_SetLinkedUID;
                        msg.iFrom = GetUID();
                        Messanger.kMessanger.SendMessage(LevelHolderAndLoader.gMapNodesUID[v], msg);
                        i++;
                        v = Globe.Hash(new Vector2(m_Position.X, m_Position.Y + i * Globe.gGridSize));
                    }
                    break;
                case 3:
                    int w = Globe.Hash(new Vector2(m_Position.X - i * Globe.gGridSize, m_Position.Y));
                    while (LevelHolderAndLoader.TilesLayers[0].Tiles[w].Walkable)
                    {
                        SMessage msg = new SMessage();
                        msg.eType = EMessageType.Msg_SetLinkedUID;
                        msg.iFrom = GetUID();
                        Messanger.kMessanger.SendMessage(LevelHolderAndLoader.gMapNodesUID[w], msg);
                        i++;
                        w = Globe.Hash(new Vector2(m_Position.X - i * Globe.gGridSize, m_Position.Y));
                    }
                    break;
            }
            // Cleared once the line has been registered.
            m_SetupPresence = false;
        }

        /// <summary>
        /// Go where the npc wants to go
        /// </summary>
        public virtual void Move()
        {
            // With an empty path the entity stays where it is; MoveTo only ever receives the first
            // waypoint.
            if (m_Path.Count > 0)
            {
                MoveTo(m_Path[0]);
            }           
        }

        

        public override bool Update(GameTime gameTime)
        {
            Move();
            // Animate receives a frame time of 40 milliseconds.
            Animate(gameTime, TimeSpan.FromMilliseconds(40));
            return true;
        }

        public override void Draw(SpriteBatch theSpriteBatch)
        {
            DrawPlayerAnimation(theSpriteBatch);
        }


    }
}
