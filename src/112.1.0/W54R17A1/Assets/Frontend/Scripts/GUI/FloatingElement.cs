/*
 * Animates a floating text or image label. init copies a FloatingElementInfo into the component,
 * picks a drift end point and a clamped lifetime, and resets the timer and effect colours. The
 * owner then calls update(dt) each frame, which samples three animation curves at the normalised
 * time to move, scale and fade the element. update sets done once the lifetime has passed. Because
 * init resets every piece of animation state, the same instance can be initialised again after
 * done.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain settings passed to FloatingElement.init; colour, scale and type have defaults, and the
/// other fields must be filled by the caller.
/// </summary>
public class FloatingElementInfo
{
    public Color color = Color.white;
    public float scale = 1;
    public FloatingElementType type = FloatingElementType.TEXT;
    public bool criticalHit = false;

    /// <summary>
    /// Start position, copied into startPos by init.
    /// </summary>
    public float posX;
    public float posY;

    /// <summary>
    /// Requested lifetime in seconds; init clamps it into the range minTime to maxTime.
    /// </summary>
    public float lifeTime;

    public string text;
    public Sprite sprite;
    public int fontSize;

    public FloatingElementInfo() { }
    public FloatingElementInfo(FloatingElementType type)
    {
        this.type = type;
    }
}

public class FloatingElement : MonoBehaviour
{
    /// <summary>
    /// Upper bound for the clamped lifetime; minTime is the lower bound.
    /// </summary>
    public float maxTime = 10f;

    /// <summary>
    /// Current lifetime. init overwrites it, and update divides timer by it to get a 0 to 1
    /// progress value.
    /// </summary>
    public float time = 2f;
    /// <summary>
    /// Vertical rise from start to end; xOffset bounds the random sideways drift in either
    /// direction.
    /// </summary>
    public float distance = 2f;
    public float xOffset = 0.5f;

    private Vector2 startPos;
    private Vector2 end;

    public AnimationCurve acMove;
    public AnimationCurve acScale;
    public AnimationCurve acAlpha;
    public float minTime;

    /// <summary>
    /// Seconds since init; update stops animating once this exceeds time.
    /// </summary>
    private float timer;

    private float evalMove;
    private float evalScale;
    private float evalAlpha;

    public bool done;
    public bool showOnCriticalHits;

    public FloatingElementType type;
    TextMeshProUGUI text;
    Image image;
    Outline textOutline;
    Shadow textShadow;

    /// <summary>
    /// Multiplier from FloatingElementInfo.scale, applied on top of the acScale curve value.
    /// </summary>
    float scaleMod;

    /// <summary>
    /// A black drop shadow and outline are added only when the object carries a TextMeshProUGUI, so
    /// image elements get neither.
    /// </summary>
    void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();

        if (text != null)
        {
            if (textShadow == null)
            {
                textShadow = gameObject.AddComponent<Shadow>();
                textShadow.effectColor = Color.black;
                textShadow.effectDistance = new Vector2(0, -4);
            }
            if (textOutline == null)
            {
                textOutline = gameObject.AddComponent<Outline>();
                textOutline.effectColor = Color.black;
                textOutline.effectDistance = new Vector2(2, 2);
            }
        }

        image = GetComponent<Image>();
    }

    #region Public Functions
    /// <summary>
    /// Resets the element for a new run and always returns true. With xOffset 0.5, distance 2 and a
    /// start of (1, 1), the end has x anywhere in [0.5, 1.5] and y 3. A lifeTime of 15 with maxTime
    /// 10 becomes 10.
    /// </summary>
    public bool init(FloatingElementInfo FEI)
    {
        timer = 0;
        evalMove = 0;
        evalScale = 0;
        evalAlpha = 0;

        type = FEI.type;

        startPos = new Vector2(FEI.posX, FEI.posY);
        end = startPos + new Vector2(UnityEngine.Random.Range(-xOffset, xOffset), distance);

        // Starts at zero scale so nothing shows before the first update applies the scale curve.
        transform.setScale(0, 0);
        scaleMod = FEI.scale;
        done = false;

        time = Mathf.Clamp(FEI.lifeTime, this.minTime, this.maxTime);

        transform.setPosition(startPos);


        if (text != null)
        {
            if (type == FloatingElementType.TEXT || type == FloatingElementType.CRITICAL_TEXT)
            {
                text = GetComponent<TextMeshProUGUI>();
                text.text = FEI.text;
                text.color = FEI.color;
                text.fontSize = FEI.fontSize;

                // update fades the shadow and outline alpha, so a re-used element needs opaque
                // black restored here or it would start invisible.
                if (textShadow != null)
                {
                    textShadow.effectColor = Color.black;
                }

                if (textOutline != null)
                {
                    textOutline.effectColor = Color.black;
                }
            }
        }

        if (type == FloatingElementType.IMAGE)
        {
            image = GetComponent<Image>();
            image.sprite = FEI.sprite;
            image.color = FEI.color;
        }

        return true;
    }

    /// <summary>
    /// Advances the animation by dt seconds and must follow init. With time 2 and timer 0.5, every
    /// curve is sampled at 0.25, and the scale value is then multiplied by scaleMod.
    /// </summary>
    public void update(float dt)
    {
        if (timer <= time)
        {
            evalMove = acMove.Evaluate(timer / time);
            evalScale = acScale.Evaluate(timer / time) * scaleMod;
            evalAlpha = acAlpha.Evaluate(timer / time);

            // The move curve value is the blend factor, so the curve shape sets the easing;
            // Vector3.Lerp clamps it to 0 to 1.
            transform.position = Vector3.Lerp(startPos, end, evalMove);
            transform.setScale(evalScale, evalScale);
            Color color;
            if (text != null)
            {
                // Only the alpha channel is replaced; the RGB colour set by init is kept.
                if (type == FloatingElementType.TEXT || type == FloatingElementType.CRITICAL_TEXT)
                {
                    color = text.color;
                    color.a = evalAlpha;
                    text.color = color;
                    
                    if (textShadow != null)
                    {
                        color = textShadow.effectColor;
                        color.a = evalAlpha;
                        textShadow.effectColor = color;
                    }

                    if (textOutline != null)
                    {
                        color = textOutline.effectColor;
                        color.a = evalAlpha;
                        textOutline.effectColor = color;
                    }
                }
            }
            if (type == FloatingElementType.IMAGE)
            {
                color = image.color;
                color.a = evalAlpha;
                image.color = color;
            }

            // The timer grows after drawing, so the first call shows the curves at 0. The call
            // that finds timer past time only sets done and leaves the last frame in place.
            timer += dt;
        }
        else
        {
            // Clean up
            done = true;
        }
    }
    #endregion
}
