// Stand-in for the replay media player plug-in (a renderer): prepares a local file, raises the
// player's events with a blank frame and advances the play time with the game's clock.
using System;
using System.IO;
using UnityEngine;

public class UniversalMediaPlayer : MonoBehaviour
{
    /// <summary>How long a prepared file plays, in ms (the stand-in decodes nothing).</summary>
    public static long DefaultLength = 10000;

    private event Action opening = delegate { };
    private event Action<float> buffering = delegate { };
    private event Action<Texture2D> prepared = delegate { };
    private event Action playing = delegate { };
    private event Action paused = delegate { };
    private event Action stopped = delegate { };
    private event Action endReached = delegate { };
    private event Action encounteredError = delegate { };
    private event Action<long> timeChanged = delegate { };
    private event Action<float> positionChanged = delegate { };
    private event Action<string> snapshotTaken = delegate { };

    private float time;

    public string Path { get; set; }
    /// <summary>
    /// Stored only, since this stub plays no sound for it to silence.
    /// </summary>
    public bool Mute { get; set; }
    public float PlayRate { get; set; } = 1f;
    public bool IsReady { get; private set; }
    public bool IsPlaying { get; private set; }
    public long Length { get; private set; }
    public long Time { get { return (long)time; } }

    public float Position
    {
        get { return Length > 0 ? time / Length : 0f; }
        set
        {
            time = Mathf.Clamp01(value) * Length;
            timeChanged(Time);
            positionChanged(Position);
        }
    }

    public void AddOpeningEvent(Action a) { opening += a; }
    public void AddBufferingEvent(Action<float> a) { buffering += a; }
    public void AddPreparedEvent(Action<Texture2D> a) { prepared += a; }
    public void AddPlayingEvent(Action a) { playing += a; }
    public void AddPausedEvent(Action a) { paused += a; }
    public void AddStoppedEvent(Action a) { stopped += a; }
    public void AddEndReachedEvent(Action a) { endReached += a; }
    public void AddEncounteredErrorEvent(Action a) { encounteredError += a; }
    public void AddTimeChangedEvent(Action<long> a) { timeChanged += a; }
    public void AddPositionChangedEvent(Action<float> a) { positionChanged += a; }
    public void AddSnapshotTakenEvent(Action<string> a) { snapshotTaken += a; }

    public void Prepare()
    {
        opening();
        // Only an existing local file gets prepared here, while the player plug-in can also open
        // network streams.
        if (string.IsNullOrEmpty(Path) || !File.Exists(Path))
        {
            encounteredError();
            return;
        }
        buffering(100f);
        Length = DefaultLength;
        time = 0f;
        IsReady = true;
        prepared(new Texture2D(16, 9));
    }

    public void Play()
    {
        if (!IsReady)
            Prepare();
        if (!IsReady)
            return;
        if (time >= Length)
            time = 0f;
        IsPlaying = true;
        playing();
    }

    public void Pause()
    {
        IsPlaying = false;
        paused();
    }

    public void Stop()
    {
        IsPlaying = false;
        IsReady = false;
        time = 0f;
        stopped();
    }

    void Update()
    {
        if (!IsPlaying)
            return;
        time = Mathf.Min(time + UnityEngine.Time.deltaTime * 1000f * PlayRate, Length);
        timeChanged(Time);
        positionChanged(Position);
        if (time >= Length)
        {
            IsPlaying = false;
            endReached();
        }
    }
}
