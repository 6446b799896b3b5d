/*
 * Shows banner and interstitial ads around game screens unless the remove-ads purchase is recorded
 * in GameData. Awake creates the banner, starts interstitial loading and subscribes to screen
 * events. Continue screens show the banner without counting, while shop and result screens count
 * their shows so the banner refreshes periodically. Results also schedule an interstitial that can
 * appear on every third result.
 */
using UnityEngine;

public class GoogleAds : MonoBehaviour {
	
	private GoogleMobileAdBanner banner;
	private bool isInterstitialLoaded = false;
	
	private int adBannerCount = 1;	//if 4, refresh "banner.Refresh();" show every 3 showing banner
	private int adInterstitialCount = 1;	//if 3, show interstitial after game over
	
	private void Awake(){
		// With ads removed nothing is created or subscribed, which is why OnDestroy returns early
		// when banner is null.
		if(GameData.Instance.GetIAP(GameData.IAP_REMOVEADS_ID)){
			return;
		}
		
		isInterstitialLoaded = false;
		adBannerCount = 1;
		adInterstitialCount = 1;
		
		GoogleMobileAd.Init();
        banner = GoogleMobileAd.CreateAdBanner(TextAnchor.LowerCenter,GADBannerSize.SMART_BANNER);
		banner.ShowOnLoad = false;
		
		GoogleMobileAd.OnInterstitialLoaded += OnInterstitialLoaded;
		GoogleMobileAd.OnInterstitialOpened += OnInterstitialOpened;
		GoogleMobileAd.OnInterstitialClosed += OnInterstitialClosed;
		
		if(!isInterstitialLoaded){
      	  	GoogleMobileAd.LoadInterstitialAd ();
      
		}
		
		GameController.OnGameHome += OnGameHome;
		GameController.OnGameContinue += OnGameContinue;
		GameController.OnGameContinueCoin += OnGameContinueCoin;
		GameController.OnGameContinueVideo += OnGameContinueVideo;
		GameController.OnGameShop += OnGameShop;
		GameController.OnGameShop2 += OnGameShop2;
		GameController.OnGameResult += OnGameResult;
        
	}
	
	private void OnDestroy(){
		if(banner == null){
			return;
		}
		
		GoogleMobileAd.OnInterstitialLoaded -= OnInterstitialLoaded;
		GoogleMobileAd.OnInterstitialOpened -= OnInterstitialOpened;
		GoogleMobileAd.OnInterstitialClosed -= OnInterstitialClosed;
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameContinue -= OnGameContinue;
		GameController.OnGameContinueCoin -= OnGameContinueCoin;
		GameController.OnGameContinueVideo -= OnGameContinueVideo;
		GameController.OnGameShop -= OnGameShop;
		GameController.OnGameShop2 -= OnGameShop2;
		GameController.OnGameResult -= OnGameResult;
	}
	
	private void OnInterstitialLoaded () {
        isInterstitialLoaded = true;
    }
	
	private void OnInterstitialOpened () {
        // Cleared on open so the same ad is not shown again before the reload started on close
        // completes.
        isInterstitialLoaded = false;
    }
	
	private void OnInterstitialClosed(){
		GoogleMobileAd.LoadInterstitialAd ();
	}
	
	private void OnGameHome(){
		HideBanner();
	}
	private void OnGameContinue(){
		HideBanner();
	}
	private void OnGameContinueCoin(){
		ShowBanner(false);
	}
	private void OnGameContinueVideo(){
		ShowBanner(false);
	}
	private void OnGameShop(){
		ShowBanner();
	}
	private void OnGameShop2(){
		ShowBanner();
	}
	private void OnGameResult(){
		ShowBanner();
		// Invoke looks the method up by name, so renaming ShowInterstitial breaks this delayed
		// call.
		Invoke("ShowInterstitial",0.5f);
	}
	
	private void ShowBanner(){
		ShowBanner(true);
	}
	/// <summary>
	/// Only refreshing shows advance the counter, which starts at 1, so the 4th, 8th and later
	/// multiples of four refresh the banner.
	/// </summary>
	private void ShowBanner(bool refreshing){
		if(GameData.Instance.GetIAP(GameData.IAP_REMOVEADS_ID)){
			return;
		}
		
		try{
			if(banner != null){
				banner.Show();
				if(refreshing && adBannerCount % 4 == 0){
					banner.Refresh();
				}
			}
			if(refreshing){
				adBannerCount++;
			}
		}
		catch{
			Debug.Log("Error showing ads");
	    }
	}
	
	private void HideBanner(){
        try{
			if(banner != null){
				banner.Hide();
			}
 		}
		catch{
	    }
	}
	
	private void ShowInterstitial(){
		if(GameData.Instance.GetIAP(GameData.IAP_REMOVEADS_ID)){
			return;
		}
		
		try{
			// The count advances even when no interstitial is loaded, so a missed third result is
			// not retried on the next one.
			if(adInterstitialCount % 3 == 0){
				if(isInterstitialLoaded){
					GoogleMobileAd.ShowInterstitialAd();
				}
			}
			adInterstitialCount++;
		}
		catch{
			Debug.Log("Error showing ads");
		}
	}
}
