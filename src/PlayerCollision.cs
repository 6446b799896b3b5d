/*
 * Trigger handler that hides the obstacle- or gem-tagged object it touches, then raises game over
 * or gem collection.
 */
using UnityEngine;

public class PlayerCollision : MonoBehaviour 
{
	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "LevelObstacle")
		{
			other.gameObject.SetActive(false);
			GameController.GameOver();
		}
		else if (other.gameObject.tag == "LevelGem")
		{
            other.gameObject.SetActive(false);
            GameController.LevelCoinCollect();
		}
	}
}
