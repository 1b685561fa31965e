/*
 * Builds a level's entities from a grid of tile codes. The constructor registers the shared entity
 * templates once. LoadMap resets global game state, loads "Map_" plus the number for positive maps
 * or a fixed challenge map for -1, then walks the grid creating tiles, players, resource points
 * and bases. It records resource and enemy base UIDs in LevelHolderAndLoader's static lists, where
 * enemy bases and towers read them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace norviNix
{
    public class MapLoader
    {
        private LevelHolderAndLoader m_levelHolder;
        private Random randy = new Random();
        private float back = 0.5f;

        /// <summary>
        /// Integer codes stored in the map grid cells.
        /// </summary>
        public enum eTileKey
        {
            Player = -1,
            Wall = 0,
            Grass = 1,
            POI = 2,
            AIBase = 3,
            PlayerBase = 4
        }

        /// <summary>
        /// Set false in the constructor; LoadMap builds entities only while it is false.
        /// </summary>
        private bool m_MapLoaded;
        private int[,] m_SimpleMap;

        public MapLoader()
        {
            m_MapLoaded = false;

            Globe.gEntMan.CreatePlayerTemplate("Player", "Player",
                "Players/Player1_Spritesheet", 100, 3);
            Globe.gEntMan.CreateTemplate(eTypes.DontUpdate.ToString(), "Wall",
                "scenery/BasicTiles");

            Globe.gEntMan.CreateTemplate(eTypes.DontUpdate.ToString(), "Grass",
                "scenery/BasicTiles");

            Globe.gEntMan.CreateBaseTemplate("Base", "Base", "scenery/BasicTiles", 1f, 100.0f);

            Globe.gEntMan.CreateGoalPickUPTemplate("Tree", "Tree",
                "scenery/BasicTiles");

            m_levelHolder = new LevelHolderAndLoader();
        }

        public bool LoadMap(int iMap)
        {
            Globe.gCurrentLevel = iMap;

            // Blackboard, enemy base count, entities and wave number are reset before loading, so
            // no state carries over from the previous level.
            Globe.gBlackBoard.ClearBlackBoards();

            Globe.ResetEnemyBaseCount();
            Globe.gEntMan.RemoveAllEntity();
            CMainGame.gWave = 0;


            // A map number of 0, or any negative value other than -1, loads nothing and reuses
            // m_SimpleMap as it was.
            if (iMap > 0)
            {
                if (!m_levelHolder.LoadMap("Map_" + iMap, ref m_SimpleMap))
                {
                    return false;
                }
            }

            if (iMap == -1)
            {
                if (!m_levelHolder.LoadMap("ChalangeMap2", ref m_SimpleMap))
                {
                    return false;
                }
            }

            if (!m_MapLoaded)
            {
                Globe.gEntMan.RemoveAllEntity();
                //Create entities
                Vector2 vPos;
                // j is the row and i the column; the grid is indexed [i, j], so the first index is
                // x. With a grid size of 32, cell i = 3, j = 2 sits at (96, 64).
                for (int j = 0; j < Globe.gMapSize; ++j)
                {
                    for (int i = 0; i < Globe.gMapSize; ++i)
                    {
                        vPos = new Vector2(i * Globe.gGridSize, j * Globe.gGridSize);
                        int iHash = -1;

                        switch (m_SimpleMap[i, j])
                        {
                            case (int)eTileKey.Player:
                                {
                                    iHash = Globe.Hash(vPos);

                                    // One player is created on this same tile for each index below
                                    // gNextPlayer, with grass underneath.
                                    for (int p = 0; p < Globe.gNextPlayer; ++p)
                                    {
                                        string name = "Player" + p;
                                        Globe.gEntMan.CreatePlayer(eTypes.Player.ToString(), name, vPos, 0.1f, p,
                                            new Vector2(0, 0), iMap);
                                    }

                                    Globe.gEntMan.CreateStaticEnt("Grass", "Grass", vPos, back, new Vector2(randy.Next(0, 3), 0));
                                    break;
                                }
                            case (int)eTileKey.Wall:
                                {
                                    iHash = Globe.Hash(vPos);

                                    // Next(3, 4) always returns 3, so every wall uses sprite
                                    // column 3.
                                    int iRandy = randy.Next(3, 4);
                                    Globe.gEntMan.CreateStaticEnt("Wall", "Wall", vPos, back, new Vector2(iRandy, 0));

                                    break;
                                }
                            case (int)eTileKey.Grass:
                                {
                                    iHash = Globe.Hash(vPos);

                                    // Grass picks sprite column 0, 1 or 2 at random.
                                    Globe.gEntMan.CreateStaticEnt("Grass", "Grass", vPos, back,
                                        new Vector2(randy.Next(0, 3), 0));

                                    break;
                                }
                            case (int)eTileKey.POI:
                                {
                                    iHash = Globe.Hash(vPos);

                                    if (LevelHolderAndLoader.gResourceUIDs == null)
                                    {
                                        LevelHolderAndLoader.gResourceUIDs = new List<int>();
                                    }

                                    LevelHolderAndLoader.gResourceUIDs.Add(
                                        Globe.gEntMan.CreateGoalPickup("Tree", "RawResource", vPos, back,
                                        new Vector2(6, 0)));

                                    Globe.gEntMan.CreateStaticEnt("Grass", "Grass", vPos, back,
                                        new Vector2(randy.Next(0, 3), 0));

                                    break;
                                }
                            case (int)eTileKey.AIBase:
                                {
                                    if (LevelHolderAndLoader.gBaseUIDs == null)
                                    {
                                        LevelHolderAndLoader.gBaseUIDs = new List<int>();
                                    }

                                    iHash = Globe.Hash(vPos);

                                    // Each AI base raises the enemy base count, which CBase lowers
                                    // once when it is spent.
                                    Globe.IncreaseEnemyBaseCount();
                                    
                                    // The map number becomes the base's level, which sets its
                                    // starting resources; the challenge map's -1 gives infinite
                                    // resources.
                                    LevelHolderAndLoader.gBaseUIDs.Add(
                                        Globe.gEntMan.CreateBaseEntity("Base", "Base", vPos, back,
                                        new Vector2(6, 0), iMap));

                                    Globe.gEntMan.CreateStaticEnt("Grass", "Grass", vPos, back,
                                        new Vector2(randy.Next(0, 3), 0));

                                    break;
                                }
                            case (int)eTileKey.PlayerBase:
                                {
                                    
                                    iHash = Globe.Hash(vPos);

                                    Globe.gPlayerBaseHash = Globe.gEntMan.CreatePlayerBaseEntity("Base", "Base", vPos, back,
                                        new Vector2(5, 0));

                                    Globe.gEntMan.CreateStaticEnt("Grass", "Grass", vPos, back,
                                        new Vector2(randy.Next(0, 3), 0));

                                    break;
                                }

                        }

                    }
                }

                return true;
            }

            // Reached only when m_MapLoaded is true.
            return false;
        }



    }
}
