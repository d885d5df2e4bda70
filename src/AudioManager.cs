/*
 * Plays music and sound effects through two AudioSources added in Awake: one for background music,
 * one for one-shot effects. In the lobby, PlayBGM picks a random clip from bgm and reschedules
 * itself after each song ends. EnterGame and GameWin switch to a looping clip and stop that chain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : SingletonBehaviour<AudioManager>
{
    [SerializeField]
    private AudioClip play;

    [SerializeField]
    private List<AudioClip> bgm;

    [SerializeField]
    private AudioClip win;

    AudioSource audioBgm;
    AudioSource audioEffect;

    protected override void Awake()
    {
        base.Awake();
        audioBgm = gameObject.AddComponent<AudioSource>();
        audioBgm.playOnAwake = false;
        audioBgm.loop = true;
        audioBgm.volume = 0.25F;

        audioEffect = gameObject.AddComponent<AudioSource>();
        audioEffect.playOnAwake = false;
        audioEffect.loop = false;
        audioEffect.volume = 1F;
    }

    public void Play(AudioClip clip)
    {
        audioEffect.clip = clip;
        audioEffect.Stop();
        // Stopping before Play restarts the effect from the beginning even when the same clip is
        // still playing.
        audioEffect.Play();
    }

    public void EnterLobby()
    {
        // Stops any pending PlayBGM so only one rotation runs.
        StopAllCoroutines();
        StartCoroutine(PlayBGM(0));
    }
    public IEnumerator PlayBGM(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Looping is off because the next song is started by the rescheduled coroutine after
        // song.length seconds.
        audioBgm.loop = false;

        AudioClip song = audioBgm.clip;
        // With two or more clips, keeps drawing until the pick differs from the current clip;
        // Random.Range excludes the upper bound. With no clips, song stays the current clip.
        while (bgm.Count > 1)
        {
            song = bgm[Random.Range(0, bgm.Count)];

            if (song != audioBgm.clip) break;
        }

        if (bgm.Count == 1) song = bgm[0];

        audioBgm.clip = song;
        audioBgm.volume = 0.25F;
        audioBgm.Stop();
        audioBgm.Play();

        if (song != null)
            StartCoroutine(PlayBGM(song.length));
    }

    public void EnterGame()
    {
        audioBgm.loop = true;
        audioBgm.clip = play;
        audioBgm.volume = 0.15F;
        audioBgm.Play();

        StopAllCoroutines();
    }
    public void GameWin()
    {
        audioBgm.loop = true;
        audioBgm.clip = win;
        audioBgm.volume = 0.25F;
        audioBgm.Play();

        StopAllCoroutines();
    }
}
