/*
 * Menu choices Options, Attack and Flee, numbered from zero in order.
 */
namespace norviNix
{
    public enum eOptions
    {
        Options,
        Attack,
        Flee
    }
}
