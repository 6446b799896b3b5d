/*
 * Trigger handler on the player. Touching an obstacle-tagged collider spawns an explosion, raises
 * game over and plays the lost sound. Touching a gem-tagged collider raises the collect event and
 * plays the coin sound.
 */
using UnityEngine;

public class Player : MonoBehaviour 
{
    public AudioClip soundLost;
    public AudioClip soundCoin;

    /// <summary>
    /// This stays null if there is no AudioSource, and the checks below then skip playback.
    /// </summary>
    private AudioSource sound;

    private void Awake()
    {
        sound = GetComponent<AudioSource>();
    }
	
	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "LevelObstacle")
		{
			ObjectPoolManager.Instance.Spawn(PlayerExplosion.Type, transform.position);
			GameController.GameOver();

            if (sound != null && GameData.Instance.GetSoundOn())
            {
                sound.PlayOneShot(soundLost);
            }
		}
		else if (other.gameObject.tag == "LevelGem")
		{
            GameController.LevelCoinCollect();

            if (sound != null && GameData.Instance.GetSoundOn())
            {
                sound.PlayOneShot(soundCoin);
            }
		}
	}
}
