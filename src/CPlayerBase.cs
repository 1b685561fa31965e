/*
 * Runs a player's base that buys villager units and gives them orders. Each frame, any player
 * whose cursor is on the base can cycle the unit type with the D-pad and buy it with A. A bought
 * unit's UID goes on an idle list, and once its entity exists the base orders it. Healers are sent
 * to a resource chosen through the shared blackboard, and thieves to the last base in gBaseUIDs
 * that a route reaches. Routes come from UseTranTable, which reads m_TargetPos and fills m_Path,
 * so each query overwrites the previous query's target and path.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace norviNix
{
    class CPlayerBase : CEntity
    {
        private BaseTemplate m_Template;
        /// <summary>
        /// The current selection: it is both shown in the label and bought when A is pressed.
        /// </summary>
        private Vilages m_UnitToBuild = Vilages.BasicHealer;
        /// <summary>
        /// One prototype per unit type, holding name, cost and the float shown in the label; each
        /// purchase copies its values from here.
        /// </summary>
        private Dictionary<Vilages, sVilages> m_VilageType;
        /// <summary>
        /// Maps each spawned unit's UID to its copied entry; OrderUnits reads it to tell healers
        /// from thieves.
        /// </summary>
        private Dictionary<int, sVilages> m_Vilages;
        private List<int> m_UnitUIDS;
        /// <summary>
        /// UIDs that were bought but not yet ordered; entries leave the list through m_IdelRemove.
        /// </summary>
        private List<int> m_IdelList;
        private List<int> m_IdelRemove;
        private Vector2 m_TargetPos;
        private List<Vector2> m_Path;
        /// <summary>
        /// One pad state for the whole base, stored after each player on the base is handled. It
        /// holds the previous frame's state only while a single player stands on the base.
        /// </summary>
        private GamePadState m_LastPadState;
        /// <summary>
        /// Entity of the resource chosen by the last BestPOI call.
        /// </summary>
        private CEntity m_TempEnt = null;

        public CPlayerBase(int iUID, BaseTemplate tTemplate, string sName, Vector2 vStartingPos,float fDepth,Vector2 vTileNumber)
            : base(iUID, tTemplate, sName, vStartingPos,fDepth,vTileNumber)
        {
            m_Template = tTemplate;
            m_UnitUIDS = new List<int>();
            m_IdelList = new List<int>();
            m_IdelRemove = new List<int>();
            m_Vilages = new Dictionary<int, sVilages>();
            m_Path = new List<Vector2>();
            m_VilageType = new Dictionary<Vilages, sVilages>();

            Globe.gEntMan.CreateVilagerTemplate("BasicHealer", "BasicHealer", "Enemies/Zombies", 0.5f, 2, 2.5f, 1.0f);
            Globe.gEntMan.CreateVilagerTemplate("BasicThief", "BasicThief", "Enemies/Zombies", 0.8f, 2, 1.5f, 75.0f);

            // Each type's float is set equal to its cost: 1 for a healer and 75 for a thief.
            // UnitToBuildString shows this float as the heal amount or the stolen amount.
            int iCost = 1;
            sVilages tempvilige = new sVilages();
            tempvilige.SetVilagerType(Vilages.BasicHealer);
            tempvilige.SetName("BasicHealer");
            tempvilige.SetCost(iCost);
            tempvilige.SetFloat(iCost);
            m_VilageType.Add(Vilages.BasicHealer,tempvilige);

            iCost = 75;
            tempvilige = new sVilages();
            tempvilige.SetVilagerType(Vilages.BasicTheif);
            tempvilige.SetName("BasicThief");
            tempvilige.SetCost(iCost);
            tempvilige.SetFloat(iCost);
            m_VilageType.Add(Vilages.BasicTheif, tempvilige);
        }
        /// <summary>
        /// Follows the next-hop table gMapTranTable[from, to] from the cell hash of m_Position to
        /// that of m_TargetPos, adding each visited node's position, target node included. Example:
        /// table[5, 9] = 7 and table[7, 9] = 9 give node 7 then node 9. A hash or hop of -1 or 0
        /// clears the path, and so does a route longer than 200 nodes. When both positions hash to
        /// the same cell, or the table is null, the path is empty, which callers read as
        /// unreachable.
        /// </summary>
        private void UseTranTable()
        {
            int iFrom = Globe.Hash(m_Position);
            int iTo = Globe.Hash(m_TargetPos);

            m_Path.Clear();
            if (LevelHolderAndLoader.gMapTranTable != null)
            {
                while (iFrom != iTo)
                {
                    if (iFrom != -1 && iFrom != 0 && iTo != -1 && iTo != 0) 
                    {
                        iFrom = LevelHolderAndLoader.gMapTranTable[iFrom, iTo];
                        if(iFrom != -1 && iFrom != 0) 
                        {
                            if (m_Path.Count < 200)
                            {
                                CNode uNode = (CNode)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gMapNodesUID[iFrom]);
                                m_Path.Add(uNode.GetPosition());
                            }
                            else 
                            {
                                iFrom = -1;
                            }
                        }                        
                    }
                    if (iFrom == -1 || iTo == -1 || iFrom == 0 || iTo == 0) 
                    {
                        m_Path.Clear();
                        break;
                    }
                }
                m_Path.TrimExcess();
            }
        }
        /// <summary>
        /// Re-scores every resource on the shared blackboard. A reachable resource with fewer than
        /// 10 left is posted as the pair (minus its count, its distance from the base); any other
        /// resource is removed. Each call overwrites m_TargetPos and m_Path.
        /// </summary>
        private void BestPOI()
        {
           
            foreach (var POI in LevelHolderAndLoader.gResourceUIDs)
            {
                KeyItem keytemp = (KeyItem)Globe.gEntMan.GetEnt(POI);

                m_TargetPos = keytemp.GetPosition();

                UseTranTable();

                if(m_Path.Count > 0)
                {
                    if (keytemp.GetResourceCount() < 10)
                    {
                        // Example: a resource with 4 left that is 120 away is posted as (-4, 120).
                        Globe.gBlackBoard.AddToResourceBlackBoard(POI, new Vector2(-keytemp.GetResourceCount(), Globe.Distance(keytemp.GetPosition(), m_Position)));
                    }
                    else
                    {
                        Globe.gBlackBoard.RemoveFromResourceBlackBoard(POI);
                    }

                }
                else 
                {
                    Globe.gBlackBoard.RemoveFromResourceBlackBoard(POI);
                }                
            }
            // m_TempEnt may still be null if the blackboard has no best resource; OrderUnits
            // checks for that before it sends a healer.
            m_TempEnt = Globe.gEntMan.GetEnt(Globe.gBlackBoard.GetBestResource());
        }
        /// <summary>
        /// Sends one order to unit iUID. The healer branch runs only with m_TempEnt set, because
        /// the test below lets a null m_TempEnt through only for thieves. m_Msg is the entity's own
        /// message and is reused across sends, so any field not written here keeps its earlier
        /// value.
        /// </summary>
        private void OrderUnits(int iUID)
        {
            Vector2 VBase = new Vector2();

            if (Globe.gEntMan.GetEnt(iUID) != null)
            {
                BestPOI();
                
                // A thief needs no resource, only a base to steal from.
                if (m_TempEnt != null || m_Vilages[iUID].GetVilagerType() == Vilages.BasicTheif)
                {
                    m_Msg.iFrom = GetUID();

                    sVilages tempvilage = m_Vilages[iUID];
                    switch (tempvilage.GetVilagerType())
                    {
                        case (Vilages.BasicHealer):
                        {
                            m_Msg.vData = m_TempEnt.GetPosition();
                            m_Msg.iData = m_TempEnt.GetUID();
                            m_Msg.eType = EMessageType.Msg_Harvest;
                            Messanger.kMessanger.SendMessage(iUID, m_Msg);
                        }
                        break;

                        case (Vilages.BasicTheif):
                        {
                            VBase = m_Position;
                            // Every base a route reaches overwrites the choice, so the last
                            // reachable base in gBaseUIDs is the one sent. If none is reachable,
                            // vData stays this base's own position and iData keeps what m_Msg held
                            // before.
                            foreach (var uBase in LevelHolderAndLoader.gBaseUIDs)
                            {
                                m_TargetPos = Globe.gEntMan.GetEnt(uBase).GetPosition();
                                UseTranTable();
                                if (m_Path.Count > 0)
                                {
                                    m_Msg.iData = uBase;
                                    VBase = Globe.gEntMan.GetEnt(uBase).GetPosition();
                                }
                            }
                            m_Msg.vData = VBase;
                            m_Msg.eType = EMessageType.Msg_Theif;

                            Messanger.kMessanger.SendMessage(iUID, m_Msg);
                        }
                        break;
                    }
                }
            }
            else
            {
                Globe.gEntMan.RemoveEntity(iUID);
            }
        }
        /// <summary>
        /// True while the player's cursor stands within half a tile of the base.
        /// </summary>
        private bool PlayerOnBase(int iPlayer)
        {
            return Globe.gPlayers[iPlayer] != null && Globe.Distance(Globe.gPlayers[iPlayer].GetPosition(), m_Position) < Globe.gGridSize * 0.5f;
        }

        public override bool Update(GameTime gameTime)
        {
            for (int iPlayer = 0; iPlayer < Globe.gNextPlayer; iPlayer++)
            {
                if (PlayerOnBase(iPlayer))
                {
                    // Selection runs before buying, so A buys the type chosen on this same frame.
                    SelectVilager(iPlayer);
                    CreateVilages(iPlayer);
                    m_LastPadState = GamePad.GetState(Globe.gControllingPlayer[iPlayer]);
                }
            }

            // A bought unit reaches the entity manager a frame later; it is ordered once it is
            // there, and taken off the idle list in a second pass.
            foreach (int iUID in m_IdelList)
            {
                if (Globe.gEntMan.GetEnt(iUID) != null)
                {
                    OrderUnits(iUID);
                    m_IdelRemove.Add(iUID);
                }
            }
            // Removal happens in this second loop because changing m_IdelList inside its own
            // foreach would throw.
            foreach (int iUID in m_IdelRemove)
            {
                m_IdelList.Remove(iUID);
            }
            m_IdelRemove.Clear();

            return base.Update(gameTime);
        }

        /// <summary>
        /// Cash must exceed the cost strictly, so a player holding exactly 75 cannot buy a thief. A
        /// purchase spawns the unit at the base and records its UID in m_Vilages, m_UnitUIDS and
        /// the idle list. It then sends the cost in fData to the buying player with Msg_Upgrade;
        /// m_Msg.iFrom is not set here.
        /// </summary>
        private void CreateVilages(int iPlayerUID)
        {           
            // Buys only on the frame A goes from released to pressed, so holding the button buys
            // once. Update keeps m_LastPadState after each call.
            if (GamePad.GetState(Globe.gControllingPlayer[iPlayerUID]).Buttons.A == ButtonState.Pressed
                        && m_LastPadState.Buttons.A == ButtonState.Released)
            {
                switch (m_UnitToBuild)
                {
                    case (Vilages.BasicHealer):
                        {
                            if (Globe.gPlayers[iPlayerUID].GetCash() > m_VilageType[m_UnitToBuild].GetCost())
                            {
                                //SpawnUnit
                                sVilages unit = new sVilages();
                                unit.SetVilagerType(m_VilageType[m_UnitToBuild].GetVilagerType());
                                unit.SetName(m_VilageType[m_UnitToBuild].GetName());
                                unit.SetCost(m_VilageType[m_UnitToBuild].GetCost());
                                unit.SetFloat(m_VilageType[m_UnitToBuild].GetFloat());
                                // Healers are made by CreateVilager and thieves below by
                                // CreateThief; both pass the entry's name as type and name.
                                int uid = Globe.gEntMan.CreateVilager(unit.GetName(), unit.GetName(), m_Position,0.1f, new Vector2(0, 1));
                                m_Vilages.Add(uid, unit);
                                m_UnitUIDS.Add(uid);
                                m_IdelList.Add(uid);
                                m_Msg.eType = EMessageType.Msg_Upgrade;
                                m_Msg.fData = unit.GetCost();
                                Messanger.kMessanger.SendMessage(Globe.gPlayers[iPlayerUID].GetUID(), m_Msg);
                            }                            
                        }break;
                    case (Vilages.BasicTheif):
                        {
                            if (Globe.gPlayers[iPlayerUID].GetCash() > m_VilageType[m_UnitToBuild].GetCost())
                            {
                                //SpawnUnit
                                sVilages unit = new sVilages();
                                unit.SetVilagerType(m_VilageType[m_UnitToBuild].GetVilagerType());
                                unit.SetName(m_VilageType[m_UnitToBuild].GetName());
                                unit.SetCost(m_VilageType[m_UnitToBuild].GetCost());
                                unit.SetFloat(m_VilageType[m_UnitToBuild].GetFloat());
                                int uid = Globe.gEntMan.CreateThief(unit.GetName(), unit.GetName(), m_Position, 0.1f, new Vector2(0, 1));
                                m_Vilages.Add(uid, unit);
                                m_UnitUIDS.Add(uid);
                                m_IdelList.Add(uid);
                                m_Msg.eType = EMessageType.Msg_Upgrade;
                                m_Msg.fData = unit.GetCost();
                                Messanger.kMessanger.SendMessage(Globe.gPlayers[iPlayerUID].GetUID(), m_Msg);
                            }
                        }break;
                }                
            }
        }

        /// <summary>
        /// Up raises the selection's integer value by one while it is below 1, and otherwise resets
        /// it to BasicHealer. Down lowers it by one while it is above 0, and otherwise resets it to
        /// BasicHealer. Button edges are compared against m_LastPadState, the same way as in
        /// CreateVilages.
        /// </summary>
        private void SelectVilager(int iPlayerUID)
        {
            if (GamePad.GetState(Globe.gControllingPlayer[iPlayerUID]).DPad.Up == ButtonState.Pressed
                            && m_LastPadState.DPad.Up == ButtonState.Released)
            {
                if ((int)m_UnitToBuild < 1)
                {
                    m_UnitToBuild = m_UnitToBuild + 1;
                }
                else 
                {
                    m_UnitToBuild = Vilages.BasicHealer;
                }
            }
            if (GamePad.GetState(Globe.gControllingPlayer[iPlayerUID]).DPad.Down == ButtonState.Pressed
                            && m_LastPadState.DPad.Down == ButtonState.Released)
            {
                if ((int)m_UnitToBuild > 0)
                {
                    m_UnitToBuild = m_UnitToBuild - 1;
                }
                else 
                {
                    m_UnitToBuild = Vilages.BasicHealer;
                }
            }
        }

        /// <summary>
        /// Builds the label drawn beside the base, which starts with a newline. Example for the
        /// healer: BasicHealer, Cost:1, Heals Weakest, closest Town by 1, Fast, one per line. Any
        /// other selection gives an empty string.
        /// </summary>
        private string UnitToBuildString() 
        {
            string unitToBuildName = "";

            switch (m_UnitToBuild)
            {
                case (Vilages.BasicHealer):
                    {
                        unitToBuildName = unitToBuildName + "\n" + m_VilageType[m_UnitToBuild].GetVilagerType() + "\nCost:" + m_VilageType[m_UnitToBuild].GetCost() +
                            "\nHeals Weakest, closest Town by "+m_VilageType[m_UnitToBuild].GetFloat()+"\nFast";
                    }break;
                case (Vilages.BasicTheif):
                    {
                        unitToBuildName = unitToBuildName + "\n" + m_VilageType[m_UnitToBuild].GetVilagerType() + "\nCost:" + m_VilageType[m_UnitToBuild].GetCost() +
                            "\nStreals "+m_VilageType[m_UnitToBuild].GetFloat()+"\nof Enemy Resources\nSlow";
                    }break;
            }
            return unitToBuildName;
        }
        public override void Draw(SpriteBatch theSpriteBatch)
        {
            base.Draw(theSpriteBatch);

            for (int iPlayer = 0; iPlayer < Globe.gNextPlayer; iPlayer++)
            {
                if (PlayerOnBase(iPlayer))
                {
                    // Drawn half a tile to the right of the base; the break keeps it to one label
                    // when several players stand on the base.
                    theSpriteBatch.DrawString(Globe.gFont, UnitToBuildString(), new Vector2(m_Position.X + Globe.gGridSize * 0.5f, m_Position.Y),
                        Color.Gold, 0.0f, new Vector2(0, 0), Globe.gTextSizeSmall, SpriteEffects.None, 0.1f);
                    break;
                }
            }
        }
    }
}
