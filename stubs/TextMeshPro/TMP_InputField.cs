// Stand-in for the outside library TextMeshPro (TMPro): the input field the clan dialog reads from.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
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
    }
}
