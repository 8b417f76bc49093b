// Stand-in for the Unity engine (UnityEngine.UI): Selectable, Navigation, Button and InputField.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        private Graphic target;

        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };

        protected bool isPointerInside { get; private set; }
        protected bool isPointerDown { get; private set; }

        // Unity's editor wires the button's own Image as target graphic; do the same when none was set.
        public Graphic targetGraphic
        {
            get
            {
                if (target == null)
                {
                    target = GetComponent<Graphic>();
                }
                return target;
            }
            set
            {
                target = value;
            }
        }

        public Image image
        {
            get
            {
                return targetGraphic as Image;
            }
            set
            {
                targetGraphic = value;
            }
        }

        // Interactable when this flag and every enclosing CanvasGroup (up to one that ignores its parents) allow it.
        public virtual bool IsInteractable()
        {
            if (!interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled)
                    {
                        continue;
                    }
                    if (!group.interactable)
                    {
                        return false;
                    }
                    stop |= group.ignoreParentGroups;
                }
                if (stop)
                {
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Unity's handler also selects this object in the EventSystem and runs the transition,
        /// such as the colour tint; this stub only records the left button's state.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                isPointerDown = true;
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                isPointerDown = false;
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
            {
                return;
            }
            if (onClick != null)
            {
                onClick.Invoke();
            }
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        private string value = string.Empty;
        private int limit;

        public string text
        {
            get
            {
                return value;
            }
            set
            {
                // Unity also validates the text against the field's content and line type and
                // raises onValueChanged; this stub only turns null into empty and truncates.
                this.value = Truncate(value ?? string.Empty);
                if (textComponent != null)
                {
                    textComponent.text = this.value;
                }
            }
        }

        // The label that shows the text typed.
        public Text textComponent { get; set; }

        // 0 means no limit; a new limit also cuts the text already held.
        public int characterLimit
        {
            get
            {
                return limit;
            }
            set
            {
                limit = Mathf.Max(0, value);
                this.value = Truncate(this.value);
            }
        }

        public bool shouldHideMobileInput { get; set; }
        public bool isFocused { get; private set; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                // Unity activates the field on its next update and opens the on-screen keyboard
                // where there is one; here isFocused turns true during the click itself.
                isFocused = true;
            }
        }

        public void DeactivateInputField()
        {
            isFocused = false;
        }

        private string Truncate(string s)
        {
            return limit > 0 && s.Length > limit ? s.Substring(0, limit) : s;
        }
    }
}
