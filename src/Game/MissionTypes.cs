/*
 * Four mission kinds: Campaign, Quest, Bosses and Main.
 */
namespace Game
{
    public enum MissionTypes
    {
        Campaign,
        Quest,
        Bosses,
        Main
    }
}
