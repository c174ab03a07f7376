// Stand-in for the Unity engine (not the engine itself): the event system pieces that Assets
// uses. The host delivers pointer events and selection.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        private void Awake() { current = this; }

        /// <summary>
        /// This only records the object. Unity's EventSystem also sends deselect and select events
        /// to the old and new objects; this stub sends none.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { currentSelectedGameObject = selected; }
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored here, whereas Unity's BaseEventData keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    public class EventTrigger : MonoBehaviour
    {
        /// <summary>
        /// These bodies are empty here. Unity's EventTrigger runs the entries in its triggers list
        /// for each event.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
    }
}
