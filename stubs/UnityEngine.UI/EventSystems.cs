// Stand-in for UnityEngine.EventSystems: UIBehaviour (the base of the UI components) and BaseEventData. No input
// reaches the UI here; the host calls the handlers.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class BaseEventData { }
}
