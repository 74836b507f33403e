/*
 * Joins ActionObject behaviour with the IQuestObject interface and adds no members of its own.
 */
namespace Game
{
    public class QuestObject : ActionObject, IQuestObject
    {
    }
}
