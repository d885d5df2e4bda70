// Stand-in for the live video bridge plug-in (a renderer): a stream "plays" as blank frames. It
// reports loading (flag 1) when a stream opens, then a frame (flag 0) each second while it runs,
// or an error (flag 2) when there is no video address.
using System;
using UnityEngine;

public class GstUnityBridgeTexture : SingletonBehaviour<GstUnityBridgeTexture>
{
    public event Action<Sprite, int> onSpriteChanged = delegate { };

    private Sprite frame;
    private bool running;
    private float nextFrame;

    public string VideoUrl { get; private set; }
    public string CaptureUrl { get; private set; }

    public void Play(string videoUrl, string captureUrl, CameraSelector.StreamType type)
    {
        VideoUrl = videoUrl;
        CaptureUrl = captureUrl;
        if (frame == null)
            frame = Sprite.Create(new Texture2D(16, 9), new Rect(0, 0, 16, 9), new Vector2(0.5f, 0.5f));
        running = !string.IsNullOrEmpty(videoUrl) && type != CameraSelector.StreamType.CLOSE;
        nextFrame = Time.time + 0.5f;
        onSpriteChanged(frame, running ? 1 : 2);
    }

    public void Close()
    {
        running = false;
        VideoUrl = null;
    }

    void Update()
    {
        if (running && Time.time >= nextFrame)
        {
            nextFrame = Time.time + 1f;
            onSpriteChanged(frame, 0);
        }
    }
}
