/*
 * Pooled coin piece that, on Init, shows or hides itself with equal odds.
 */
using UnityEngine;

public class LevelCoin : MonoBehaviour 
{
    public void Init()
	{
		if (Random.Range (0, 2) == 0)
		{
			Show();
		}
		else
		{
			Hide();
		}
	}
	
	public void Show()
	{
		gameObject.SetActive (true);
	}
	
	public void Hide()
	{
		gameObject.SetActive (false);
	}
}
