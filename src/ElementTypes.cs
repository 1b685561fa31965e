/*
 * Element kinds numbered from zero, with None as the default.
 */
namespace norviNix
{
    public enum ElementTypes
    {
        None,
        Grass,
        Fire,
        Water,
        Lightning,
        Earth,
        Death,
        Normal,
        Toxic,
        Psychic,
        Flying
    };
}
