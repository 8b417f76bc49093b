/*
 * Fades an Image's alpha from 0 to 1 or from 1 to 0 over a given time, keeping the RGB it had when
 * the fade started. Awake falls back to the first Image on this object or its children and can
 * start a fade at once; Update then advances it each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIFade : MonoBehaviour
{
    public bool _fadeOnStart;
    public FADE _fadeTypeOnStart;
    public float _fadeTimeOnStart;


    private Color _color;
    public Image _image;
    
    private float _currentAlpha;
    private float _alphaStart;
    private float _alphaEnd;

    private float _currentTime;
    private float _totalTime;

    private bool _fading;

    private FADE _fade;

    public enum FADE
    {
        FADE_IN,FADE_OUT
    }

    void Awake()
    {
        if (_image == null)
        {
            _image = GetComponentInChildren<Image>();
        }

        if (_fadeOnStart)
        {
            startFading(_fadeTimeOnStart, _fadeTypeOnStart);
        }
    }

    public void startFading(float totalTime, FADE fade)
    {
        _totalTime = totalTime;
        _currentTime = 0f; 
        _fade = fade;

        if (fade == FADE.FADE_IN)
        {
            _alphaStart = 0;
            _alphaEnd = 1;
        }
        else
        {
            _alphaStart = 1;
            _alphaEnd = 0;
        }

        _fading = true;
        _color = _image.color;
    }

    void Update()
    {
        if (!_fading)
            return;

        _currentTime += Time.deltaTime;
        // Lerp clamps t to 0..1, so a 2-second fade-out is at 0.75 after 0.5 seconds and holds at
        // 0 from 2 seconds on.
        _currentAlpha = Mathf.Lerp(_alphaStart, _alphaEnd, _currentTime / _totalTime);
        _image.color = new Color(_color.r, _color.g, _color.b, _currentAlpha);                
    }
}
