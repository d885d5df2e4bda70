/*
 * Shows a list of frames on its Image in turn. The first frame added appears at once, and each
 * Update picks frame (elapsed / interval) modulo the count, so 3 frames at 0.5 s show index 2 at
 * 1.2 s.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cycles its Image through the added frames, one every interval seconds.
/// </summary>
[RequireComponent(typeof(Image))]
public class SpriteAnimation : MonoBehaviour
{
    [SerializeField]
    private float interval = 0.5f;

    private List<Sprite> frames = new List<Sprite>();
    private float elapsed;

    public void Clear()
    {
        frames.Clear();
        elapsed = 0f;
    }

    public void AddFrame(Sprite sprite)
    {
        frames.Add(sprite);
        if (frames.Count == 1)
            GetComponent<Image>().sprite = sprite;
    }

    public void AddFrame(Texture2D texture)
    {
        AddFrame(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
    }

    void Update()
    {
        // With fewer than two frames, both the sprite and the clock are left as they are.
        if (frames.Count < 2)
            return;
        elapsed += Time.deltaTime;
        GetComponent<Image>().sprite = frames[(int)(elapsed / interval) % frames.Count];
    }
}
