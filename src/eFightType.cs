/*
 * Kinds of fight: Wild, Trainer or Gym, numbered from zero.
 */
namespace norviNix
{
    public enum eFightType
    {
        Wild,
        Trainer,
        Gym
    }
}
