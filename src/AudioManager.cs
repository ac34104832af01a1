using UnityEngine;

/// <summary>
/// Plays the UI sounds. It stays muted until the map has loaded (EnableSound); SoundSwitch mutes it too.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager instance;
    public static AudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                instance = go.AddComponent<AudioManager>();
                instance.audioSource = go.AddComponent<AudioSource>();
                instance.audioSource.mute = true;
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }

    public AudioSource audioSource;

    public void PlayAudioOnce(AudioClip audioClip)
    {
        audioSource.PlayOneShot(audioClip);
    }

    public void EnableSound()
    {
        audioSource.mute = !SoundSwitch.Instance.isOpen;
    }
}
