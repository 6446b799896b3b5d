using UnityEngine;
using UnityEngine.Advertisements;
using System;

public class UnityAds : MonoBehaviour {
	
	public bool IsUnityAdReady(){
		return Advertisement.IsReady();
	}
	
	//hands the ad's result name ("Finished", "Skipped", "Failed") to the callback
	public void ShowUnityAd(Action<string> callback){
		ShowOptions options = new ShowOptions();
		options.resultCallback = (ShowResult result) => {
			callback(result.ToString());
		};
		Advertisement.Show(options);
	}
}
