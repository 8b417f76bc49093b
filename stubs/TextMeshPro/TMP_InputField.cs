// Stand-in for the outside library TextMeshPro (TMPro): the input field the clan dialog reads from; a tap starts its editing,
// and its end (DeactivateInputField) raises onEndEdit with the text typed.
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string entered = string.Empty;

        public string text
        {
            get
            {
                return entered;
            }
            set
            {
                entered = value ?? string.Empty;
            }
        }

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        private bool isFocused;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                isFocused = true;
            }
        }

        public void DeactivateInputField()
        {
            if (isFocused)
            {
                isFocused = false;
                onEndEdit.Invoke(entered);
            }
        }
    }
}
