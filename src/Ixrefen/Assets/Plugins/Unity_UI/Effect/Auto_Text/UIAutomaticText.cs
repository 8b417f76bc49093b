/*
 * When play starts, sets this object's TextMeshProUGUI text to what TextModel returns for
 * _autoText. This is skipped for TID.NONE or when there is no such component, and by default the
 * component then removes itself.
 */
using System.Collections.Generic;

using UnityEngine;

public class UIAutomaticText : MonoBehaviour
{
    public TID _autoText;

    private bool _autoDestroy = true;

    private void Start()
    {
        if (!Application.isPlaying)
            return;

        TMPro.TextMeshProUGUI text = GetComponent<TMPro.TextMeshProUGUI>();

        if (_autoText != TID.NONE && text != null)
        {
            string textAux = TextModel.findByNameAndReplaceLbs(_autoText, new KeyValuePair<string, string>[0]);

            text.text = textAux;
        }

        if (_autoDestroy)
            Object.Destroy(this);
    }
}
