/*
 * Extra effect kinds: status effects, stat increases and healing, None at zero.
 */
namespace norviNix
{
    public enum ExtraDetails
    {
        None,
        Poision,
        Burn,
        Confusion,
        Sleep,
        Stun,
        IncreaseDefence,
        IncreaseDMG,
        IncreaseSpeed,
        IncreaseSpDMG,
        Heal
    };
}
