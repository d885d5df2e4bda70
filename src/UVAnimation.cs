using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A scrolling-texture effect over a spinning reel: it fades in at the reel's speed and fades out
/// when the reel stops.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class UVAnimation : MonoBehaviour
{
    [SerializeField]
    private float fadeTime = 0.3f;

    private float speed;
    private float alpha;
    private float target;

    public void FadeIn(float speed)
    {
        this.speed = speed;
        target = 1f;
    }

    public void FadeOut()
    {
        target = 0f;
    }

    void Update()
    {
        RawImage image = GetComponent<RawImage>();
        alpha = Mathf.MoveTowards(alpha, target, Time.deltaTime / fadeTime);
        Color c = image.color;
        c.a = alpha;
        image.color = c;
        Rect uv = image.uvRect;
        uv.y += speed * alpha * Time.deltaTime / Mathf.Max(1f, image.rectTransform.rect.height);
        image.uvRect = uv;
    }
}
