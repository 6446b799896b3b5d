using UnityEngine;

/// <summary>
/// Plays the looping music from this object's AudioSource while music is on.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
    private AudioSource music;

    private void Awake()
    {
        music = GetComponent<AudioSource>();

        GameController.OnMusicChange += OnMusicChange;
    }

    private void OnDestroy()
    {
        GameController.OnMusicChange -= OnMusicChange;
    }

    private void Start()
    {
        OnMusicChange(GameData.Instance.GetMusicOn());
    }

    private void OnMusicChange(bool isOn)
    {
        if (isOn && !music.isPlaying)
        {
            music.Play();
        }
        else if (!isOn && music.isPlaying)
        {
            music.Stop();
        }
    }
}
