/*
 * Grid-bound wanderer node. While Globe.gWaiting is false, it stays inactive for a random
 * cooldown. Once active, it rolls one of five targets each frame: one cell up, left, down or right
 * of its starting tile, or the starting tile itself. It takes a target only if the target is
 * walkable and, for the four neighbours, more than one grid cell from the player. Taking a target
 * marks that tile unwalkable, queues it in m_Path, frees the tile the sheep stood on and ends the
 * active phase. Every frame, whether active or not, it calls CNode's MoveTo toward the first
 * queued point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;


namespace norviNix
{
    public class CSheep : CNode
    {
        /// <summary>
        /// Fixed anchor for every move, so the sheep never targets a tile more than one cell from
        /// where it was placed.
        /// </summary>
        private Vector2 m_StartingPos;

        private TimeSpan m_CoolDownTimer = TimeSpan.Zero;

        public CSheep(int iUID, EntityTemplate tTemplate, string sName, Vector2 vStartingPos, float fDepth, CNode tNode) :
                                                                                            base(iUID, tTemplate, sName, vStartingPos, fDepth, tNode)
        {
            // Size and speed fields come from CNode; m_Path starts empty.
            m_Size = 1;
            m_Speed = 1;

            m_Path = new List<Vector2>();
            m_StartingPos = vStartingPos;
        }

        /// <summary>
        /// Leaves m_StartingPos at zero, so moves made by an instance built this way are anchored
        /// at the origin.
        /// </summary>
        public CSheep()
        {

        }

        public override bool Update(GameTime gameTime)
        {
            if (!Globe.gWaiting)
            {
                if (!Active)
                {
                    // The cooldown grows only while the sheep is inactive and the game is not
                    // waiting.
                    m_CoolDownTimer += gameTime.ElapsedGameTime;

                    // The limit is rolled again on every frame as a whole number of seconds from 3
                    // to 9, so the wait is not a single value chosen once.
                    if (m_CoolDownTimer > TimeSpan.FromSeconds(Globe.gRandy.Next(3, 10)))
                    {
                        Active = true;
                        m_CoolDownTimer = TimeSpan.Zero;
                    }
                }

                if (Active)
                {
                    // Next(0,5) yields 0 to 4; 0 to 3 pick a neighbour and 4 falls to the default
                    // case.
                    int Random = Globe.gRandy.Next(0, 5);

                    // Snaps the position to the nearest grid multiple; with a grid size of 32, x =
                    // 47 gives 47/32 ≈ 1.47, rounded to 1, so 32. Math.Round sends exact halves to
                    // the even number.
                    m_Position.X = (int)Math.Round(m_Position.X / Globe.gGridSize) * Globe.gGridSize;
                    m_Position.Y = (int)Math.Round(m_Position.Y / Globe.gGridSize) * Globe.gGridSize;

                    switch (Random)
                    {
                        case 0:
                            {
                                // One cell less in Y from the starting tile.
                                Vector2 test = new Vector2(m_StartingPos.X, m_StartingPos.Y - Globe.gGridSize);
                                // The target is skipped when it is within one grid cell of the
                                // player, measured by Globe.Distance.
                                if (Globe.Distance(test, Globe.gPlayer.GetPosition()) > Globe.gGridSize)
                                {
                                    // Tiles are found by hashing the grid position into
                                    // LevelHolderAndLoader.gMapNodesUID and fetching that entity.
                                    CNode tQuery = (CNode)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gMapNodesUID[Globe.Hash(test)]);

                                    if (tQuery.GetWalkAble())
                                    {
                                        // The target is marked unwalkable before the old tile is
                                        // freed, so the two tiles are never both free during the
                                        // hand-over.
                                        tQuery.SetWalkAble(false);
                                        m_Path.Add(tQuery.GetPosition());

                                        Vector2 Roundedvector = m_Position;
                                        Roundedvector.X = (int)Math.Round(m_Position.X / Globe.gGridSize) * Globe.gGridSize;
                                        Roundedvector.Y = (int)Math.Round(m_Position.Y / Globe.gGridSize) * Globe.gGridSize;

                                        int ID = Globe.Hash(Roundedvector);

                                        // A failed lookup of the current tile is ignored, and the
                                        // move still goes ahead.
                                        try
                                        {
                                            CNode Node = (CNode)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gMapNodesUID[ID]);
                                            Node.SetWalkAble(true);
                                        }
                                        catch { }

                                        // Going inactive starts the cooldown again. If the target
                                        // was blocked, Active stays true and a new roll is made
                                        // next frame.
                                        Active = false;
                                    }
                                }
                            }
                            break;
                        case 1:
                            {
                                // Same steps as case 0, for one cell less in X.
                                Vector2 test = new Vector2(m_StartingPos.X - Globe.gGridSize, m_StartingPos.Y);
                                if (Globe.Distance(test, Globe.gPlayer.GetPosition()) > Globe.gGridSize)
                                {
                                    CNode tQuery = (CNode)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gMapNodesUID[Globe.Hash(test)]);

                                    if (tQuery.GetWalkAble())
                                    {
                                        tQuery.SetWalkAble(false);
                                        m_Path.Add(tQuery.GetPosition());

                                        Vector2 Roundedvector = m_Position;
                                        Roundedvector.X = (int)Math.Round(m_Position.X / Globe.gGridSize) * Globe.gGridSize;
                                        Roundedvector.Y = (int)Math.Round(m_Position.Y / Globe.gGridSize) * Globe.gGridSize;

                                        int ID = Globe.Hash(Roundedvector);

                                        try
                                        {
                                            CNode Node = (CNode)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gMapNodesUID[ID]);
                                            Node.SetWalkAble(true);
                                        }
                                        catch { }

                                        Active = false;
                                    }
                                }
                            }
                            break;
                        case 2:
                            {
                                // Same steps as case 0, for one cell more in Y.
                                Vector2 test = new Vector2(m_StartingPos.X, m_StartingPos.Y + Globe.gGridSize);
                                if (Globe.Distance(test, Globe.gPlayer.GetPosition()) > Globe.gGridSize)
                                {
                                    CNode tQuery = (CNode)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gMapNodesUID[Globe.Hash(test)]);

                                    if (tQuery.GetWalkAble())
                                    {
                                        tQuery.SetWalkAble(false);
                                        m_Path.Add(tQuery.GetPosition());

                                        Vector2 Roundedvector = m_Position;
                                        Roundedvector.X = (int)Math.Round(m_Position.X / Globe.gGridSize) * Globe.gGridSize;
                                        Roundedvector.Y = (int)Math.Round(m_Position.Y / Globe.gGridSize) * Globe.gGridSize;

                                        int ID = Globe.Hash(Roundedvector);

                                        try
                                        {
                                            CNode Node = (CNode)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gMapNodesUID[ID]);
                                            Node.SetWalkAble(true);
                                        }
                                        catch { }

                                        Active = false;
                                    }
                                }
                            }
                            break;
                        case 3:                           
                            {
                                // Same steps as case 0, for one cell more in X.
                                Vector2 test = new Vector2(m_StartingPos.X + Globe.gGridSize, m_StartingPos.Y);
                                if (Globe.Distance(test, Globe.gPlayer.GetPosition()) > Globe.gGridSize)
                                {
                                    CNode tQuery = (CNode)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gMapNodesUID[Globe.Hash(test)]);
                                    if (tQuery.GetWalkAble())
                                    {
                                        tQuery.SetWalkAble(false);
                                        m_Path.Add(tQuery.GetPosition());

                                        Vector2 Roundedvector = m_Position;
                                        Roundedvector.X = (int)Math.Round(m_Position.X / Globe.gGridSize) * Globe.gGridSize;
                                        Roundedvector.Y = (int)Math.Round(m_Position.Y / Globe.gGridSize) * Globe.gGridSize;

                                        int ID = Globe.Hash(Roundedvector);

                                        try
                                        {
                                            CNode Node = (CNode)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gMapNodesUID[ID]);
                                            Node.SetWalkAble(true);
                                        }
                                        catch { }

                                        Active = false;
                                    }
                                }
                            }
                            break;
                        default:
                            {
                                // Roll 4 targets the starting tile itself and has no distance
                                // check against the player.
                                CNode tQuery = (CNode)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gMapNodesUID[Globe.Hash(m_StartingPos)]);

                                if (tQuery.GetWalkAble())
                                {
                                    tQuery.SetWalkAble(false);
                                    m_Path.Add(tQuery.GetPosition());

                                    Vector2 Roundedvector = m_Position;
                                    Roundedvector.X = (int)Math.Round(m_Position.X / Globe.gGridSize) * Globe.gGridSize;
                                    Roundedvector.Y = (int)Math.Round(m_Position.Y / Globe.gGridSize) * Globe.gGridSize;

                                    int ID = Globe.Hash(Roundedvector);

                                    try
                                    {
                                        CNode Node = (CNode)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gMapNodesUID[ID]);
                                        Node.SetWalkAble(true);
                                    }
                                    catch { }

                                    Active = false;
                                }
                            }
                            break;
                    }
                }

                // Runs even while the sheep is inactive, so queued movement goes on during the
                // cooldown.
                if ((m_Path.Count > 0))
                {
                    MoveTo(m_Path.First());
                }
            }

            return true;
        }
    }
}
