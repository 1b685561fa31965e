/*
 * Defines zombie stats and the zombie entity that walks to a resource, mines it and dies,
 * reporting through the messenger. HandleMessages takes a harvest order and builds a route with
 * UseTranTable, which SmoothPath then filters. Each Update applies burning and freezing, mines
 * when harvesting, drains messages and moves one step. Health at zero, from hits, burning, a
 * failed route or finished mining, sends death messages and makes Update return false; mining
 * deaths pay no cash. Burning and freezing share one countdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace norviNix
{
    /// <summary>
    /// Stat block for one kind of zombie: cash paid on death, base health, distance moved per
    /// Update, and a resistance compared with a roll of 0 to 99 for burn and freeze hits.
    /// </summary>
    public class ZombieTemplate : EntityTemplate
    {
        public eZombieTypes m_Type { get; set; }
        public float m_CashDrop { get; set; }
        public float m_MaxHealth { get; set; }
        public float m_Speed { get; set; }
        public float m_Resistance { get; set; }
        public ZombieTemplate(string sType, string sName, string sTexture, float fSize, float fMaxHeath, float iSpeed, float fCashDrop, eZombieTypes eZombieType, float fResistance)
            : base( sType,
                    sName,
                    sTexture,
                    fSize)
        {
              m_CashDrop = fCashDrop;
              m_MaxHealth = fMaxHeath;
              m_Resistance = fResistance;
              m_Speed = iSpeed;
              m_Type = eZombieType;

        }
    }

    class CZombie : CEntity
    {
        ZombieTemplate m_Template;
        /// <summary>
        /// UID of the resource entity to mine; 0 means no target and makes GatherResource send the
        /// zombie idle.
        /// </summary>
        int m_TargetUID;
        /// <summary>
        /// UID of the entity that issued the harvest order; idle, mined and death messages are sent
        /// to it.
        /// </summary>
        int m_Owner;
        float m_Health;
        float m_Speed;
        /// <summary>
        /// Health removed on every Update while burning, not scaled by elapsed time, so the total
        /// depends on the frame count.
        /// </summary>
        float m_BurnDamage;
        bool m_Burnt; //For fire damage

        bool m_Frozen; //For ice damage
        float m_SpeedBeforeFreeze;

        /// <summary>
        /// One countdown shared by burn and freeze; a new hit of either kind resets it to that
        /// message's duration.
        /// </summary>
        TimeSpan m_ElementTicker;

        /// <summary>
        /// Time the zombie must stand at the resource before mining; it starts at 5 seconds and is
        /// not reset, as a finished mine kills the zombie.
        /// </summary>
        TimeSpan tMiningTick = TimeSpan.FromSeconds(5);

        List<Vector2> m_Path;
        
        Vector2 m_TargetPos;
        Vector2 m_OldPos;

        bool m_GiveReward; //The zombie can be burnt so we dont reward the player. 

        public bool GetBurnt()
        {
            return m_Burnt;
        }

        public bool GetFrozen()
        { 
        
            return m_Frozen;
        }

       

        public CZombie(int iUID, EntityTemplate tTemplate, string sName, Vector2 vStartingPos, float fDepth,  Vector2 vTileNumber, float fBonusLevel )
        : base( iUID, tTemplate, sName, vStartingPos, fDepth, vTileNumber )
        {
            // The cast requires a ZombieTemplate; any other template type throws
            // InvalidCastException here.
            m_Template = (ZombieTemplate)(tTemplate);

            m_GridSize = 30.0f;
            m_Path = new List<Vector2>();
            m_Speed = m_Template.m_Speed;
            m_OldPos = new Vector2(0,0);
            m_Health = m_Template.m_MaxHealth;
            // The bonus adds straight to health, e.g. a max of 100 with a bonus of 5 gives 105.
            m_Health += fBonusLevel;
            m_GiveReward = true;
            // Starts idle with an empty path, so Update returns false until a harvest order builds
            // a route.
            m_State = eState.Idel;
        }

        private void UseTranTable()
        {
            // Snaps the position to the nearest grid point so it hashes to a node, e.g. with a
            // grid size of 30, X 44 becomes 30 and X 46 becomes 60.
            m_Position.X = (int)Math.Round(m_Position.X/Globe.gGridSize) * Globe.gGridSize;
            m_Position.Y = (int)Math.Round(m_Position.Y/Globe.gGridSize ) * Globe.gGridSize; 
            //Use the trantable to build the path.
                                                       
            int iGoal = Globe.Hash(m_Position);            
            int iStart = Globe.Hash(m_TargetPos);

            m_Path.Clear();            

            // With no table the path stays empty and the zombie does not move.
            if (LevelHolderAndLoader.gMapTranTable != null)
            {
                while (iGoal != iStart)
                {
                    if(iGoal != -1 && iGoal != 0 && iStart != -1 && iStart != 0)
                    {
                        // The table is read as next hop: entry [current, target] gives the hash of
                        // the next node toward the target, and the loop ends once that hash equals
                        // the target's.
                        iGoal = LevelHolderAndLoader.gMapTranTable[iGoal, iStart];

                        if (iGoal != -1 && iGoal != 0)
                        {
                            // Caps the route at 200 nodes; passing the cap forces the failure
                            // branch below.
                            if (m_Path.Count < 200)
                            {
                                CNode N = (CNode)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gMapNodesUID[iGoal]);

                                m_Path.Add(N.GetPosition());                            
                            }
                            else
                            {
                                iGoal = -1;                        
                            }
                        }
                    }

                    // A hash of -1 or 0 at either end means no route, so the path is dropped and
                    // health set to 0, making the next Update report the zombie dead.
                    if(iGoal == -1 || iStart == -1 || iStart == 0 || iGoal == 0)
                    {
                        m_Path.Clear();
                        m_Health = 0;

                        break;
                    }
                    
                }

                m_Path.TrimExcess(); //Fin.
                SmoothPath();
            }
        }
        private void SmoothPath()
        {
             List<Vector2> vTemp = new List<Vector2>();
             Vector2 vSmothPos = new Vector2(0,0);

             // Four-tap filter over each run of four waypoints. The weights sum to 1, so points on
             // a straight line stay on it, and each output leans toward the third point of its
             // window.
             float k0 = -0.0234375f;
             float k1 =  0.2265625f;
             float k2 =  0.8671875f;
             float k3 = -0.0703125f;

             int iLooper = 0;

             // Paths of four or fewer points stay as they are; otherwise n points give n - 4
             // smoothed ones, e.g. 10 waypoints give 6.
             if(m_Path.Count > 4)
             {
                 for (int i = 0; i < m_Path.Count - 4; i ++)
                 {                    
                     ++iLooper;
                     vSmothPos.X = ((m_Path.ElementAt(i)).X * k0) + ((m_Path.ElementAt(i + 1)).X * k1) + ((m_Path.ElementAt(i + 2)).X * k2) + ((m_Path.ElementAt(i + 3)).X * k3);
                     vSmothPos.Y = ((m_Path.ElementAt(i)).Y * k0) + ((m_Path.ElementAt(i + 1)).Y * k1) + ((m_Path.ElementAt(i + 2)).Y * k2) + ((m_Path.ElementAt(i + 3)).Y * k3);                   

                     vTemp.Add(vSmothPos); 
                 }

                 // m_Path now refers to vTemp, so the target added next becomes the final
                 // waypoint.
                 m_Path = vTemp; 
                 vTemp.Add(m_TargetPos);
                 
             }                         
        }

        private void MoveTo()
        {            
            // Facing uses the target from the previous step, before the path's first point is
            // taken below.
            float diffX = m_Position.X - m_TargetPos.X;
            float diffY = m_Position.Y - m_TargetPos.Y;
            
            
            float distance = diffX*diffX+diffY*diffY;
            // When the zombie stands exactly on the target there is no direction to face, and it
            // keeps its rotation.
            distance = (float)Math.Sqrt(distance);
            diffX = m_Position.X - m_TargetPos.X;
            diffY = m_Position.Y - m_TargetPos.Y;
            
            if (distance > 0)
            {
                diffX /= distance;
                diffY /= distance;

                // The difference points from target to zombie, so a target straight above gives 0
                // and one to the right gives π/2.
                float radians = (float)Math.Atan2(-diffX, diffY);

                m_Rotation = radians;
            }

                if(m_Path.Count > 0)
                {
                    m_TargetPos = m_Path.First();

                    Vector2 vTemp;
                    vTemp.X = m_Position.X - m_TargetPos.X;
                    vTemp.Y = m_Position.Y - m_TargetPos.Y;


                    distance = vTemp.X * vTemp.X + vTemp.Y * vTemp.Y;
                    distance = (float)Math.Sqrt(distance);

                    vTemp.X = vTemp.X / distance;
                    vTemp.Y = vTemp.Y / distance;



                    // Steps m_Speed units toward the waypoint; the check skips the step when the
                    // zombie already sits on it and the direction has zero length.
                    if (m_Position != m_TargetPos)
                    {
                        m_Position.X -= (vTemp.X * m_Speed) ;
                        m_Position.Y -= (vTemp.Y * m_Speed) ;
                    }

                    // A waypoint is dropped within 5 units only if another remains, so the last
                    // one is never removed and the walk keeps a non-empty path.
                    if (m_Path.Count > 1)
                    {
                        if (Globe.Distance(m_Position, m_TargetPos) < 5.0f)
                        {
                            m_Path.RemoveAt(0);
                            m_Path.TrimExcess();
                            m_TargetPos = m_Path.First();
                        }
                    }
                }
        }

        private void GenInfluence()
        {  
            if(Globe.Hash(m_Position) != Globe.Hash(m_OldPos))
            {
                float iX = (m_OldPos.X/Globe.gGridSize);
                float iY = (m_OldPos.Y/Globe.gGridSize);
                LevelHolderAndLoader.gInfluenceMap.GenInfluence((int)iX, (int)iY, -1);


                iX = (m_Position.X/Globe.gGridSize); 
                iY = (m_Position.Y/Globe.gGridSize);             
                LevelHolderAndLoader.gInfluenceMap.GenInfluence((int)iX, (int)iY, 1);

                m_OldPos = m_Position;
            }
        }

        private void SetIdel()
        {
               // Tells the owner this zombie stopped; the idle state keeps Update from calling
               // GatherResource again.
               m_Msg.eType = EMessageType.Msg_Idel; //Let the player know 
               m_Msg.iFrom = GetUID();                  
               Messanger.kMessanger.SendMessage(m_Owner, m_Msg);

               m_State = eState.Idel;
        }

        bool GatherResource( GameTime gameTime)
        {    
            if(m_TargetUID == 0)
            {
                SetIdel();

                return false;
            }


            KeyItem R =  (KeyItem)Globe.gEntMan.GetEnt(m_TargetUID);

            if(R == null)
            {
                SetIdel();

                return false;
            }

            float fDis = Globe.Distance(R.GetPosition(), m_Position);
                        
            // Mining counts down only while within half a grid cell of the resource.
            if(fDis < Globe.gGridSize * 0.5f)
            {
                tMiningTick -= gameTime.ElapsedGameTime;

                if(tMiningTick <= TimeSpan.Zero)
                {
                    // A resource with nothing left keeps the zombie waiting there on every frame.
                    if(R != null && R.GetResourceCount() > 0)
                    {

                        m_Msg.eType = EMessageType.Msg_Mined;
                        m_Msg.iFrom = GetUID();                  
                        // Burnt zombies report a larger yield, 500 to 999 rather than 100 to 999.
                        if(m_Burnt == true)
                        {
                           m_Msg.fData = Globe.gRandy.Next(500,1000);
                        }
                        else
                        {
                            m_Msg.fData = Globe.gRandy.Next(100,1000) ;
                        }

                       Messanger.kMessanger.SendMessage(R.GetUID(), m_Msg);
                       Messanger.kMessanger.SendMessage(m_Owner, m_Msg);

                        Globe.gBlackBoard.AddToZombieHitBlackBoard(m_Template.m_Type, (int)m_Health);
                        Globe.gSoundManager.GetSound(Globe.Sounds.mutantdie.ToString()).Play(0.8f * Globe.gVolume, 0, 0);
                        

                       m_GiveReward = false; //killing the resource does not give the player rewards.
                       // Health 0 sends the next Update into the death branch, where m_GiveReward
                       // false pays no player.
                       m_Health = 0; //And kill the zombie
                    }
                }
            }

            return true;
        }

        public override bool Update(GameTime gameTime)
        {
            // Burn damage lands before the ticker check, so the frame on which the ticker runs out
            // still deals damage.
            if(m_Burnt == true)
            {
                m_ElementTicker -= gameTime.ElapsedGameTime;
                m_Health -= m_BurnDamage ;

                if(m_ElementTicker <= TimeSpan.Zero){
                    m_Burnt = false;
                }
            }

            if(m_Frozen == true)
            {                
                // The shared ticker is counted down once a frame, by the burn above if it ran.
                if(m_Burnt == false)
                {
                    m_ElementTicker -= gameTime.ElapsedGameTime;
                }
                // Speed is held at 0 every frame while frozen and restored from the saved value
                // once the ticker expires.
                m_Speed = 0;

                if(m_ElementTicker <= TimeSpan.Zero)
                {
                    m_Frozen = false;
                    m_Speed = m_SpeedBeforeFreeze;
                }
            }

            if(m_Health <= 0)
            {                
               m_Msg.eType = EMessageType.Msg_Died;
               m_Msg.iFrom = GetUID();                  
               Messanger.kMessanger.SendMessage(m_Owner, m_Msg);
               Globe.gBlackBoard.AddToZombieHitBlackBoard(m_Template.m_Type, -1);

                //For feeding the Q-Learner.
               if(m_Burnt == true)
               {

                   // Burnt deaths add wave-based resistance entries: waves 5 to 10 low, 16 to 20
                   // medium, above 20 high; other waves add nothing.
                   if(CMainGame.gWave >= 5 && CMainGame.gWave <= 10)
                   {
                          Globe.gBlackBoard.AddToZombieHitBlackBoard(eZombieTypes.ResistanceLow, 1);
                   }
                   else if(CMainGame.gWave > 15 && CMainGame.gWave <= 20)
                   {
                       Globe.gBlackBoard.AddToZombieHitBlackBoard(eZombieTypes.ResistanceMed, 1);
                   }
                   else if(CMainGame.gWave > 20)
                   {
                       Globe.gBlackBoard.AddToZombieHitBlackBoard(eZombieTypes.ResistanceHigh, 1);
                    }
                }



               // The cash drop goes to every non-null player, reusing m_Msg with the Msg_Died type
               // and the template's cash value.
               if(m_GiveReward == true)
               {
                   foreach(CPlayer P in Globe.gPlayers)
                   {
                       if(P != null)
                       {
                           m_Msg.eType = EMessageType.Msg_Died;
                           m_Msg.fData = m_Template.m_CashDrop; 
                           Messanger.kMessanger.SendMessage(P.GetUID(), m_Msg);
                       }
                   }
               }

               return false;
            }
            else
            {
                if(m_State == eState.Harvesting)
                {
                    GatherResource(gameTime);
                }

                HandleMessages();
                MoveTo();

                // Returns true only while alive with a non-empty path.
                if(m_Path.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        void HandleMessages()
        {
            // Drains every queued message for this UID in order, so several hits in one frame all
            // apply.
            while (Messanger.kMessanger.FetchMessage(GetUID(), ref m_Msg))
            {
                 if(m_Msg.eType == EMessageType.Msg_Harvest)
                 {
                     m_Owner = m_Msg.iFrom;
                     m_State = eState.Harvesting;
                     m_TargetPos = m_Msg.vData;
                     m_TargetUID = m_Msg.iData;
                     // A new harvest order replaces any current route, rebuilt from the snapped
                     // position.
                     UseTranTable();
                 }

                 if(m_Msg.eType == EMessageType.Msg_BurnHit)
                 {
                     Globe.gSoundManager.GetSound(Globe.Sounds.FlameThrower3.ToString()).Play(Globe.gVolume, 0, 0);                    

                    if(m_Template.m_Resistance <= 0)
                    {
                        m_Burnt = true;
                        m_BurnDamage = m_Msg.fData;
                        m_ElementTicker = m_Msg.tTimeData;
                    }
                    else
                    {
                        // Random.Next(0,100) gives 0 to 99, so a resistance of 70 burns only on 71
                        // to 99, 29 rolls in 100; a resistance of 99 or more never burns.
                        if(Globe.gRandy.Next(0,100) > m_Template.m_Resistance)
                        {
                            m_Burnt = true;                           
                            m_BurnDamage = m_Msg.fData;
                            m_ElementTicker = m_Msg.tTimeData;                            
                         }
                     }  
                 }

                 if(m_Msg.eType == EMessageType.Msg_FreezeHit)
                 {                     
                      Globe.gSoundManager.GetSound(Globe.Sounds.FlameThrower2.ToString()).Play(Globe.gVolume, 0, 0);

                     if(m_Template.m_Resistance <= 0)
                    {
                        // A second freeze while already frozen keeps the speed saved by the
                        // first, not the current speed of 0.
                        if(m_Frozen == false)
                        {
                            m_SpeedBeforeFreeze = m_Speed;
                        }
                        m_Frozen = true;
                        m_ElementTicker = m_Msg.tTimeData;
                    }
                    else
                    {
                        // Same roll as for burning: the hit freezes only when it beats the
                        // resistance.
                        if(Globe.gRandy.Next(0,100) > m_Template.m_Resistance)
                        {
                            if(m_Frozen == false)
                            {
                                m_SpeedBeforeFreeze = m_Speed;
                            }
                            m_Frozen = true;                            
                            m_ElementTicker = m_Msg.tTimeData;                            
                         }
                     }  
                 }

                 if(m_Msg.eType == EMessageType.Msg_Hit)
                 {
                     Globe.gSoundManager.GetSound(Globe.Sounds.cut_grunt2.ToString()).Play(Globe.gVolume, 0, 0);
                     m_Health -= m_Msg.fData;
                 }
            }
        }

        public override void Draw(SpriteBatch theSpriteBatch)
        {
            // The burn tint wins over the freeze tint when both are active.
            if(m_Burnt == true)
            {
                base.Draw(theSpriteBatch, Color.Red);
            }
            else if(m_Frozen == true)
            {
                base.Draw(theSpriteBatch, Color.Blue);
            }
            else
            {
                base.Draw(theSpriteBatch);
            }
        }
    }
}
