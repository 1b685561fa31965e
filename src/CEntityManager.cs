/*
 * Keeps the game entities and entity templates of a level, keyed by UID and by template name.
 * Creation methods look up a named template, build the matching entity class with the current
 * CEntity.kNextUID and put it in an add buffer. Static entities skip the buffer and are never
 * updated. UpdateAllEnts first moves buffered entities into the active dictionary, then updates
 * each one and queues those whose Update returns false, then removes the queued ones after the
 * loop, so the dictionary is never changed while it is being enumerated. RenderAllEnts draws
 * static entities, then active ones, when they are near either focal point.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;



namespace norviNix
{
    public class CEntityManager
    {
        //============Members=================
        private Dictionary<int, CEntity> m_Entitys;
        /// <summary>
        /// Entities made by CreateStaticEnt, added at once and only drawn, never updated here.
        /// </summary>
        private Dictionary<int, CEntity> m_StaticEntitys;

        /// <summary>
        /// Entities queued for removal by RemoveEntity or by a false Update result; the queue is
        /// applied at the end of UpdateAllEnts.
        /// </summary>
        private List<CEntity> m_RemoveBuffer;
        /// <summary>
        /// New entities wait here until the start of the next UpdateAllEnts, so GetEnt returns null
        /// for them until then.
        /// </summary>
        private List<CEntity> m_AddBuffer;
        /// <summary>
        /// Templates by name; the first template registered under a name is the one kept.
        /// </summary>
        private Dictionary<string, EntityTemplate> m_Templates;

        public CEntityManager()
        {
            m_Templates = new Dictionary<string, EntityTemplate>();
            m_Entitys = new Dictionary<int, CEntity>();
            m_StaticEntitys = new Dictionary<int, CEntity>();
            m_AddBuffer = new List<CEntity>();
            m_RemoveBuffer = new List<CEntity>();           
        }


        //======================Creation methods==============

        //Create a new entity  
        public void CreateEntity(string sTemplateName, string sName, Vector2 vPos, float fDepth, Vector2 vTileNumber)
        {
            // GetTemplate throws KeyNotFoundException for a name that was never registered, so
            // templates must exist before any entity that uses them is created.
            EntityTemplate tempTemplate = GetTemplate(sTemplateName);
            // The post-increment gives the entity the current counter value and then advances it,
            // so the next entity gets the following UID.
            CEntity newEntity = new CEntity(CEntity.kNextUID++, tempTemplate, sName, vPos, fDepth, vTileNumber);
            m_AddBuffer.Add(newEntity);
        }

        public int CreateBaseEntity(string sTemplateName, string sName, Vector2 vPos,
                                    float fDepth, Vector2 vTileNumber, int iLevel)
        {
            EntityTemplate tempTemplate = GetTemplate(sTemplateName);
            // The cast throws InvalidCastException unless the named template is a BaseTemplate.
            CEntity newBase = new CBase(CEntity.kNextUID, (BaseTemplate)tempTemplate, sName, vPos, fDepth, vTileNumber, iLevel);
            m_AddBuffer.Add(newBase);
            // The UID is passed unincremented above and returned with a post-increment, so the
            // caller gets the UID the entity holds: with kNextUID at 7, the base gets 7, 7 is
            // returned and the counter becomes 8.
            return CEntity.kNextUID++;
        }

        public int CreatePlayerBaseEntity(string sTemplateName, string sName, Vector2 vPos,
                                    float fDepth, Vector2 vTileNumber)
        {
            EntityTemplate tempTemplate = GetTemplate(sTemplateName);
            // Same UID pattern as CreateBaseEntity, and the template must again be a BaseTemplate.
            CEntity newBase = new CPlayerBase(CEntity.kNextUID, (BaseTemplate)tempTemplate, sName, vPos, fDepth, vTileNumber);
            m_AddBuffer.Add(newBase);
            return CEntity.kNextUID++;
        }
        public int CreateGoalPickup(string sTemplateName, string sName, Vector2 vPos,
                                    float fDepth, Vector2 vTileNumber)
        {
            EntityTemplate tempTemplate = GetTemplate(sTemplateName);
            CEntity newBase = new KeyItem(CEntity.kNextUID, tempTemplate, sName, vPos, fDepth, vTileNumber);
            m_AddBuffer.Add(newBase);
            return CEntity.kNextUID++;
        }
        public void CreateStaticEnt(string sTemplateName, string sName, Vector2 vPos, float fDepth, Vector2 vTileNumber)
        {
            EntityTemplate tempTemplate = GetTemplate(sTemplateName);
            CEntity cNewStaticEnt = new CEntity(CEntity.kNextUID++, tempTemplate, sName, vPos, fDepth, vTileNumber);
            // Goes straight into the static dictionary, past the add buffer, so it is drawn on the
            // next RenderAllEnts but this class never calls its Update.
            m_StaticEntitys.Add(cNewStaticEnt.GetUID(), cNewStaticEnt);
        }
        public int CreateNode(string sTemplateName, string sName,
                                      Vector2 vPos, float fDepth,
                                      Vector2 vTileNumber, bool bWalkable)
        {
            EntityTemplate tempTemplate = GetTemplate(sTemplateName);
            // LevelHolderAndLoader passes false for bWalkable only on wall tiles.
            CEntity newEntity = new CNode(CEntity.kNextUID, tempTemplate, sName, vPos, fDepth, vTileNumber, bWalkable);
            m_AddBuffer.Add(newEntity);
            return CEntity.kNextUID++;
        }
        public void CreatePlayer(string sTemplateName, string sName,
                                      Vector2 vPos, float fDepth, int iPlayerControler,
                                      Vector2 vTileNumber, int iLevel)
        {
            EntityTemplate tempTemplate = GetTemplate(sTemplateName);
            // Players are always built with a white render colour here.
            CEntity newPlayer = new CPlayer(CEntity.kNextUID++, tempTemplate, sName, vPos, fDepth, iPlayerControler, vTileNumber, Color.White, iLevel);
            m_AddBuffer.Add(newPlayer);
        }
        public int CreateZombie(string sTemplateName, string sName,
                                      Vector2 vPos, float fDepth,
                                      Vector2 vTileNumber,float fBonusLevel)
        {
            EntityTemplate tempTemplate = GetTemplate(sTemplateName);
            CEntity newEntity = new CZombie(CEntity.kNextUID, tempTemplate, sName, vPos, fDepth, vTileNumber,fBonusLevel);
            m_AddBuffer.Add(newEntity);
            return CEntity.kNextUID++;
        }
        public int CreateVilager(string sTemplateName, string sName,
                                      Vector2 vPos, float fDepth,
                                      Vector2 vTileNumber)
        {
            EntityTemplate tempTemplate = GetTemplate(sTemplateName);
            CEntity newEntity = new CVilager(CEntity.kNextUID, tempTemplate, sName, vPos, fDepth, vTileNumber);
            m_AddBuffer.Add(newEntity);
            return CEntity.kNextUID++;
        }
        public int CreateThief(string sTemplateName, string sName,
                                      Vector2 vPos, float fDepth,
                                      Vector2 vTileNumber)
        {
            EntityTemplate tempTemplate = GetTemplate(sTemplateName);
            CEntity newEntity = new CThief(CEntity.kNextUID, tempTemplate, sName, vPos, fDepth, vTileNumber);
            m_AddBuffer.Add(newEntity);
            return CEntity.kNextUID++;
        }
        public int CreateProjectile(string sTemplateName, string sName, Vector2 vPos, float fDepth,
                                    Vector2 vTileNumber, Vector2 vTargetVector, float fRotation)
        {
            // The cast requires the named template to be a CProjectileTemplate, such as one made
            // by CreateProjectileTemplate.
            CProjectileTemplate tempTemplate = (CProjectileTemplate)GetTemplate(sTemplateName); 
            CEntity newProjectile = new CProjectile(CEntity.kNextUID, tempTemplate, sName, vPos, fDepth, vTileNumber, vTargetVector, fRotation);
            m_AddBuffer.Add(newProjectile);
            return CEntity.kNextUID++;          
        }
        public int CreateTower(string sTemplateName, string sName, Vector2 vPos, float fDepth,
            Vector2 vTileNumber, Color cRenderColour, int iOwner)
        {
            // CreateTower, CreateInfiniteTower, CreateMine and CreateFactory differ only in the
            // entity class built; each needs a TowerTemplate and returns the new UID.
            TowerTemplate tempTemplate = (TowerTemplate)GetTemplate(sTemplateName);
            CEntity newTower = new CTowerBase(CEntity.kNextUID, tempTemplate, sName, vPos, fDepth, vTileNumber, cRenderColour, iOwner);
            m_AddBuffer.Add(newTower);
            return CEntity.kNextUID++;        
        }
        public int CreateInfiniteTower(string sTemplateName, string sName, Vector2 vPos, float fDepth,
            Vector2 vTileNumber, Color cRenderColour, int iOwner)
        {
            TowerTemplate tempTemplate = (TowerTemplate)GetTemplate(sTemplateName);
            CEntity newTower = new CInfiniteTower(CEntity.kNextUID, tempTemplate, sName, vPos, fDepth, vTileNumber, cRenderColour, iOwner);
            m_AddBuffer.Add(newTower);
            return CEntity.kNextUID++;
        }
        public int CreateMine(string sTemplateName, string sName, Vector2 vPos, float fDepth,
            Vector2 vTileNumber, Color cRenderColour, int iOwner)
        {
            TowerTemplate tempTemplate = (TowerTemplate)GetTemplate(sTemplateName);
            CEntity newTower = new CMine(CEntity.kNextUID, tempTemplate, sName, vPos, fDepth, vTileNumber, cRenderColour, iOwner);
            m_AddBuffer.Add(newTower);
            return CEntity.kNextUID++;
        }
        public int CreateFactory(string sTemplateName, string sName, Vector2 vPos, float fDepth,
            Vector2 vTileNumber, Color cRenderColour, int iOwner)
        {
            TowerTemplate tempTemplate = (TowerTemplate)GetTemplate(sTemplateName);
            CEntity newTower = new CFactory(CEntity.kNextUID, tempTemplate, sName, vPos, fDepth, vTileNumber, cRenderColour, iOwner);
            m_AddBuffer.Add(newTower);
            return CEntity.kNextUID++;        
        }
        //======================Get Methods==================
        //Returns an entity depending on what you search by.
        public CEntity GetEnt(string sName)
        {
            // Linear scan of active entities only, so static and still-buffered entities are not
            // found; with duplicate names, whichever match the dictionary enumerates first is
            // returned.
            foreach (CEntity temp in m_Entitys.Values)
                if (temp.GetName() == sName)
                    return temp;
            return null;
        }
        public CEntity GetEnt(int iHash)
        {
            // Returns null for a UID that is unknown, already removed or still in the add buffer.
            if (m_Entitys.ContainsKey(iHash))
                return m_Entitys[iHash];
            else
                return null;
        }
        public CEntity GetStaticEnt(int iHash)
        {
            // Unlike GetEnt, the indexer throws KeyNotFoundException for an unknown UID.
            return m_StaticEntitys[iHash];
        }
        //========================Remove Methods=================
        //Removes an entitys using it's unique ID.
        public void RemoveEntity(int iUID)
        {
            // Throws KeyNotFoundException if the UID is not active. The entity stays in the
            // dictionary until the remove loop at the end of UpdateAllEnts; when this is called
            // from an entity's Update, that is later in the same pass.
            m_RemoveBuffer.Add(m_Entitys[iUID]);
        }
        //Removes all entitys.
        public void RemoveAllEntity()
        {
            // Takes effect at once but leaves both buffers as they are, so entities created before
            // this call are still added on the next UpdateAllEnts.
            m_Entitys.Clear();
            m_StaticEntitys.Clear();
        }

        //========================Other Functions================
        public Boolean ColsionDetection(Vector2 v1, Vector2 v2)
        {
            // The distance must be strictly less than 15 units: 14.9 counts as a hit, 15.0 does
            // not.
            if (Globe.Distance(v1, v2) < 15.0f)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //Update all active entities
        public void UpdateAllEnts(GameTime gameTime)
        {
            // Flushing first means entities created since the last frame are updated in this one.
            // Entities created by the Update calls below land in the buffer and wait a frame,
            // because adding to m_Entitys inside the foreach would make its enumerator throw
            // InvalidOperationException.
            while (m_AddBuffer.Count() > 0)
            {
                // Dictionary.Add throws ArgumentException if the UID is already active.
                m_Entitys.Add(m_AddBuffer.First().GetUID(), m_AddBuffer.First());
                m_AddBuffer.RemoveAt(0);
                m_AddBuffer.TrimExcess();
            }
            foreach (CEntity cEntity in m_Entitys.Values)
            {
                // A false result marks the entity as finished; it is queued here and removed after
                // the loop, not during it.
                if (cEntity.Update(gameTime))
                {
                    if (Globe.Distance(Globe.gFocalPoint[0], cEntity.GetPosition()) <= Globe.gScreenSize.X && Globe.Distance(Globe.gFocalPoint[0], cEntity.GetPosition()) <= Globe.gScreenSize.Y
                        || Globe.Distance(Globe.gFocalPoint[1], cEntity.GetPosition()) <= Globe.gScreenSize.X && Globe.Distance(Globe.gFocalPoint[1], cEntity.GetPosition()) <= Globe.gScreenSize.Y)
                    {
                    }
                }

                else
                    m_RemoveBuffer.Add(m_Entitys[cEntity.GetUID()]);
            }
            // Queued entities are removed by UID; a UID queued twice does no harm, since
            // Dictionary.Remove just returns false the second time.
            while (m_RemoveBuffer.Count() > 0)
            {
                m_Entitys.Remove(m_RemoveBuffer.First().GetUID());
                m_RemoveBuffer.RemoveAt(0);
                m_RemoveBuffer.TrimExcess();
            }

        }

        //render all active entitys
        public void RenderAllEnts(SpriteBatch SpriteBatch)
        {
            // Static entities are drawn before active ones in each call.
            foreach (CEntity cEntity in m_StaticEntitys.Values)
            {
                if (Globe.Distance(Globe.gFocalPoint[0], cEntity.GetPosition()) >= 0 || cEntity.GetEntityType().Equals(eTypes.Enemy.ToString()))
                    if (Globe.Distance(Globe.gFocalPoint[0], cEntity.GetPosition()) <= Globe.gScreenSize.X && Globe.Distance(Globe.gFocalPoint[0], cEntity.GetPosition()) <= Globe.gScreenSize.Y
                        || Globe.Distance(Globe.gFocalPoint[1], cEntity.GetPosition()) <= Globe.gScreenSize.X && Globe.Distance(Globe.gFocalPoint[1], cEntity.GetPosition()) <= Globe.gScreenSize.Y)
                    {
                        cEntity.Draw(SpriteBatch);
                    }

            }
            foreach (CEntity cEntity in m_Entitys.Values)
            {
                // An entity is drawn when its distance from a focal point is no more than both the
                // screen width and the height, which means within the smaller of the two. With an
                // 800 by 600 screen, an entity 700 units from focal point 0 is drawn only if it is
                // within 600 of focal point 1.
                if (Globe.Distance(Globe.gFocalPoint[0], cEntity.GetPosition()) <= Globe.gScreenSize.X && Globe.Distance(Globe.gFocalPoint[0], cEntity.GetPosition()) <= Globe.gScreenSize.Y
                    || Globe.Distance(Globe.gFocalPoint[1], cEntity.GetPosition()) <= Globe.gScreenSize.X && Globe.Distance(Globe.gFocalPoint[1], cEntity.GetPosition()) <= Globe.gScreenSize.Y)
                {
                    cEntity.Draw(SpriteBatch);
                }
            }
        }

        //===================Template functions=============
        public EntityTemplate CreateTemplate(string sType, string sName, string sTexture)
        {
            // Plain templates always get size 1.0.
            EntityTemplate newTemplate = new EntityTemplate(sType, sName, sTexture, 1.0f);
            // On a duplicate name the registered template is kept; the new one is still returned,
            // but GetTemplate will never yield it.
            if (!m_Templates.ContainsKey(sName))
                m_Templates.Add(sName, newTemplate);
            return newTemplate;
        }
        public EntityTemplate CreateProjectileTemplate(string sType, string sName, string sTexture, float fSize, float fSpeed)
        {
            EntityTemplate newProjectileTemplate = new CProjectileTemplate(sType, sName, sTexture, fSize, fSpeed);
            if (!m_Templates.ContainsKey(sName))
                m_Templates.Add(sName, newProjectileTemplate);
            return newProjectileTemplate;
        }
        public EntityTemplate CreatePlayerTemplate(string sType, string sName, string sTexture, int iMaxHeath, int iMaxSpeed)
        {
            // Player templates get a fixed size of 0.9 rather than one the caller chooses.
            EntityTemplate newPlayerTemplate = new PlayerTemplate(sType, sName, sTexture, 0.9f, iMaxHeath, iMaxSpeed);
            if (!m_Templates.ContainsKey(sName))
                m_Templates.Add(sName, newPlayerTemplate);
            return newPlayerTemplate;
        }

        public EntityTemplate CreateZombieTemplate(string sType, string sName, string sTexture, float fSize, float iMaxHeath, float iMaxSpeed, float fCashDrop, eZombieTypes eZombieType, float fResistance)
        {
            EntityTemplate newZombieTemplate = new ZombieTemplate(sType, sName, sTexture, fSize, iMaxHeath, iMaxSpeed, fCashDrop, eZombieType, fResistance);
            if (!m_Templates.ContainsKey(sName))
                m_Templates.Add(sName, newZombieTemplate);
            return newZombieTemplate;
        }

        public EntityTemplate CreateVilagerTemplate(string sType, string sName, string sTexture, float fSize, float iMaxHeath, float iMaxSpeed, float fCashDrop)
        {
            EntityTemplate newVilagerTemplate = new VilagerTemplate(sType, sName, sTexture, fSize, iMaxHeath, iMaxSpeed, fCashDrop);
            if (!m_Templates.ContainsKey(sName))
                m_Templates.Add(sName, newVilagerTemplate);
            return newVilagerTemplate;
        }

        public EntityTemplate CreateGoalPickUPTemplate(string sType, string sName, string sTexture)
        {
            // Built exactly like CreateTemplate; the entity class comes from which Create method
            // later uses the name, not from the template.
            EntityTemplate newKeyItemTemplate = new EntityTemplate(sType, sName, sTexture, 1.0f);
            if (!m_Templates.ContainsKey(sName))
                m_Templates.Add(sName, newKeyItemTemplate);
            return newKeyItemTemplate;
        }
        public EntityTemplate CreateBaseTemplate(string sType, string sName,
                                 string sTexture, float fSize, float fMaxHeath)
        {
            EntityTemplate newBaseTemplate = new BaseTemplate(sType, sName, sTexture, fSize, fMaxHeath);

            if (!m_Templates.ContainsKey(sName))
                m_Templates.Add(sName, newBaseTemplate);
            return newBaseTemplate;
        }

        public EntityTemplate CreateTowerTemplate(string sType, string sName,
                                 string sTexture, float fSize, TimeSpan[] tFireRate, float[] faDamage,
                                 float[] fElementalDamage, float[] faBuildCost, float[] faRange, TimeSpan[] iElementTime, bool bBurns, bool bFreezes)
        {
            EntityTemplate newTowerTemplate = new TowerTemplate(sType, sName, sTexture, fSize, tFireRate, faDamage,
                                                                         fElementalDamage, faBuildCost, faRange, iElementTime,bBurns,bFreezes);
            if (!m_Templates.ContainsKey(sName))
            {
                m_Templates.Add(sName, newTowerTemplate);
            }
            return newTowerTemplate;
        }

        public EntityTemplate GetTemplate(string sName)
        {
            // Throws KeyNotFoundException for an unknown name; every entity Create method depends
            // on this lookup.
            return m_Templates[sName];
        }

        public bool RemoveTemplate(string sName)
        {
            // Returns whether a template of that name was registered and has now been removed.
            if (m_Templates.Remove(sName))
                return true;
            else
                return false;
        }
        public void RemoveAllTemplates()
        {
            // Entities built earlier are not touched; only later lookups by name fail.
            m_Templates.Clear();
        }

    }
}
