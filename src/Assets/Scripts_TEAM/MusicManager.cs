/*
 * Plays music from one player that is kept across scene loads. The first copy to wake becomes
 * instance and survives; later copies destroy themselves. PlayTrack picks a clip by the track's
 * value, so tracks must list the BATTLE clip and then the DUNGEON clip.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour
{
    public enum MusicTrack { BATTLE, DUNGEON }

    public static MusicManager instance;

    public List<AudioClip> tracks;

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

    public void PlayTrack(MusicTrack track)
    {
        source_.clip = tracks[(int)track];
        // Looping keeps the track playing until another PlayTrack replaces the clip.
        source_.loop = true;
        source_.Play();
    }
}
