// Stand-in for the UnityThreading library's Task: the unit of work its task-ended handler receives.
namespace UnityThreading
{
    public class Task
    {
    }
}
