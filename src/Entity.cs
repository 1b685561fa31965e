/*
 * Holds the fixed data that game objects are built from, plus a base drawable entity.
 * EntityTemplate carries a type string, a texture asset name and a scale, and PlayerTemplate adds
 * maximum health and speed. CTowerDetails keeps per-level tower stats in five-slot arrays that its
 * setters fill. CEntity reads a template, loads the texture through Globe.gContentManager when it
 * is constructed, and draws one grid-sized cell of that texture centred on its position.
 * Subclasses are expected to override Update and Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace norviNix
{
    public class EntityTemplate
    {
        /// <summary>
        /// Only the type, the texture asset name and the size are stored; CEntity later passes the
        /// texture name to the content manager and uses the size as its draw scale.
        /// </summary>
        public EntityTemplate(string sType, string sName, string sTexture, float fSize)
        {
            this.m_Type = sType;
            this.m_sTexture = sTexture;
            this.m_Size = fSize;
        }
        private string m_Type;
        private string m_sTexture;
        private float m_Size;

        public string GetEntityType()
        {
            return (m_Type);
        }
        public float GetSize()
        {
            return (m_Size);
        }
        public string GetTextureName()
        {
            return (m_sTexture);
        }

    }

    /// <summary>
    /// Adds the player's maximum health and speed to the shared template fields.
    /// </summary>
    class PlayerTemplate : EntityTemplate
    {
        private int m_MaxHealth;
        private int m_Speed;

        public int GetMaxHealth()
        {
            return (m_MaxHealth);
        }
        public int GetSpeed()
        {
            return (m_Speed);
        }
        public PlayerTemplate(string sType, string sName, string sTexture, float fSize, int iMaxHeath, int iSpeed)
            : base(sType, sName, sTexture, fSize)
        {
            this.m_MaxHealth = iMaxHeath;
            this.m_Speed = iSpeed;
        }
    }
    /// <summary>
    /// A new instance is a Shooter, aggressive, and neither burns nor freezes, while every
    /// per-level array stays null until its setter runs.
    /// </summary>
    class CTowerDetails
    {
        public CTowerDetails(string sName)
        {
            m_Name = sName;
            m_Freezes = false;
            m_Burns = false;
        }
        private TowerType m_TowerType = TowerType.Shooter;
        private TowerSpritePos m_SpritePos;
        private bool m_Aggresive = true;

        /// <summary>
        /// These arrays are indexed by upgrade level 0 to 4. Each setter replaces the whole array
        /// with a new five-element one, so reading before the setter throws a null reference, and
        /// index 5 or above is out of range.
        /// </summary>
        public float[] m_Damage;
        public float[] m_Cost;
        public float[] m_Range;
        public float[] m_ElementalDamage;
        public TimeSpan[] m_ElementTime;
        public bool m_InfiniteTower;
        public string m_Name;

        private bool m_Burns;
        private bool m_Freezes;

        public TimeSpan[] m_RateOfFire;

        /// <summary>
        /// Arguments go in level order, so f0 becomes m_Damage[0] and f4 becomes m_Damage[4]; the
        /// other Set methods with five arguments follow the same pattern.
        /// </summary>
        public void SetDamage(float f0, float f1, float f2, float f3, float f4)
        {
            m_Damage = new float[5];
            m_Damage[0] = f0;
            m_Damage[1] = f1;
            m_Damage[2] = f2;
            m_Damage[3] = f3;
            m_Damage[4] = f4;
        }

        public void SetElementalDamage(float f0, float f1, float f2, float f3, float f4)
        {
            m_ElementalDamage = new float[5];
            m_ElementalDamage[0] = f0;
            m_ElementalDamage[1] = f1;
            m_ElementalDamage[2] = f2;
            m_ElementalDamage[3] = f3;
            m_ElementalDamage[4] = f4;
        }

        public void SetCost(float f0, float f1, float f2, float f3, float f4)
        {
            m_Cost = new float[5];
            m_Cost[0] = f0;
            m_Cost[1] = f1;
            m_Cost[2] = f2;
            m_Cost[3] = f3;
            m_Cost[4] = f4;
        }

        public void SetRange(float f0, float f1, float f2, float f3, float f4)
        {
            m_Range = new float[5];
            m_Range[0] = f0;
            m_Range[1] = f1;
            m_Range[2] = f2;
            m_Range[3] = f3;
            m_Range[4] = f4;
        }

        public void SetRateOfFire(TimeSpan t0, TimeSpan t1, TimeSpan t2, TimeSpan t3, TimeSpan t4)
        {
            m_RateOfFire = new TimeSpan[5];
            m_RateOfFire[0] = t0;
            m_RateOfFire[1] = t1;
            m_RateOfFire[2] = t2;
            m_RateOfFire[3] = t3;
            m_RateOfFire[4] = t4;
        }

        public void SetName(string sName)
        {
            m_Name = sName;
        }

        public void SetElementTime(TimeSpan i0, TimeSpan i1, TimeSpan i2, TimeSpan i3, TimeSpan i4)
        {
            m_ElementTime = new TimeSpan[5];
            m_ElementTime[0] = i0;
            m_ElementTime[1] = i1;
            m_ElementTime[2] = i2;
            m_ElementTime[3] = i3;
            m_ElementTime[4] = i4;
        }

        public TowerType GetTowerType()
        {
            return (m_TowerType);
        }

        public void SetTowerType(TowerType eTowerType)
        {
            m_TowerType = eTowerType;
        }

        public TowerSpritePos GetSpritePos()
        {
            return (m_SpritePos);
        }

        public void SetSpritePos(TowerSpritePos tSpritePos)
        {
            m_SpritePos = tSpritePos;
        }

        public bool GetAgresive()
        {
            return (m_Aggresive);
        }

        public void SetAgresive(bool bAgresive)
        {
            m_Aggresive = bAgresive;
        }

        /// <summary>
        /// SetElementTime must have run first, and iLevel must be 0 to 4.
        /// </summary>
        public TimeSpan GetElementTime(int iLevel)
        {
            return (m_ElementTime[iLevel]);
        }

        public void SetBurns(bool bBurns)
        {
            m_Burns = bBurns;
        }

        public bool GetBurns()
        {
            return (m_Burns);
        }

        public void SetFreezes(bool bFreezes)
        {
            m_Freezes = bFreezes;
        }

        public bool GetFreezes()
        {
            return (m_Freezes);
        }

    }
    /// <summary>
    /// The base for anything drawn from a sprite sheet. The sprite cell, position, rotation, scale
    /// and depth it keeps are all fed to SpriteBatch.Draw.
    /// </summary>
    public class CEntity
    {
        protected eState m_State;
        protected Texture2D m_Texture;
        protected Vector2 m_Position;
        protected Rectangle m_SpriteRec;
        protected Vector2 m_CurrentSprite;
        protected SMessage m_Msg;
        protected float m_Rotation;
        protected float m_Depth;
        protected float m_Size;

        /// <summary>
        /// This is read once when the instance is created, so a later change to Globe.gGridSize
        /// does not resize existing entities.
        /// </summary>
        protected float m_GridSize = Globe.gGridSize;

        public static int kNextUID = 0;

        public eState GetState()
        {
            return (m_State);
        }

        public Vector2 GetSpriteOffset()
        {
            return (m_CurrentSprite);
        }

        public string GetEntityType()
        {
            return (m_Template.GetEntityType());
        }

        /// <summary>
        /// This leaves the template, texture and name null, so GetEntityType would throw until a
        /// subclass sets them.
        /// </summary>
        public CEntity()
        {

        }

        /// <summary>
        /// vTileNumber is the sprite's column and row in grid cells. With a grid size of 32, tile
        /// (2,1) gives a source rectangle of x 64, y 32, 32 by 32. The size comes from the template
        /// and can be changed later with SetSize.
        /// </summary>
        public CEntity(int iUID, EntityTemplate tTemplate, string sName, Vector2 vPos, float fDepth, Vector2 vTileNumber)
        {
            m_Template = tTemplate;
            m_Name = sName;
            m_Texture = Globe.gContentManager.Load<Texture2D>(tTemplate.GetTextureName());
            m_CurrentSprite = vTileNumber;
            m_SpriteRec = new Rectangle((int)m_CurrentSprite.X * (int)m_GridSize, (int)m_CurrentSprite.Y * (int)m_GridSize, (int)Globe.gGridSize, (int)m_GridSize);
            m_Position = vPos;
            m_Rotation = 0.0f;
            m_Depth = fDepth;
            m_Size = tTemplate.GetSize();
            m_UID = iUID;
        }
        /// <summary>
        /// The source rectangle is rebuilt on every draw, so a subclass only has to change
        /// m_CurrentSprite to switch frames. The origin is half a cell, so m_Position is the
        /// sprite's centre and rotation pivots there. The halving uses integer division, so a grid
        /// size of 33 gives an origin of 16.
        /// </summary>
        public virtual void Draw(SpriteBatch theSpriteBatch, Color cRenderColour)
        {

            m_SpriteRec = new Rectangle((int)m_CurrentSprite.X * (int)m_GridSize, (int)m_CurrentSprite.Y * (int)m_GridSize, (int)m_GridSize, (int)m_GridSize);
            theSpriteBatch.Draw(m_Texture,
                                m_Position,
                                m_SpriteRec,
                                cRenderColour,
                                m_Rotation, new Vector2((int)m_GridSize / 2, (int)m_GridSize / 2), m_Size, SpriteEffects.None, m_Depth);
        }

        /// <summary>
        /// This works like the tinted overload but passes Color.White, which draws the texture with
        /// its own colours.
        /// </summary>
        public virtual void Draw(SpriteBatch theSpriteBatch)
        {

            m_SpriteRec = new Rectangle((int)m_CurrentSprite.X * (int)m_GridSize, (int)m_CurrentSprite.Y * (int)m_GridSize, (int)m_GridSize, (int)m_GridSize);
            theSpriteBatch.Draw(m_Texture,
                                m_Position,
                                m_SpriteRec,
                                Color.White,
                                m_Rotation, new Vector2((int)m_GridSize / 2, (int)m_GridSize / 2), m_Size, SpriteEffects.None, m_Depth);
        }

        /// <summary>
        /// A base entity does nothing each frame and returns true.
        /// </summary>
        public virtual bool Update(GameTime gameTime)
        {
            return true;
        }

        public int GetUID()
        {
            return (m_UID);
        }

        public Vector2 GetPosition()
        {
            return (m_Position);
        }

        public Texture2D GetTexture()
        {
            return (m_Texture);
        }

        public void SetDepth(float fDepth)
        {
            this.m_Depth = fDepth;
        }

        public float GetSize()
        {
            return (m_Size);
        }

        /// <summary>
        /// This overrides the template's size, and the new scale applies from the next Draw.
        /// </summary>
        public void SetSize(float iSize)
        {
            this.m_Size = iSize;
        }

        public string GetName()
        {
            return (m_Name);
        }

        private string m_Name;
        /// <summary>
        /// The template is kept so GetEntityType can read the type after construction.
        /// </summary>
        private EntityTemplate m_Template;
        private int m_UID;
    }
}
