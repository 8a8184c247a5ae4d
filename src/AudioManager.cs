/*
 * Plays background music and one-shot sound effects from clips loaded by Resources path, caching
 * each loaded clip by that path. Get finds the scene instance lazily. Awake reads the saved music
 * flag, takes the AudioSource on this object for music and the one on its child named sound for
 * effects, and sets both volumes from the flag. MusicIsOnChange flips the flag, adjusts both
 * volumes and saves the flag, and PlaySound checks the flag before playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public void PlaySound(string path)
    {
        // While the music flag is off, effects are not played at all rather than played muted.
        if (!isMusic)
            return;
        AudioClip audio = GetClip(path);
        if (!audio)
            return;

        soundSource.PlayOneShot(audio);
    }

    public void PlayBgMusic(string path)
    {
        AudioClip audio = GetClip(path);
        if (!audio)
            return;
        // Asking for the clip that is already assigned leaves it playing instead of restarting it
        // from the beginning.
        if (audio == audioSource.clip)
            return;

        audioSource.clip = audio;
        audioSource.Play();
    }

    public void StopMusic()
    {
        audioSource.Stop();
    }

    private AudioClip GetClip(string path)
    {
        AudioClip audio;
        if (!clipMap.ContainsKey(path))
        {
            audio = Resources.Load<AudioClip>(path);
            // A failed load is not cached, so each later call with that path tries Resources.Load
            // again.
            if (audio != null)
            {
                clipMap.Add(path, audio);
            }
        }
        else
        {
            audio = clipMap[path];
        }
        return audio;
    }
    Dictionary<string, AudioClip> clipMap = new Dictionary<string, AudioClip>();
    public static AudioManager instance;
    public static AudioManager Get
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
            }
            return instance;
        }
    }
    public AudioSource audioSource;
    public AudioSource soundSource;
    public bool isMusic { get; private set; }

    private void Awake()
    {
        int value = -1;
        if (PlayerPrefs.HasKey("music"))
        {
            value = PlayerPrefs.GetInt("music");
        }
        // -1 means the key was absent, which is treated as on; any saved value other than 1 counts
        // as off.
        if (value != -1)
        {
            isMusic = value == 1;
        }
        else
        {
            isMusic = true;
        }
        audioSource = GetComponent<AudioSource>();
        soundSource = transform.Find("sound").GetComponent<AudioSource>();

        if (isMusic)
        {
            audioSource.volume = 1f;
            soundSource.volume = 1f;
            if (!PlayerPrefs.HasKey("music") )
            {
                PlayerPrefs.SetInt("music", 1);
            }
        }
        else
        {
            audioSource.volume = 0f;
            soundSource.volume = 0f;
        }

    }

    public void MusicIsOnChange()
    {
        isMusic = !isMusic;
        if (isMusic)
        {
            // Turning the flag on here sets music to half volume, while Awake uses full volume.
            audioSource.volume = 0.5f;
            soundSource.volume = 1f;
        }
        else
        {
            audioSource.volume = 0f;
            soundSource.volume = 0f;
        }
        PlayerPrefs.SetInt("music", isMusic ? 1 : 0);
    }
}
