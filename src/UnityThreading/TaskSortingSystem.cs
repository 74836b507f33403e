/*
 * Choices for when tasks are reordered: never, when added or when executed.
 */
namespace UnityThreading
{
    public enum TaskSortingSystem
    {
        NeverReorder,
        ReorderWhenAdded,
        ReorderWhenExecuted
    }
}
