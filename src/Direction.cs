/*
 * Compass facing, with NA at -1 and North starting at 0.
 */
namespace norviNix
{
    public enum Direction
    {
        NA = -1, 
        North, 
        East, 
        South,
        West
    };
}
