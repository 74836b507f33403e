/*
 * Callback signature for when a task ends; it receives the Task that ended.
 */
namespace UnityThreading
{
    public delegate void TaskEndedEventHandler(Task sender);
}
