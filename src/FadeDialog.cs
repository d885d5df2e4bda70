using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog that fades in when shown and fades out when its buttons close it. Show adds the
/// prefab under the given view, or under UIRoot when that is null.
/// </summary>
public class FadeDialog : Dialog
{
    [SerializeField]
    private float fadeTime = 0.2f;

    private bool closing;

    public static FadeDialog Show(UIView parent, string prefab)
    {
        return Show<FadeDialog>(parent, prefab);
    }

    public static T Show<T>(UIView parent, string prefab) where T : FadeDialog
    {
        UIView root = parent != null ? parent : UIRoot.Root;
        return root.AddView<T>(prefab);
    }

    protected override void onCreate()
    {
        base.onCreate();
        StartCoroutine(Fade(true));
    }

    protected override void OnClose()
    {
        FadeOut();
    }

    protected override void OnCancel()
    {
        FadeOut();
    }

    protected override void OnConfirm()
    {
        FadeOut();
    }

    private void FadeOut()
    {
        if (closing)
            return;
        closing = true;
        StopAllCoroutines();
        StartCoroutine(Fade(false));
    }

    /// <summary>
    /// Scales the alpha of every graphic in the dialog; fading in starts a frame later, once the
    /// caller has set the colours.
    /// </summary>
    private IEnumerator Fade(bool show)
    {
        if (show)
            yield return null;
        Graphic[] graphics = GetComponentsInChildren<Graphic>();
        float[] alphas = new float[graphics.Length];
        for (int i = 0; i < graphics.Length; i++)
            alphas[i] = graphics[i].color.a;
        for (float t = 0f; t < fadeTime; t += Time.deltaTime)
        {
            float k = show ? t / fadeTime : 1f - t / fadeTime;
            for (int i = 0; i < graphics.Length; i++)
                SetAlpha(graphics[i], alphas[i] * k);
            yield return null;
        }
        for (int i = 0; i < graphics.Length; i++)
            SetAlpha(graphics[i], show ? alphas[i] : 0f);
        if (!show)
            RemoveView();
    }

    private static void SetAlpha(Graphic graphic, float alpha)
    {
        Color c = graphic.color;
        c.a = alpha;
        graphic.color = c;
    }
}
