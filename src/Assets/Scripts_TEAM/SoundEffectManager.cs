/*
 * Plays sound effects from one player that is kept across scene loads, like MusicManager: the
 * first copy survives and later copies destroy themselves. PlaySound indexes sounds by the
 * effect's value, so DEATH, value 4, plays the fifth clip.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class SoundEffectManager : MonoBehaviour
{
    public enum SoundEffect { VICTORY, BEEPLOW, BEEPHIGH, ACTIONMISS, DEATH }

    public static SoundEffectManager instance;

    public List<AudioClip> sounds;

    private AudioSource source_;

    private void Awake()
    {
        // Kept across scenes; a second copy removes itself
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        source_ = GetComponent<AudioSource>();
    }

    public void PlaySound(SoundEffect sound)
    {
        source_.PlayOneShot(sounds[(int)sound]);
    }
}
