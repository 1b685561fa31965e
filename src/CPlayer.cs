/*
 * Runs one gamepad-driven player cursor on a tile grid, where towers and mines are bought, sold
 * and upgraded and the player's cash is tracked. The constructor sets starting cash and health,
 * builds the tower catalogue, registers each entry with the entity manager as a template, loads
 * one card texture per catalogue entry, and caps how far tower selection may cycle. Each Update
 * counts down the card timer, publishes the focal point, steers the cursor, and acts on buttons
 * newly pressed since the stored pad state. It then scans owned towers for the one under the
 * cursor and drains this player's message queue into cash. The hover result found by the scan is
 * what the next frame's sell call and detail text read, and the pad state is saved last so the
 * next frame can detect fresh presses.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
namespace norviNix
{
    public class CPlayer : CEntity
    {
        /// <summary>
        /// UIDs returned when towers are placed. A failed purchase still appends 0, so readers of
        /// this list skip or null-check entries.
        /// </summary>
        List<int> m_TowerUIDs;
        /// <summary>
        /// Card textures indexed by the integer value of m_CurrentSentry, one per catalogue entry.
        /// </summary>
        List<Texture2D> m_TowerCards;
        /// <summary>
        /// Index into Globe.gControllingPlayer and Globe.gFocalPoint, so it picks both the gamepad
        /// read and the camera slot this player writes.
        /// </summary>
        int m_PlayerNum;
        /// <summary>
        /// Each component is -1, 0 or 1 as set by Move. Update adds X and subtracts Y, so a
        /// positive Y moves the cursor up the screen.
        /// </summary>
        Vector2 m_MovingVector;
        PlayerTemplate m_Template;
        int m_Speed;
        float m_Health;
        float m_Cash;
        /// <summary>
        /// Map node at the last slot of the node table, fetched lazily in Move and used as the far
        /// bound for movement on both axes.
        /// </summary>
        CEntity m_LastNode;
        /// <summary>
        /// Pad state from the end of the previous Update. A button counts as pressed only when it
        /// is down now and was up here. The default state reads every button as released, so a
        /// button held on the first frame fires once.
        /// </summary>
        GamePadState m_LastPadState;
        Color m_Colour;
        /// <summary>
        /// Highest integer value the selection may reach when cycling with the shoulder buttons; it
        /// is fixed in the constructor from the current level.
        /// </summary>
        int m_CurrentTowerLevel;
        /// <summary>
        /// Catalogue of buyable towers keyed by sprite position. Each stat holds five values, and
        /// only index 0 is read in this class.
        /// </summary>
        Dictionary<TowerSpritePos, CTowerDetails> m_Towers;
        /// <summary>
        /// Only meaningful while m_Hovering is true; it is the UID of the owned tower under the
        /// cursor from the last hover scan.
        /// </summary>
        int m_HoveringUID;
        bool m_Hovering;
        TowerSpritePos m_CurrentSentry = TowerSpritePos.Basic;
        /// <summary>
        /// Counts down in Update; while above zero GetTowerCard returns a card and otherwise null.
        /// Changing the selection resets it to kCardDisappearTimer.
        /// </summary>
        TimeSpan m_CardShowTimer;
        TimeSpan kCardDisappearTimer = TimeSpan.FromSeconds(3);

        public float GetHealth() { return m_Health; }

        public float GetCash() { return m_Cash; }

        /// <summary>
        /// No bounds or sign check is applied, so a negative amount lowers cash and can take it
        /// below zero.
        /// </summary>
        public void IncreaseCash(float fCash) { m_Cash += fCash; }
        /// <summary>
        /// iLevel only affects starting cash, while the selection cap reads Globe.gCurrentLevel
        /// instead.
        /// </summary>
        public CPlayer(int iUID, EntityTemplate tTemplate, string sName, Vector2 vPos, float fDepth, int iPlayerControler, Vector2 vTileNumber, Color cRenderColour, int iLevel)
            : base(iUID, tTemplate, sName, vPos, fDepth, vTileNumber)
        {
            // Starting cash grows by 5 per level, e.g. iLevel 3 gives 500 + 15 = 515.
            m_Cash = 500 + 5 * iLevel;
            m_Colour = cRenderColour;
            m_PlayerNum = iPlayerControler;
            m_Template = (PlayerTemplate)(tTemplate);
            // The constructor starts the card timer full, so the first tower card shows for
            // kCardDisappearTimer (3 seconds) after spawn.
            m_CardShowTimer = kCardDisappearTimer;
            
            m_Health = m_Template.GetMaxHealth();
            m_Speed = m_Template.GetSpeed();
            m_TowerUIDs = new List<int>();
            // Must run before the card loop below, because that loop sizes the card list from
            // m_Towers.Count.
            CreateTowerTemplates();
            m_TowerCards = new List<Texture2D>();
            // Every slot is first filled with a generic card so the list has one entry per
            // catalogue tower; the assignments below then overwrite indices 0 to 13, which covers
            // all 14 entries created by CreateTowerTemplates.
            for (int i = 0; i < m_Towers.Count; i++)
            {
                m_TowerCards.Add(Globe.gContentManager.Load<Texture2D>("Towers/TurretCardBi"));
            }
            m_TowerCards[0] = Globe.gContentManager.Load<Texture2D>("Towers/KineticTower");
            m_TowerCards[1] = Globe.gContentManager.Load<Texture2D>("Towers/Sniper");
            m_TowerCards[2] = Globe.gContentManager.Load<Texture2D>("Towers/Flamer");
            m_TowerCards[3] = Globe.gContentManager.Load<Texture2D>("Towers/Mine");
            m_TowerCards[4] = Globe.gContentManager.Load<Texture2D>("Towers/FreezeMine");
            m_TowerCards[5] = Globe.gContentManager.Load<Texture2D>("Towers/RailGun");
            m_TowerCards[6] = Globe.gContentManager.Load<Texture2D>("Towers/Freezer");
            m_TowerCards[7] = Globe.gContentManager.Load<Texture2D>("Towers/Minigun");
            m_TowerCards[8] = Globe.gContentManager.Load<Texture2D>("Towers/Factory");
            m_TowerCards[9] = Globe.gContentManager.Load<Texture2D>("Towers/FlameMine");
            m_TowerCards[10] = Globe.gContentManager.Load<Texture2D>("Towers/Plasma");
            m_TowerCards[11] = Globe.gContentManager.Load<Texture2D>("Towers/FrictionTower");
            m_TowerCards[12] = Globe.gContentManager.Load<Texture2D>("Towers/Scorcher");
            m_TowerCards[13] = Globe.gContentManager.Load<Texture2D>("Towers/InfiniteTower");
            

            // Caps selection at the level plus one, clamped to Count - 1. With 14 towers, level 0
            // gives 1 and level 11 gives 12. Level 12 fails 13 < 13 and takes the else branch,
            // which still gives 13.
            if (Globe.gCurrentLevel + 1 < m_Towers.Count - 1)
            {
                m_CurrentTowerLevel = Globe.gCurrentLevel + 1;
            }
            else
            {
                m_CurrentTowerLevel = m_Towers.Count - 1;
            }
        }
        public bool GetHovering()
        {
            return m_Hovering;
        }
        /// <summary>
        /// Returns the aggressive flag of the selected catalogue entry; Factory and Freeze set it
        /// to false here.
        /// </summary>
        public bool GetTowerPassiveType()
        {
            return m_Towers[m_CurrentSentry].GetAgresive();
        }

        /// <summary>
        /// Builds the 14 catalogue entries and then registers each one as an entity-manager
        /// template under its name. PlaceTower later creates towers by those same names, so a
        /// renamed entry must keep both sides in step.
        /// </summary>
        void CreateTowerTemplates()
        {
            m_Towers = new Dictionary<TowerSpritePos, CTowerDetails>();

            
            CTowerDetails tBasicTower = new CTowerDetails("Basic");
            tBasicTower.SetSpritePos(TowerSpritePos.Basic);
            tBasicTower.SetDamage(0.7f, 1f, 2f, 2.5f, 4f);
            tBasicTower.SetCost(30, 50, 75, 150, 250);
            // Ranges are offsets on m_GridSize, so they scale with the tile size inherited from
            // the base entity.
            tBasicTower.SetRange(m_GridSize + 5,m_GridSize + 5, m_GridSize + 10, m_GridSize + 15, m_GridSize + 20);
            tBasicTower.SetRateOfFire(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.9f), TimeSpan.FromSeconds(0.8f), TimeSpan.FromSeconds(0.8f), TimeSpan.FromSeconds(0.6f));
            m_Towers.Add(TowerSpritePos.Basic, tBasicTower);
            
            CTowerDetails tSniperTower = new CTowerDetails("Sniper");
            tSniperTower.SetSpritePos(TowerSpritePos.Sniper);
            tSniperTower.SetDamage(5f, 8f, 10f, 14f, 28f);
            tSniperTower.SetCost(150, 205, 350, 500, 1200);
            tSniperTower.SetRange(m_GridSize + 50, m_GridSize + 70, m_GridSize + 80, m_GridSize + 85, m_GridSize + 100);
            tSniperTower.SetRateOfFire(TimeSpan.FromSeconds(3), TimeSpan.FromSeconds(3.0), TimeSpan.FromSeconds(2.8f), TimeSpan.FromSeconds(2.8f), TimeSpan.FromSeconds(2.7f));
            m_Towers.Add(TowerSpritePos.Sniper, tSniperTower);


            CTowerDetails tMiniGun = new CTowerDetails("MiniGun");
            tMiniGun.SetSpritePos(TowerSpritePos.MiniGun);
            tMiniGun.SetDamage(0.5f, 1f, 1.5f, 1.5f, 2f);
            tMiniGun.SetCost(150, 175, 200, 350, 500);
            tMiniGun.SetRange(m_GridSize + 5, m_GridSize + 5, m_GridSize + 10, m_GridSize + 10, m_GridSize + 20);
            tMiniGun.SetRateOfFire(TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(0.4f), TimeSpan.FromSeconds(0.3f), TimeSpan.FromSeconds(0.3f), TimeSpan.FromSeconds(0.2f));
            m_Towers.Add(TowerSpritePos.MiniGun, tMiniGun);

            CTowerDetails tRail = new CTowerDetails("Rail");
            tRail.SetSpritePos(TowerSpritePos.Rail);
            tRail.SetDamage(20f, 25f, 30.5f, 35f, 40f);
            tRail.SetCost(550, 1750, 2000, 2350, 3500);
            tRail.SetRange(m_GridSize + 20, m_GridSize + 30, m_GridSize + 40, m_GridSize + 50, m_GridSize + 80);
            tRail.SetRateOfFire(TimeSpan.FromSeconds(3f), TimeSpan.FromSeconds(3.2f), TimeSpan.FromSeconds(3.4f), TimeSpan.FromSeconds(3.4f), TimeSpan.FromSeconds(3.5f));
            m_Towers.Add(TowerSpritePos.Rail, tRail);

            CTowerDetails tFactory = new CTowerDetails("Factory");
            tFactory.SetSpritePos(TowerSpritePos.Factory);
            tFactory.SetDamage(10f, 15f, 20f, 25f, 30f);
            tFactory.SetCost(300, 350, 400, 750, 1000);
            // A range of 0 on every level, as with the mines below, leaves the factory with no
            // reach. Its marked type sends PlaceTower to CreateFactory, and TowerDetails shows its
            // damage values as cash per cycle.
            tFactory.SetRange(0, 0, 0, 0, 0);
            tFactory.SetRateOfFire(TimeSpan.FromSeconds(4), TimeSpan.FromSeconds(3.8f), TimeSpan.FromSeconds(3.5f), TimeSpan.FromSeconds(3.4f), TimeSpan.FromSeconds(2.9f));
            // Marks the entry as not aggressive, which is what GetTowerPassiveType reports while
            // it is selected.
            tFactory.SetAgresive(false);
            tFactory.SetTowerType(TowerType.Factory);
            m_Towers.Add(TowerSpritePos.Factory, tFactory);

            CTowerDetails tFlameTower = new CTowerDetails("Flame");
            tFlameTower.SetSpritePos(TowerSpritePos.Flame);
            // Fire entries carry elemental damage plus an element time. TowerDetails shows the
            // level-0 pair as burn damage over seconds, e.g. 0.1 / 2 here.
            tFlameTower.SetElementalDamage(0.1f, 0.2f, 0.3f, 0.6f, 1f);
            tFlameTower.SetDamage(0f, 0f, 0f, 0f, 0f);
            tFlameTower.SetCost(300, 400, 500, 600, 701);
            tFlameTower.SetRange(m_GridSize + 20, m_GridSize + 20, m_GridSize + 20, m_GridSize + 30, m_GridSize + 35);
            tFlameTower.SetRateOfFire(TimeSpan.FromSeconds(0.5f), TimeSpan.FromSeconds(0.5f), TimeSpan.FromSeconds(0.6f), TimeSpan.FromSeconds(0.7f), TimeSpan.FromSeconds(0.8f));
            tFlameTower.SetElementTime(TimeSpan.FromSeconds(2f), TimeSpan.FromSeconds(2.9f), TimeSpan.FromSeconds(2.8f), TimeSpan.FromSeconds(2.8f), TimeSpan.FromSeconds(2.6f));
            tFlameTower.SetBurns(true);
            m_Towers.Add(TowerSpritePos.Flame, tFlameTower);

            CTowerDetails tMine = new CTowerDetails("Mine");
            tMine.SetSpritePos(TowerSpritePos.Mine);
            // Mines have only a level-0 value; the later levels are zero. PlaceTower charges index
            // 0, so this mine costs 20.
            tMine.SetDamage(5f, 0f, 0f, 0f, 0f);
            tMine.SetCost(20f, 0f, 0f, 0f, 0f);
            tMine.SetRange(0, 0, 0, 0, 0);
            tMine.SetElementTime(TimeSpan.FromSeconds(0f), TimeSpan.FromSeconds(0f), TimeSpan.FromSeconds(0f), TimeSpan.FromSeconds(0f), TimeSpan.FromSeconds(0f));
            // The Mine type sends PlaceTower to CreateMine and requires a walkable node, unlike
            // the other tower kinds.
            tMine.SetTowerType(TowerType.Mine);
            m_Towers.Add(TowerSpritePos.Mine, tMine);

            CTowerDetails tFireMine = new CTowerDetails("Fire Mine");
            tFireMine.SetSpritePos(TowerSpritePos.FireMine);
            tFireMine.SetElementalDamage(0.1f, 0f, 0f, 0f, 0f);
            tFireMine.SetDamage(0f, 0f, 0f, 0f, 0f);
            tFireMine.SetCost(75, 0f, 0f, 0f, 0f);
            tFireMine.SetRange(0, 0, 0, 0, 0);
            tFireMine.SetElementTime(TimeSpan.FromSeconds(3f), TimeSpan.FromSeconds(0f), TimeSpan.FromSeconds(0f), TimeSpan.FromSeconds(0f), TimeSpan.FromSeconds(0f));
            tFireMine.SetTowerType(TowerType.Mine);
            tFireMine.SetBurns(true);
            m_Towers.Add(TowerSpritePos.FireMine, tFireMine);

            CTowerDetails tFreeze = new CTowerDetails("Freeze");
            tFreeze.SetSpritePos(TowerSpritePos.Freeze);
            tFreeze.SetElementalDamage(0f, 0f, 0f, 0f, 0f);
            tFreeze.SetDamage(0f, 0f, 0f, 0f, 0f);
            tFreeze.SetCost(300f, 300f, 400f, 500f, 600f);
            tFreeze.SetRange(m_GridSize + 20, m_GridSize + 20, m_GridSize + 20, m_GridSize + 30, m_GridSize + 35);
            tFreeze.SetRateOfFire(TimeSpan.FromSeconds(2.5f), TimeSpan.FromSeconds(1.5f), TimeSpan.FromSeconds(1.4f), TimeSpan.FromSeconds(1.2f), TimeSpan.FromSeconds(1f));
            tFreeze.SetElementTime(TimeSpan.FromSeconds(1f), TimeSpan.FromSeconds(1.9f), TimeSpan.FromSeconds(1.8f), TimeSpan.FromSeconds(1.8f), TimeSpan.FromSeconds(1.6f));
            // Freeze sets no direct or elemental damage and relies on the freeze flag plus element
            // time; TowerDetails shows only the freeze seconds line for it.
            tFreeze.SetAgresive(false);
            tFreeze.SetFreezes(true);
            m_Towers.Add(TowerSpritePos.Freeze, tFreeze);

            CTowerDetails tFreezeMine = new CTowerDetails("Freeze Mine");
            tFreezeMine.SetSpritePos(TowerSpritePos.FreezeMine);
            tFreezeMine.SetElementalDamage(0f, 0f, 0f, 0f, 0f);
            tFreezeMine.SetDamage(0f, 0f, 0f, 0f, 0f);
            tFreezeMine.SetCost(10, 0f, 0f, 0f, 0f);
            tFreezeMine.SetRange(0, 0, 0, 0, 0);
            tFreezeMine.SetElementTime(TimeSpan.FromSeconds(0f), TimeSpan.FromSeconds(0f), TimeSpan.FromSeconds(0f), TimeSpan.FromSeconds(0f), TimeSpan.FromSeconds(0f));
            tFreezeMine.SetTowerType(TowerType.Mine);
            tFreezeMine.SetFreezes(true);
            m_Towers.Add(TowerSpritePos.FreezeMine, tFreezeMine);

            CTowerDetails tPlasmaCannon = new CTowerDetails("Plasma Cannon");
            tPlasmaCannon.SetSpritePos(TowerSpritePos.PlasmaCannon);
            tPlasmaCannon.SetElementalDamage(1f, 2.2f, 2.3f, 3.6f, 5f);
            tPlasmaCannon.SetDamage(1f, 2.2f, 2.3f, 3.6f, 5f);
            tPlasmaCannon.SetCost(1200, 1300, 1700, 1850, 1950);
            tPlasmaCannon.SetRange(m_GridSize + 30, m_GridSize + 30, m_GridSize + 40, m_GridSize + 50, m_GridSize + 60);
            tPlasmaCannon.SetRateOfFire(TimeSpan.FromSeconds(4.5f), TimeSpan.FromSeconds(3.5f), TimeSpan.FromSeconds(3.6f), TimeSpan.FromSeconds(3f), TimeSpan.FromSeconds(2.7f));
            tPlasmaCannon.SetElementTime(TimeSpan.FromSeconds(1f), TimeSpan.FromSeconds(1.9f), TimeSpan.FromSeconds(2.8f), TimeSpan.FromSeconds(4.8f), TimeSpan.FromSeconds(6.6f));
            tPlasmaCannon.SetBurns(true);
            m_Towers.Add(TowerSpritePos.PlasmaCannon, tPlasmaCannon);

            CTowerDetails tFireTower = new CTowerDetails("Basic FIRE");
            tFireTower.SetSpritePos(TowerSpritePos.BasicFireTower);
            tFireTower.SetElementalDamage(0.1f, 0.1f, 0.3f, 0.5f, 1f);
            tFireTower.SetDamage(0.7f, 1f, 2f, 2.5f, 4f);
            tFireTower.SetCost(300, 500, 705, 1500, 2500);
            tFireTower.SetRange(m_GridSize + 5, m_GridSize + 5, m_GridSize + 10, m_GridSize + 15, m_GridSize + 20);
            tFireTower.SetRateOfFire(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.9f), TimeSpan.FromSeconds(0.8f), TimeSpan.FromSeconds(0.8f), TimeSpan.FromSeconds(0.6f));
            tFireTower.SetElementTime(TimeSpan.FromSeconds(1f), TimeSpan.FromSeconds(1f), TimeSpan.FromSeconds(1.8f), TimeSpan.FromSeconds(2f), TimeSpan.FromSeconds(2.6f));
            tFireTower.SetBurns(true); 
            m_Towers.Add(TowerSpritePos.BasicFireTower, tFireTower);

            CTowerDetails tSniperFire = new CTowerDetails("Sniper FIRE");
            tSniperFire.SetSpritePos(TowerSpritePos.SniperFire);
            tSniperFire.SetDamage(5f, 8f, 10f, 14f, 28f);
            tSniperFire.SetElementalDamage(0.3f, 0.3f, 0.3f, 0.7f, 1.3f);
            tSniperFire.SetCost(1500, 2050, 3500, 5000, 12000);
            tSniperFire.SetRange(m_GridSize + 45, m_GridSize + 55, m_GridSize + 75, m_GridSize + 85, m_GridSize + 120);
            tSniperFire.SetRateOfFire(TimeSpan.FromSeconds(3), TimeSpan.FromSeconds(3.0), TimeSpan.FromSeconds(2.8f), TimeSpan.FromSeconds(2.8f), TimeSpan.FromSeconds(2.7f));
            tSniperFire.SetElementTime(TimeSpan.FromSeconds(0.1f), TimeSpan.FromSeconds(0.2f), TimeSpan.FromSeconds(0.5f), TimeSpan.FromSeconds(1f), TimeSpan.FromSeconds(1.6f));
            tSniperFire.SetBurns(true);
            m_Towers.Add(TowerSpritePos.SniperFire, tSniperFire);

            CTowerDetails tInfiniteTower = new CTowerDetails("Basic InfiniteTower");
            tInfiniteTower.SetSpritePos(TowerSpritePos.BasicInfiniteTower);
            tInfiniteTower.SetDamage(0.3f, 0.5f, 0f, 0f, 0f);
            tInfiniteTower.SetCost(310f, 600, 0, 0, 0);
            tInfiniteTower.SetRange(m_GridSize + 10, 0, 0, 0, 0);
            tInfiniteTower.SetRateOfFire(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.9f), TimeSpan.FromSeconds(0.8f), TimeSpan.FromSeconds(0.8f), TimeSpan.FromSeconds(0.6f));
            // This flag is checked before the tower type in PlaceTower, so this entry is built
            // through CreateInfiniteTower.
            tInfiniteTower.m_InfiniteTower = true;
            m_Towers.Add(TowerSpritePos.BasicInfiniteTower, tInfiniteTower);
            

            // Walks the dictionary by position and hands each entry's arrays and flags to
            // CreateTowerTemplate, with a shared sprite sheet and a 0.7 value. Null values are
            // skipped.
            int i = 0;
            while (i < m_Towers.Count)
            {
                CTowerDetails tTowerDetails;
                if (m_Towers.ElementAt(i).Value != null)
                {
                    tTowerDetails = m_Towers.ElementAt(i).Value;
                    Globe.gEntMan.CreateTowerTemplate("Tower",
                        tTowerDetails.m_Name,
                        "Towers/TowerSheet2",
                        0.7f,
                        tTowerDetails.m_RateOfFire,
                        tTowerDetails.m_Damage,
                        tTowerDetails.m_ElementalDamage,
                        tTowerDetails.m_Cost,
                        tTowerDetails.m_Range,
                        tTowerDetails.m_ElementTime,
                        tTowerDetails.GetBurns(),
                        tTowerDetails.GetFreezes());
                }
                i++;
            }
        }

        /// <summary>
        /// Per-frame horizontal displacement; for example, a moving vector X of -1 with speed 4
        /// gives -4.
        /// </summary>
        float GetXSpeed()
        {
            return m_MovingVector.X * m_Speed;
        }

        float GetYSpeed()
        {
            return m_MovingVector.Y * m_Speed;
        }

        /// <summary>
        /// Sets m_MovingVector from the left thumbstick and keeps the cursor inside the map. Any
        /// deflection past zero counts as full speed. On each axis a push toward an edge that has
        /// been reached flips the direction, so the cursor bounces back instead of leaving the map.
        /// </summary>
        void Move()
        {
            // The last entry of the node table is read once and cached. Its position serves as the
            // right and bottom bound, while 0 serves as the left and top bound.
            if (m_LastNode == null)
            {
                int hashnum = LevelHolderAndLoader.gMapNodesUID[Globe.gMapSize * Globe.gMapSize - 1];
                m_LastNode = Globe.gEntMan.GetEnt(hashnum);
            }
            if (GamePad.GetState(Globe.gControllingPlayer[m_PlayerNum]).ThumbSticks.Left.X > 0)
            {
                // Moving right is allowed only while left of the far node; at or past it, X
                // becomes -1 and Update pulls the cursor back left.
                if (m_Position.X < m_LastNode.GetPosition().X)
                {
                    m_MovingVector.X = 1;
                }
                else
                {
                    m_MovingVector.X = -1;
                }
            }
            else if (GamePad.GetState(Globe.gControllingPlayer[m_PlayerNum]).ThumbSticks.Left.X < 0)
            {
                // At or left of X = 0 the push is reversed to +1 so the cursor moves back onto the
                // map.
                if (m_Position.X > 0)
                {
                    m_MovingVector.X = -1;
                }
                else
                {
                    m_MovingVector.X = 1;
                }
            }
            else
            {
                m_MovingVector.X = 0;
            }

            if (GamePad.GetState(Globe.gControllingPlayer[m_PlayerNum]).ThumbSticks.Left.Y > 0)
            {
                // Y = 1 moves up because Update subtracts Y. At or above Y = 0 this becomes -1,
                // which moves the cursor back down.
                if (m_Position.Y > 0)
                {
                    m_MovingVector.Y = 1;
                }
                else
                {
                    m_MovingVector.Y = -1;
                }
            }
            else if (GamePad.GetState(Globe.gControllingPlayer[m_PlayerNum]).ThumbSticks.Left.Y < 0)
            {
                // Stick down gives Y = -1, which Update turns into a downward move, until the far
                // node's Y is reached. Then Y becomes +1 and the cursor is pushed back up.
                if (m_Position.Y < m_LastNode.GetPosition().Y)
                {
                    m_MovingVector.Y = -1;
                }
                else
                {
                    m_MovingVector.Y = 1;
                }
            }
            else
            {
                m_MovingVector.Y = 0;
            }
        }

        /// <summary>
        /// Places the selected catalogue tower on the node under the cursor; Update snaps the
        /// cursor to the grid first. It returns true whenever the node suits the tower kind, even
        /// if cash falls short, and false when no branch accepts the node. Only the level-0 cost is
        /// charged.
        /// </summary>
        bool PlaceTower()
        {
            // The hashed position indexes the map's node-UID table; the node's flags decide
            // whether and what can be built.
            int iHashNum = Globe.Hash(m_Position);
            int iNodeUID = LevelHolderAndLoader.gMapNodesUID[iHashNum];
            CNode tNode = (CNode)(Globe.gEntMan.GetEnt(iNodeUID));
            // The selection's integer value doubles as a position in the dictionary for the null
            // check and as the sprite column for factories and mines.
            int i = (int)m_CurrentSentry;

            if (m_Towers.ElementAt(i).Value != null)
            {
                CTowerDetails tDetails = m_Towers[m_CurrentSentry];

                if (tDetails.m_InfiniteTower == true)
                {
                    // Infinite towers, like shooters and factories, need a free, non-walkable
                    // node. When the node is unsuitable, control falls through to the type checks
                    // below.
                    if (tNode.GetOcupied() == false && tNode.GetWalkAble() == false)
                    {
                        int uid = 0;
                        if (m_Cash >= tDetails.m_Cost[0])
                        {
                            uid = Globe.gEntMan.CreateInfiniteTower(
                                    tDetails.m_Name, tDetails.m_Name, //sName, sTemplateName,
                                    tNode.GetPosition(),                  //vPos,
                                    0.1f,                                 //scale
                                    new Vector2((int)tDetails.GetSpritePos(), 0),   //scalePos,
                                    m_Colour,                             //colour
                                    GetUID());                            // iPlayerControl - player that owns this tower
                            // Cash drops only after creation, and the node is marked occupied so
                            // no second tower can be placed on it.
                            m_Cash -= tDetails.m_Cost[0];
                            tNode.SetOcupied(true);
                            Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0f, 0f);
                        }
                        // Runs whether or not the purchase happened, so an unaffordable attempt
                        // appends a 0 UID.
                        m_TowerUIDs.Add(uid);
                        return true;
                    }
                }

                if (tDetails.GetTowerType() == TowerType.Shooter)
                {
                    if (tNode.GetOcupied() == false && tNode.GetWalkAble() == false)
                    {
                        int uid = 0;
                        if (m_Cash >= tDetails.m_Cost[0])
                        {
                            uid = Globe.gEntMan.CreateTower(
                                    tDetails.m_Name, tDetails.m_Name,                   //sName, sTemplateName,
                                    tNode.GetPosition(),            //vPos,
                                    0.1f,                           //scale
                                    new Vector2((int)tDetails.GetSpritePos(),0),      //scalePos,
                                    m_Colour,                             //colour
                                    GetUID());                          // iPlayerControl - player that owns this tower
                            m_Cash -= tDetails.m_Cost[0];
                            tNode.SetOcupied(true);
                            Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0f, 0f);
                        }
                        m_TowerUIDs.Add(uid);
                        return true;
                    }
                }

                if (tDetails.GetTowerType() == TowerType.Factory)
                {
                    if (tNode.GetOcupied() == false && tNode.GetWalkAble() == false)
                    {
                        int uid = 0;
                        if (m_Cash >= tDetails.m_Cost[0])
                        {
                            // Factories and mines take their sprite column from the selection
                            // index rather than GetSpritePos, and neither plays the placement
                            // sound.
                            uid = Globe.gEntMan.CreateFactory(
                                    tDetails.m_Name, tDetails.m_Name,                   //sName, sTemplateName,
                                    tNode.GetPosition(),            //vPos,
                                    0.1f,                           //scale
                                    new Vector2(i, 0),      //scalePos,
                                    m_Colour,                             //colour
                                    GetUID());                          // iPlayerControl - player that owns this tower
                            m_Cash -= tDetails.m_Cost[0];
                            tNode.SetOcupied(true);
                        }
                        m_TowerUIDs.Add(uid);
                        return true;
                    }
                }

                if (tDetails.GetTowerType() == TowerType.Mine)
                {
                    // Mines are the reverse of the other kinds: they need a walkable node, such as
                    // a path tile, that is not occupied.
                    if (tNode.GetOcupied() == false && tNode.GetWalkAble()==true )
                    {
                        int uid = 0;
                        if (m_Cash >= tDetails.m_Cost[0])
                        {
                            uid = Globe.gEntMan.CreateMine(
                                    tDetails.m_Name, tDetails.m_Name,                   //sName, sTemplateName,
                                    tNode.GetPosition(),            //vPos,
                                    0.1f,                           //scale
                                    new Vector2(i, 0),      //scalePos,
                                    m_Colour,                             //colour
                                    GetUID());                          // iPlayerControl - player that owns this tower
                            m_Cash -= tDetails.m_Cost[0];
                            tNode.SetOcupied(true);
                        }
                        m_TowerUIDs.Add(uid);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This sells the tower the cursor is hovering over and refunds its sale price. The node
        /// cleared is the one under the tower.
        /// </summary>
        void SellTower()
        {
            // m_Hovering and m_HoveringUID come from the hover scan of the previous Update,
            // because that scan runs after the button handling.
            if (m_Hovering && Globe.gEntMan.GetEnt(m_HoveringUID) != null)
            {
                // Hovering holds only over one of this player's towers. Should the entity not be a
                // CTowerBase, the cast throws and the stack trace is stored in Globe instead.
                try
                {
                    CTowerBase tTower = (CTowerBase)(Globe.gEntMan.GetEnt(m_HoveringUID));


                    // The freed node is found from the tower's own position, not the cursor's, so
                    // selling clears the tile the tower stands on.
                    int iHashNum = Globe.Hash(tTower.GetPosition());
                    int iNodeUID = LevelHolderAndLoader.gMapNodesUID[iHashNum];
                    CNode tNode = (CNode)(Globe.gEntMan.GetEnt(iNodeUID));
                    if (tTower != null)
                    {
                        m_Cash += tTower.GetSalePrice();

                        tNode.SetOcupied(false);
                        // List.Remove drops the first matching UID. The entity manager then
                        // removes the tower itself, and clearing m_Hovering stops a second B press
                        // from acting on the old UID.
                        m_TowerUIDs.Remove(m_HoveringUID);
                        Globe.gEntMan.RemoveEntity(m_HoveringUID);

                        m_Hovering = false;
                        Globe.gSoundManager.GetSound(Globe.Sounds.SellTower.ToString()).Play(Globe.gVolume, 0f, 0f);
                    }
                }
                catch (System.InvalidCastException e)
                {
                    Globe.gExceptionThrown = true;
                    Globe.gExceptionString = e.StackTrace;
                }
            }

        }

        /// <summary>
        /// While the timer is running, returns the card for the current selection, e.g. selection 3
        /// gives m_TowerCards[3]. Callers must handle null once the timer has run out.
        /// </summary>
        public Texture2D GetTowerCard()
        {
            if (m_CardShowTimer > TimeSpan.Zero)
            {
                return m_TowerCards[(int)m_CurrentSentry];
            }
            else
                return null;
        }

        /// <summary>
        /// Builds the multi-line description of the selected catalogue entry from its level-0
        /// values, picking the layout by tower type. The burn and freeze lines are appended after
        /// the type block, so an entry with both flags gets both lines.
        /// </summary>
        string TowerDetails()
        {
            string sOut = "";
            CTowerDetails tDetails;
            if (m_Towers[m_CurrentSentry] != null)
            {
                tDetails = m_Towers[m_CurrentSentry];
                if (tDetails.GetTowerType() == TowerType.Shooter)
                {
                    sOut += tDetails.m_Name +
                    "\nDamage: " + tDetails.m_Damage[0] +
                    "\nCost: " + tDetails.m_Cost[0] +
                    "\nRange: " + tDetails.m_Range[0] +
                    "\nRate of Fire: " + tDetails.m_RateOfFire[0].TotalSeconds;
                }
                if (tDetails.GetTowerType() == TowerType.Mine)
                {
                    sOut += tDetails.m_Name +
                    "\nDamage: " + tDetails.m_Damage[0] +
                    "\nCost: " + tDetails.m_Cost[0] +
                    "\nBoooom!";
                }
                if (tDetails.GetTowerType() == TowerType.Factory)
                {
                    // For a factory the damage array is shown as cash per cycle, e.g. "10 / 4" for
                    // the level-0 payout and rate of fire.
                    sOut += tDetails.m_Name +
                        "\nCash per cycle: " + tDetails.m_Damage[0] + " / " +
                    tDetails.m_RateOfFire[0].TotalSeconds +
                    "\nCost: " + tDetails.m_Cost[0] +
                    "\ngenerates money";
                }
                if (tDetails.GetBurns())
                {
                    sOut += "\nBURNS! For: " + tDetails.m_ElementalDamage[0] + " / " + tDetails.GetElementTime(0).TotalSeconds;
                }
                if (tDetails.GetFreezes())
                {
                    sOut += "\nFreezes! For: " + tDetails.GetElementTime(0).TotalSeconds;
                }
            }

            return sOut;
        }
        /// <summary>
        /// While hovering over an owned tower, returns that tower's own details; otherwise returns
        /// the selected catalogue entry's description. If the hovered entity is gone, the initial
        /// single space is returned.
        /// </summary>
        public string GetTowerDetail()
        {
            string sOut = " ";
            if (m_Hovering)
            {
                if (m_Hovering == true)
                {
                    CTowerBase tTower = (CTowerBase)(Globe.gEntMan.GetEnt(m_HoveringUID));
                    if (tTower != null)
                    {
                        sOut = tTower.GetDetails();
                    }
                }
                return sOut;
            }
            else
            {
                sOut = TowerDetails();
                return sOut;
            }
        }

        /// <summary>
        /// The step order matters: movement and buttons act before the hover scan, so sell and
        /// detail calls see the previous frame's hover. Messages are drained after any purchase,
        /// and the pad state is saved last so the next frame's edge checks compare against this
        /// frame.
        /// </summary>
        public override bool Update(GameTime gameTime)
        {
            if (m_CardShowTimer > TimeSpan.Zero)
            {
                // The timer only counts down and can end slightly below zero; any value at or
                // below zero hides the card.
                m_CardShowTimer -= gameTime.ElapsedGameTime;
            }

            // The focal point is set before moving, so it holds the position from the end of the
            // previous frame.
            Globe.gFocalPoint[m_PlayerNum] = GetPosition();
            Move();
            // Atan2(X, Y) gives 0 for straight up (0, 1) and π/2 for right (1, 0). When the stick
            // is idle, (0, 0) also yields 0.
            m_Rotation = (float)Math.Atan2(m_MovingVector.X, m_MovingVector.Y);

            // Position changes by whole speed units per frame, with no time scaling, so speed is
            // pixels per update.
            m_Position.X += m_MovingVector.X * m_Speed;
            m_Position.Y -= m_MovingVector.Y * m_Speed;

            if (GamePad.GetState(Globe.gControllingPlayer[m_PlayerNum]).Buttons.Start == ButtonState.Pressed && m_LastPadState.Buttons.Start == ButtonState.Released)
            {
                Globe.gSoundManager.GetSound(Globe.Sounds.SellTower.ToString()).Play(Globe.gVolume, 0f, 0f);
                Globe.gCurrentState = Globe.Scene.Paused;
            }


            if (GamePad.GetState(Globe.gControllingPlayer[m_PlayerNum]).Buttons.RightShoulder == ButtonState.Pressed && m_LastPadState.Buttons.RightShoulder == ButtonState.Released)
            {
                m_CardShowTimer = kCardDisappearTimer;
                // Right shoulder steps up to the cap and then wraps to Basic. With a cap of 3, the
                // order is 0, 1, 2, 3, Basic.
                if ((int)m_CurrentSentry < m_CurrentTowerLevel)
                {
                    m_CurrentSentry = (TowerSpritePos)((int)m_CurrentSentry + 1);
                }
                else
                {
                    m_CurrentSentry = TowerSpritePos.Basic;
                }

                Globe.gSoundManager.GetSound(Globe.Sounds.SelectTower1.ToString()).Play(Globe.gVolume, 0f, 0f);
            }



            if (GamePad.GetState(Globe.gControllingPlayer[m_PlayerNum]).Buttons.LeftShoulder == ButtonState.Pressed && m_LastPadState.Buttons.LeftShoulder == ButtonState.Released)
            {
                m_CardShowTimer = kCardDisappearTimer;

                // Left shoulder steps down and wraps from 0 to the cap, the mirror of the
                // right-shoulder cycle.
                if ((int)m_CurrentSentry > 0)
                {
                    m_CurrentSentry = (TowerSpritePos)((int)m_CurrentSentry - 1);
                }
                else
                {
                    m_CurrentSentry = (TowerSpritePos)(m_CurrentTowerLevel);
                }
                Globe.gSoundManager.GetSound(Globe.Sounds.SelectTower1.ToString()).Play(Globe.gVolume, 0f, 0f);
            }



            if (GamePad.GetState(Globe.gControllingPlayer[m_PlayerNum]).Buttons.A == ButtonState.Pressed && m_LastPadState.Buttons.A == ButtonState.Released)
            {
                // Snaps to the nearest grid multiple before placing, e.g. grid 32 and X 50: 50/32
                // = 1.5625 rounds to 2, giving 64. Math.Round rounds halves to even, so 48 (1.5)
                // goes to 64 and 80 (2.5) goes to 64.
                m_Position.X = (int)Math.Round((m_Position.X / Globe.gGridSize)) * Globe.gGridSize;
                m_Position.Y = (int)Math.Round((m_Position.Y / Globe.gGridSize)) * Globe.gGridSize;

                PlaceTower();
            }

            if (GamePad.GetState(Globe.gControllingPlayer[m_PlayerNum]).Buttons.B == ButtonState.Pressed && m_LastPadState.Buttons.B == ButtonState.Released)
            {
                // Snaps the same way as placement. SellTower itself uses the hover UID, but the
                // snapped position feeds the next hover scan.
                m_Position.X = (int)Math.Round((m_Position.X / Globe.gGridSize)) * Globe.gGridSize;
                m_Position.Y = (int)Math.Round((m_Position.Y / Globe.gGridSize)) * Globe.gGridSize;

                SellTower();
            }

            if (GamePad.GetState(Globe.gControllingPlayer[m_PlayerNum]).Buttons.X == ButtonState.Pressed && m_LastPadState.Buttons.X == ButtonState.Released)
            {
                // Sends the next-wave request to each base in the level. The sound plays once per
                // base, so several bases stack the sound.
                foreach (int id in LevelHolderAndLoader.gBaseUIDs)
                {

                    Globe.gSoundManager.GetSound(Globe.Sounds.SnatcherTower3.ToString()).Play(Globe.gVolume, 0f, 0f);
                    m_Msg.eType = EMessageType.Msg_SendNextWave;
                    Messanger.kMessanger.SendMessage(id, m_Msg);
                }
            }

            if (GamePad.GetState(Globe.gControllingPlayer[m_PlayerNum]).Buttons.Y == ButtonState.Pressed && m_LastPadState.Buttons.Y == ButtonState.Released)
            {
                // Asks each owned tower within half a grid cell of the cursor to upgrade, passing
                // current cash and this player's UID. Cash is not changed here; it drops when a
                // Msg_Upgrade reaches this player in the drain loop below.
                for (int i = 0; i < m_TowerUIDs.Count; i++)
                {
                    CEntity tEnt = Globe.gEntMan.GetEnt(m_TowerUIDs.ElementAt(i));
                    if (tEnt != null)
                    {
                        if (Globe.Distance(tEnt.GetPosition(), m_Position) < Globe.gGridSize * 0.5f)
                        {
                            m_Msg.eType = EMessageType.Msg_Upgrade;
                            m_Msg.fData = m_Cash;
                            m_Msg.iFrom = GetUID();
                            Messanger.kMessanger.SendMessage(tEnt.GetUID(), m_Msg);
                        }
                    }
                }
            }

            // Finds the first owned tower within half a grid cell of the cursor and stops there.
            // Entries of 0 are skipped, and m_Hovering is reset only inside the loop, so with no
            // nonzero entries it keeps its previous value.
            for (int i = 0; i < m_TowerUIDs.Count; i++)
            {
                if (m_TowerUIDs[i] != 0)
                {
                    CTowerBase tTower = (CTowerBase)(Globe.gEntMan.GetEnt(m_TowerUIDs[i]));


                    m_Hovering = false;
                    if (tTower != null)
                    {
                        if (Globe.Distance(tTower.GetPosition(), m_Position) < Globe.gGridSize * 0.5f)
                        {
                            m_Hovering = true;
                            m_HoveringUID = tTower.GetUID();
                            break;
                        }
                    }

                }
            }

            // Drains every queued message for this player in one frame. The inherited m_Msg is
            // reused, so it is overwritten by each fetch and also by the sends above.
            while (Messanger.kMessanger.FetchMessage(GetUID(), ref m_Msg) == true)
            {
               
                if (m_Msg.eType == EMessageType.Msg_Upgrade)
                {
                    Globe.gSoundManager.GetSound(Globe.Sounds.UpGradeTower.ToString()).Play(Globe.gVolume, 0f, 0f);
                    // An upgrade message's fData is treated as a cost and subtracted, while the
                    // other handled message types add fData to cash.
                    m_Cash -= m_Msg.fData;
                }

                if (m_Msg.eType == EMessageType.Msg_Died)
                {
                    m_Cash += m_Msg.fData;
                }

                if (m_Msg.eType == EMessageType.Msg_Theif)
                {
                    m_Cash += m_Msg.fData;
                }

                if (m_Msg.eType == EMessageType.Msg_Cash)
                {
                    m_Cash += m_Msg.fData;
                }
            }

            // Must stay after all button checks; moving it earlier would make every press look
            // held and stop the edge detection.
            m_LastPadState = GamePad.GetState(Globe.gControllingPlayer[m_PlayerNum]);

            base.Update(gameTime);

            // Always reports true, so this entity never signals its own removal through Update.
            return true;
        }

        public override void Draw(SpriteBatch theSpriteBatch)
        {
            base.Draw(theSpriteBatch);
        }
    }
}
