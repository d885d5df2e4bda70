using UnityEngine;

/// <summary>
/// Plays or stops its Animation's looping clip (the lottery machine's idle and spin motion).
/// </summary>
[RequireComponent(typeof(Animation))]
public class SpineAnimation : MonoBehaviour
{
    public void Play(bool play)
    {
        Animation anim = GetComponent<Animation>();
        if (play)
            anim.Play(PlayMode.StopAll);
        else
            anim.Stop();
    }
}
