// Stand-in for Unity's event system types (UnityEngine.EventSystems) that the scripts derive from or
// implement. There is no pointer to route: a press is a call to the handler (OnPointerDown).
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
