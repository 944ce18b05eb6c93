// Stand-in for the NGUI user interface plug-in, which is not here: a small working replacement
// written from its callers. Widgets keep what is set on them; tweens run from `from` to `to` over
// their duration as frames pass, then send callWhenFinished to eventReceiver, as the scene wires.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UIInput : MonoBehaviour
{
    public string value = "";
}

public class UIButton : MonoBehaviour
{
    public GameObject tweenTarget;
}

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;

    private float factor;
    private bool playing;

    public void Reset()
    {
        factor = 0;
        Apply(0);
    }

    public void Play()
    {
        enabled = true;
        playing = true;
    }

    private void Update()
    {
        if (!playing) return;
        factor = duration > 0 ? Mathf.Clamp(factor + Time.deltaTime / duration, 0f, 1f) : 1f;
        Apply(factor);
        if (factor < 1) return;
        playing = false;
        enabled = false;
        if (eventReceiver && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this);
    }

    protected abstract void Apply(float f);

    protected static Vector3 Lerp(Vector3 a, Vector3 b, float f) { return a + (b - a) * f; }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Apply(float f) { transform.localScale = Lerp(from, to, f); }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Apply(float f) { transform.localPosition = Lerp(from, to, f); }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    public float value = 1f;

    protected override void Apply(float f) { value = from + (to - from) * f; }
}
