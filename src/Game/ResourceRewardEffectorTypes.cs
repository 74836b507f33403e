/*
 * Three reward effector kinds: Double, Triple and Half.
 */
namespace Game
{
    public enum ResourceRewardEffectorTypes
    {
        Double, Triple, Half
    }
}
