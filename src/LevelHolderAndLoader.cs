/*
 * Loads a level from text files and publishes it through static fields that other game code reads.
 * LoadMap reads the map size and a line of tile names, then a transition table, and reallocates
 * each static array and list for that size. InsertMap then turns each tile into a numeric code in
 * the caller's grid and a path node entity whose UID is stored under the hash of the tile's
 * position. LoadMap must succeed before code indexes gMapNodesUID or gMapTranTable.
 */
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System;

namespace norviNix
{
    class LevelHolderAndLoader
    {

        /// <summary>
        /// Tile names indexed [row, column]; InsertMap reads it as [iY, iX].
        /// </summary>
        static public string[,] gMap;
        static public int[] gMapNodesUID;
        /// <summary>
        /// Square table with one row and one column per cell, N*N by N*N for a map of size N.
        /// </summary>
        static public int[,] gMapTranTable;
        static public List<int> gResourceUIDs;
        /// <summary>
        /// Reset to an empty list on each load.
        /// </summary>
        static public List<int> gBaseUIDs;
        static public InfluenceMap gInfluenceMap;

        void InsertMap(ref int[,] rMap)
        {
            for (int iX = 0; iX < Globe.gMapSize; iX++)
            {
                for (int iY = 0; iY < Globe.gMapSize; iY++)
                {
                    // rMap is indexed [iX, iY], transposed against gMap. Node positions are cell
                    // corners, so on a 32-unit grid cell (2, 3) sits at (64, 96).
                    Vector2 vPos = new Vector2(iX * Globe.gGridSize, iY * Globe.gGridSize);
                    int iHash = Globe.Hash(vPos);
                    switch (gMap[iY, iX])
                    {
                        case "Wall":
                            {
                                // Only walls get code 0 and an unwalkable node.
                                rMap[iX, iY] = 0;
                                // Nodes enter the entity manager's add buffer, so GetEnt finds
                                // them only after the next UpdateAllEnts.
                                gMapNodesUID[iHash] = Globe.gEntMan.CreateNode("Node", "Node: " + iHash, vPos,
                               0.1f, new Vector2(0, 0), false);
                                break;
                            }
                        case "Grass":
                            {
                                rMap[iX, iY] = 1;
                                gMapNodesUID[iHash] = Globe.gEntMan.CreateNode("Node", "Node: " + iHash, vPos,
                                                                0.1f, new Vector2(0, 0), true);

                                break;
                            }
                        case "PlayerSpawn":
                            {
                                rMap[iX, iY] = -1;
                                gMapNodesUID[iHash] = Globe.gEntMan.CreateNode("Node", "Node: " + iHash, vPos,
                                  0.1f, new Vector2(0, 0), true);
								break;
		 	 }
		 	 case "POI":
		 	 {
		 	 	rMap[iX,iY] = 2;
				 	 	gMapNodesUID[iHash] = Globe.gEntMan.CreateNode("Node", "Node: " + iHash, vPos,
                               0.1f, new Vector2(0, 0), true);
		 	             break;
		 	 }
                        case "AIBase":
                            {
                                rMap[iX, iY] = 3;
								gMapNodesUID[iHash] = Globe.gEntMan.CreateNode("Node", "Node: " + iHash, vPos,
                                                            0.1f, new Vector2(0, 0), true);
                                break;
                            }
                        case "PlayerBase":
                            {
                                rMap[iX, iY] = 4;
								
                            	gMapNodesUID[iHash]= Globe.gEntMan.CreateNode("Node", "Node: " + iHash, vPos,
                               0.1f, new Vector2(0, 0), true);
							   break;
                            }
                        // Unknown tile names are treated like grass.
                        default:
                            {
                                rMap[iX, iY] = 1;

                                gMapNodesUID[iHash] = Globe.gEntMan.CreateNode("Node", "Node: " + iHash, vPos,
                                                                 0.1f, new Vector2(0, 0), true);

                                break;
                            }
                    }


                }

            }
        }
        public bool LoadMap(string sMap, ref int[,] rMap)
        {
            StreamReader sFileTextReader = null;
            try
            {
                string sPath = Game1.fullPath + @"/Maps/" +sMap+".txt";
                // If the map file is missing, the constructor throws before any static field
                // changes and LoadMap returns false.
                sFileTextReader = new StreamReader(sPath);
                // The first line must be a plain integer; other text throws FormatException, which
                // the catch clause does not handle.
                Globe.gMapSize = Convert.ToInt32(sFileTextReader.ReadLine());
                rMap = new int[Globe.gMapSize, Globe.gMapSize];
                string sIn = sFileTextReader.ReadLine();
                gMap = new string[Globe.gMapSize, Globe.gMapSize];
                gMapNodesUID = new int[Globe.gMapSize * Globe.gMapSize];
                gMapTranTable = new int[Globe.gMapSize * Globe.gMapSize, Globe.gMapSize * Globe.gMapSize];
                gResourceUIDs = new List<int>();
				gBaseUIDs = new List<int>();
                // The node template is registered before InsertMap needs it; on a reload
                // CreateTemplate keeps the existing one.
                Globe.gEntMan.CreateTemplate("Node", "Node", "Particles/PickUps");
                gInfluenceMap = new InfluenceMap();
                int iElementCounter = -1;
                int iLineCount = 0;
                string sWord = "";

                //Tile map
                for (int i = 0; i < sIn.Length; i++)
                {
                    // A word is stored at each ':' and dropped at each ',', so in "a,Grass:" only
                    // "Grass" is kept. Stored words fill a row left to right and wrap to the next
                    // row after N columns: with N = 3 the column goes 0, 1, 2 and then 0 on row 1.
                    // Text after the last ':' is not stored.
                    if (sIn[i] != ':' && sIn[i] != ',')
                    {
                        sWord += sIn[i];
                    }
                    else if (sIn[i] == ':')
                    {
                        if (iElementCounter < Globe.gMapSize - 1)
                            iElementCounter++;
                        else
                        {
                            iLineCount++;
                            iElementCounter = 0;

                        }
                        gMap[iLineCount, iElementCounter] = sWord;
                        sWord = "";
                    }
                    else if (sIn[i] == ',')
                    {
                        sWord = "";
                    }
                    
                }
                sFileTextReader.Close();


                //Tran Table
                sPath = Game1.fullPath + @"/Maps/" + sMap + "TranTable.txt";

                sFileTextReader = new StreamReader(sPath);
                // The first line of the table file is read and discarded; only the second line is
                // parsed.
                sIn = sFileTextReader.ReadLine();
                sIn = sFileTextReader.ReadLine();
                iElementCounter = -1;
                iLineCount = 0;
                foreach (char c in sIn)
                {
                    if (c != ',')
                    {
                        sWord += c;
                    }
                    else if (c == ',')
                    {
                        // Each ',' ends one number and a row holds N*N numbers before wrapping, so
                        // a last value without a trailing comma is not stored.
                        if (iElementCounter < Globe.gMapSize * Globe.gMapSize - 1)
                            iElementCounter++;
                        else
                        {
                            iLineCount++;
                            iElementCounter = 0;

                        }
                        // A non-numeric token throws FormatException, and the catch clause does
                        // not handle it; the finally clause still closes the file.
                        gMapTranTable[iLineCount, iElementCounter] = Convert.ToInt32(sWord);
                        sWord = "";
                    }

                }
                sFileTextReader.Close();

               

                // Runs only after both files are parsed, since InsertMap reads gMap and fills
                // gMapNodesUID.
                InsertMap(ref rMap);
                return true;
            }
            catch (FileNotFoundException)
            {
               

                // If only the table file is missing, the static arrays have already been replaced
                // and the node template made, but no nodes are created.
                return false;
            }
            finally
            {
                // Also closes a file whose reading threw.
                if (sFileTextReader != null)
                {
                    sFileTextReader.Close();
                }
            }


        }


    }
}
