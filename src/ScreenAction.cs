using UnityEngine;

/// <summary>
/// Base of the timed actions that run on a view's object; each kind is one component, reused by
/// the next StartAction on the same object.
/// </summary>
public class ScreenAction : MonoBehaviour
{
    public delegate void ScreenActionFinishDelegate();

    public static T StartAction<T>(GameObject go) where T : ScreenAction
    {
        T action = go.GetComponent<T>();
        if (action == null)
        {
            action = go.AddComponent<T>();
        }
        return action;
    }
}

/// <summary>
/// Slides the object from src to dst in the given time, then calls back. The points are screen
/// pixels (callers pass ScreenMonitor.Width), so they are divided by the canvas scale.
/// </summary>
public class ScreenMoveAction : ScreenAction
{
    private Vector2 src;
    private Vector2 dst;
    private float seconds;
    private float elapsed;
    private ScreenActionFinishDelegate callback;

    public void StartAction(Vector2 src, Vector2 dst, float seconds, ScreenActionFinishDelegate callback)
    {
        float scale = UICanvas.scaleFactor;
        this.src = src / scale;
        this.dst = dst / scale;
        this.seconds = seconds;
        this.callback = callback;
        elapsed = 0f;
        transform.localPosition = this.src;
        enabled = true;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = seconds > 0f ? Mathf.Clamp01(elapsed / seconds) : 1f;
        transform.localPosition = Vector2.Lerp(src, dst, t);
        if (t >= 1f)
        {
            enabled = false;
            ScreenActionFinishDelegate finish = callback;
            callback = null;
            if (finish != null)
            {
                finish();
            }
        }
    }
}
