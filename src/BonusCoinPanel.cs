/*
 * Shows a short "+ coins" popup when GameController raises a bonus-coin event. The panel slides
 * down, waits, slides back up and hides. At the same time the bonus is marked claimed in GameData
 * and the coins are added to the saved total.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusCoinPanel : MonoBehaviour {
	
	public GameObject mainPanel;
	public Text coinText;
	
	private AudioSource sound;
	
	private int coin;
	
	private void Awake(){
		sound = GetComponent<AudioSource>();
		
		RectTransform mainRect = mainPanel.GetComponent<RectTransform>();
		mainRect.anchoredPosition = new Vector2(0,120);//center
		Hide();
		
		// Subscribing in Awake, before the object is hidden, keeps the handler live while the
		// panel is inactive, so the event itself reactivates it.
		GameController.OnBonusCoin += OnBonusCoin;
	}
	
	void OnDestroy(){
		GameController.OnBonusCoin -= OnBonusCoin;
	}
	
	private void OnBonusCoin(int coin)
	{
		Show();
		coinText.text = "+ " + coin;
		
		RectTransform mainRect = mainPanel.GetComponent<RectTransform>();
		mainRect.anchoredPosition = new Vector2(0,120);//center
		LeanTween.move(mainRect,new Vector2(0,10),0.4f).setEase(LeanTweenType.easeInOutCubic);//anchor bottom
		// The delay counts from this call, so the panel rests 0.8 s after the 0.4 s drop before
		// rising, then hides on arrival.
		LeanTween.move(mainRect,new Vector2(0,120),0.4f).setEase(LeanTweenType.easeInOutCubic).setDelay(1.2f).setOnComplete(Hide);//up
		if(sound != null && GameData.Instance.GetSoundOn()){
			sound.Play();
		}
		Debug.Log("Bonus claim: " + coin);
		GameData.Instance.ClaimBonus();
		GameController.TotalCoinSet(GameData.Instance.GetTotalCoin() + coin);
	}
	
	private void Show(){
		if(!gameObject.activeSelf){
			gameObject.SetActive(true);
		}
	}
	
	private void Hide(){
		if(gameObject.activeSelf){
			gameObject.SetActive(false);
		}
	}
}
