// Stand-in for the NGUI toolkit: only the widgets, tweens and spring that the scripts call. Values
// are clamped and positions moved as the toolkit does; nothing is drawn.
using System;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    float mAlpha = 1;

    public float alpha
    {
        get => mAlpha;
        set => mAlpha = Math.Clamp(value, 0f, 1f);
    }
}

public class UISlider : MonoBehaviour
{
    float mValue;

    public float value
    {
        get => mValue;
        set => mValue = Math.Clamp(value, 0f, 1f);
    }
}

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UISprite : MonoBehaviour
{
}

public class UIScrollView : MonoBehaviour
{
}

public class UIButton : MonoBehaviour
{
    // The clicked button while its handler runs.
    public static UIButton current;
}

/// <summary>
/// Moves tweenFactor towards 1 (Play) or 0 (PlayReverse) over duration seconds, then disables itself.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public Vector3 from;
    public Vector3 to;
    public float duration = 1;
    public float tweenFactor;
    int direction = 1;

    public void Play()
    {
        direction = 1;
        enabled = true;
    }

    public void PlayReverse()
    {
        direction = -1;
        enabled = true;
    }

    protected void Update()
    {
        tweenFactor = Math.Clamp(tweenFactor + direction * Time.deltaTime / duration, 0f, 1f);
        Apply(Vector3.Lerp(from, to, tweenFactor));
        if (tweenFactor == (direction + 1) / 2)
        {
            enabled = false;
        }
    }

    protected abstract void Apply(Vector3 value);
}

public class TweenPosition : UITweener
{
    protected override void Apply(Vector3 value) => transform.localPosition = value;
}

public class TweenScale : UITweener
{
    protected override void Apply(Vector3 value) => transform.localScale = value;
}

/// <summary>
/// Springs the object's localPosition to target, and rests once it is there.
/// </summary>
public class SpringPanel : MonoBehaviour
{
    public static SpringPanel instance;
    public Vector3 target;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        transform.localPosition = Vector3.Lerp(transform.localPosition, target, Time.deltaTime * 8);
        Vector3 rest = target - transform.localPosition;
        if (Math.Abs(rest.x) + Math.Abs(rest.y) < 1)
        {
            transform.localPosition = target;
            enabled = false;
        }
    }
}
