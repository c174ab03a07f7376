// Stand-in for the Unity engine (not the engine itself): the uGUI components that Assets uses.
// Nothing is drawn; the host reads their state to print what is on screen.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool on;

        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        /// <summary>
        /// A plain field: setting it raises no event, unlike Unity's text property, which raises
        /// onValueChanged.
        /// </summary>
        public string text = string.Empty;
        public bool isFocused => EventSystems.EventSystem.current != null &&
                                 EventSystems.EventSystem.current.currentSelectedGameObject == gameObject;
    }

    public class Scrollbar : Selectable
    {
        public float value;
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public Scrollbar verticalScrollbar;
    }

    public class LayoutGroup : MonoBehaviour { }

    public class VerticalLayoutGroup : LayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public int constraintCount = 1;
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }
}
