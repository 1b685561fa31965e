/*
 * Declares the shared enumerations for tower kinds and sprite slots, unit states, object
 * categories, enemy variants and village kinds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace norviNix
{
    #region Enums

    public enum TowerType
    {
        Shooter,
        Mine,
        Factory
    }

    /// <summary>
    /// Values follow declaration order from 0, so inserting or reordering members changes the
    /// number each name stands for.
    /// </summary>
    public enum TowerSpritePos
    {
        Basic,
        Sniper,
        Flame,
        Mine,
        FreezeMine,
        Rail,
        Freeze,
        MiniGun,
        Factory,
        FireMine,
        PlasmaCannon,
        BasicFireTower,
        SniperFire,
        BasicInfiniteTower
    }

    public enum eState
    {
        Harvesting,
        Idel,
        Stealing
    }

    public enum eTypes
    {
        Player,
        Projectile,
        Enemy,
        Update,
        DontUpdate,
        PickUps,
    }

    public enum eZombieTypes
    {
        Basic,
        BasicFast,
        BasicSuper,
        BasicSlow,
        ResistanceLow,
        ResistanceMed,
        ResistanceHigh
    }

    /// <summary>
    /// This has no access modifier, so it is internal to the assembly, unlike the others.
    /// </summary>
    enum Vilages
    {
        BasicHealer,
        BasicTheif,
    }

    #endregion
}
