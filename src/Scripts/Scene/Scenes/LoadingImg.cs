// A spinner shown after a delay (loading a scene, waiting for a server answer) until hidden.
using UnityEngine;

public class LoadingImg : MonoBehaviour
{
    public float _turnsPerSec = 0.5f;

    private float showAtTime = -1f;
    private bool spinning;

    public void show(float delaySec)
    {
        enabled = true;
        showAtTime = Time.time + delaySec;
        setVisible(false);
    }

    public void hide()
    {
        showAtTime = -1f;
        spinning = false;
        setVisible(false);
    }

    void Update()
    {
        if (showAtTime >= 0f && Time.time >= showAtTime)
        {
            showAtTime = -1f;
            spinning = true;
            setVisible(true);
        }
        if (spinning)
        {
            transform.Rotate(0f, 0f, -360f * _turnsPerSec * Time.deltaTime);
        }
    }

    private void setVisible(bool visible)
    {
        UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
        if (image != null)
        {
            image.enabled = visible;
        }
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = visible;
        }
    }
}
