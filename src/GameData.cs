/*
 * Holds the game's persistent state behind a lazily created singleton: scores, coins, sound and
 * music flags, colour unlocks, purchases and a timed bonus, all mirrored into PlayerPrefs. Changes
 * arrive through GameController events that the private constructor subscribes to, and other code
 * reads values back through getters. The bonus runs as a cycle: CheckNewBonus creates a new bonus
 * once the stored end time has passed, CheckBonus reports whether it is still running,
 * GetBonusData loads its details, and ClaimBonus marks it taken and advances the count that sets
 * the next interval.
 */
using UnityEngine;
using System;

public class GameData {

	public const string IAP_REMOVEADS_ID = "iap_removeads_cube";
	public const string IAP_COIN1_ID = "iap_coin1_cube";
	public const string IAP_COIN2_ID = "iap_coin2_cube";
	
	public const int COIN_VIDEO = 49;
	public const int COIN1_IAP = 999;
	public const int COIN2_IAP = 4999;
	public const string LEADBOARD_ID = "lb_cube";
	public const string ANDROID_URL = "https://play.google.com/store/apps/details?id=com.galvito.game.cube";
	public const string IOS_URL = "https://itunes.apple.com/app/id1000000001";
	public const string ANDROID_GALVITO_URL = "https://play.google.com/store/apps/dev?id=1000000000000000001";
	public const string IOS_GALVITO_URL = "https://itunes.apple.com/developer/galvito-ltd/id1000000002";
	public const string FB_GALVITO_URL = "https://www.facebook.com/1000000000000003";
	public const string TWITTER_GALVITO_URL = "https://twitter.com/galvito";
	
	//data
	private static GameData instance;
	private int bestScore;
	private int curScore;
	private int continueScore = 30;
	private int coin;
	private int curCoin;
	private int continueCoin = 30;
	private Color[] playerColor;
	private int[] playerColorUpgradeRequirement;
	private int soundOn;
	private int musicOn;

	//bonus
	public const int BONUS_NONE = 0;
	public const int BONUS_SCORE = 1;
	public const int BONUS_FREE = 2;
	private BonusData bonusData = new BonusData();
	/// <summary>
	/// Starts true so that, before any bonus exists, nothing is waiting to be claimed.
	/// </summary>
	private bool bonusClaimed = true;
	
	/// <summary>
	/// Runs on the first Instance access; the class itself never unsubscribes from the
	/// GameController events it attaches to here.
	/// </summary>
	private GameData(){
		GameController.OnSoundChange += OnSoundChange;
		GameController.OnMusicChange += OnMusicChange;
		
		GameController.OnBestScore += OnBestScore;
		GameController.OnTotalCoinSet += OnTotalCoinSet;
		GameController.OnCurCoinSet += OnCurCoinSet;
		GameController.OnPlayerColorUpgrade += OnPlayerColorUpgrade;
		GameController.OnPlayerColorSelect += OnPlayerColorSelect;
		GameController.OnIAP += OnIAP;
		
		playerColor = new Color[6];
		playerColor[0] = new Color32(0,120,160,255);
		playerColor[1] = new Color32(0,120,0,255);
		playerColor[2] = new Color32(120,120,0,255);
		playerColor[3] = new Color32(120,0,0,255);
		playerColor[4] = new Color32(140,100,0,255);
		playerColor[5] = new Color32(120,0,100,255);
		playerColorUpgradeRequirement = new int[6];
		playerColorUpgradeRequirement[0] = 0;
		playerColorUpgradeRequirement[1] = 500;
		playerColorUpgradeRequirement[2] = 1000;
		playerColorUpgradeRequirement[3] = 1000;
		playerColorUpgradeRequirement[4] = 2000;
		playerColorUpgradeRequirement[5] = 2000;
		// The first colour is marked unlocked on every construction, so it is always selectable.
		PlayerPrefs.SetInt("player_color0",1);
		if(!PlayerPrefs.HasKey("player_select")){
			PlayerPrefs.SetInt("player_select",0);
		}
		
		if(PlayerPrefs.HasKey("best_score")){
			bestScore = PlayerPrefs.GetInt("best_score");
		}else{
			bestScore = 0;
		}
		if(PlayerPrefs.HasKey("coin")){
			coin = PlayerPrefs.GetInt("coin");
		}else{
			coin = 0;
		}
		
		if(PlayerPrefs.HasKey("sound_on")){
			soundOn = PlayerPrefs.GetInt("sound_on");
		}else{
			soundOn = 1;
		}
		if(PlayerPrefs.HasKey("music_on")){
			musicOn = PlayerPrefs.GetInt("music_on");
		}else{
			musicOn = 1;
		}
		
		//bonus
		if(!PlayerPrefs.HasKey("bonus_required_score")){
			// Seeds the required score at 40; CreateBonus adds 10 before a score bonus uses it.
			PlayerPrefs.SetInt("bonus_required_score",40);
		}
		if(PlayerPrefs.HasKey("bonus_claimed")){
			bonusClaimed = PlayerPrefs.GetInt("bonus_claimed") == 1;
		}else{
			bonusClaimed = true;
		}
		if(!PlayerPrefs.HasKey("bonus_claimed_number")){
			PlayerPrefs.SetInt("bonus_claimed_number",0);
		}
		
		int playTime = 0;
		if(PlayerPrefs.HasKey("play_time")){
			playTime = PlayerPrefs.GetInt("play_time");
		}
		// Incremented once per construction, so play_time counts how many times the singleton has
		// been created across launches.
		playTime++;
		PlayerPrefs.SetInt("play_time",playTime);
	}
	
	//instance
	public static GameData Instance{
		get{
			if(instance == null){
				instance = new GameData();
			}
			return instance;
		}
	}
	
	//play time
	public int GetPlayTime(){
		int playTime = 0;
		if(PlayerPrefs.HasKey("play_time")){
			playTime = PlayerPrefs.GetInt("play_time");
		}
		return playTime;
	}
	
	//show help
	public int GetShowHelp(){
		int showHelp = 0;
		if(PlayerPrefs.HasKey("show_help")){
			showHelp = PlayerPrefs.GetInt("show_help");
		}
		// Returns the previous value and then stores 1, so the first call ever returns 0 and later
		// calls return 1.
		PlayerPrefs.SetInt("show_help",1);
		return showHelp;
	}
	
	//notification
	public void GetNotification(){
		UM_NotificationController.Instance.CancelAllLocalNotifications();
		int sec = 259200;
		string notif = Localization.Instance.GetText("daily_bonus") + ": ???";
		UM_NotificationController.Instance.ScheduleLocalNotification("Follow the Line EX",notif,sec);
	}
	
	//rate app
	public int GetRateApp(){
		int rateApp = 0;
		if(PlayerPrefs.HasKey("rate_app")){
			rateApp = PlayerPrefs.GetInt("rate_app");
		}
		return rateApp;
	}
	public void SetRateApp(){
		PlayerPrefs.SetInt("rate_app",1);
	}
	
	//bonus
	public void ClaimBonus(){
		// The claimed count raised here selects the next bonus interval in CreateBonus.
		bonusClaimed = true;
		PlayerPrefs.SetInt("bonus_claimed",1);
		int claimedNumber = PlayerPrefs.GetInt("bonus_claimed_number");
		claimedNumber++;
		PlayerPrefs.SetInt("bonus_claimed_number",claimedNumber);
	}
	public bool isBonusClaimed(){
		return this.bonusClaimed;
	}
	
	private void ResetBonus(){
		// bonusData.type is whatever GetBonusData last loaded. After a score bonus the required
		// score drops by 10 here, and CreateBonus adds 10 back if the next bonus is also a score
		// bonus, so the requirement only rises when a score bonus follows a free one: 50 becomes
		// 40 here, then 50 again.
		if(bonusData.type == BONUS_SCORE){
			int score = PlayerPrefs.GetInt("bonus_required_score");
			score = score-10;
			PlayerPrefs.SetInt("bonus_required_score",score);
		}
		CreateBonus();
	}
	private void CreateBonus(){
		// Writes a fresh unclaimed bonus to PlayerPrefs. The claimed count fixes how long it lasts
		// and, for the first three, its type: 0 claims gives 5 minutes and free, 1 gives 20
		// minutes and score, 2 gives 60 minutes and free. Counts 3 and 4 give 2 and 4 hours, and
		// higher counts give 8 hours, each with a random type.
		bonusClaimed = false;
		PlayerPrefs.SetInt("bonus_claimed",0);
		int claimedNumber = PlayerPrefs.GetInt("bonus_claimed_number");
		DateTime toDay = DateTime.Now;
		DateTime endTime;
		// Integer Range excludes the upper bound, so this yields 0 (score) or 1 (free).
		int rand = UnityEngine.Random.Range(0,2);
		if(claimedNumber == 0){
			endTime = toDay.AddMinutes(5);
			rand = 1;
		}else if(claimedNumber == 1){
			endTime = toDay.AddMinutes(20);
			rand = 0;
		}else if(claimedNumber == 2){
			endTime = toDay.AddMinutes(60);
			rand = 1;
		}else if(claimedNumber == 3){
			endTime = toDay.AddHours(2);
		}else if(claimedNumber == 4){
			endTime = toDay.AddHours(4);
		}else{
			endTime = toDay.AddHours(8);
		}
		// Saved with DateTime.ToString and later read with DateTime.TryParse, both using the
		// current culture's format.
		PlayerPrefs.SetString("bonus_end_time",endTime.ToString());
		

		
		int type = BONUS_NONE;
		int coin = 0;
		int requiredScore = 0;
		if(rand == 0){
			type = BONUS_SCORE;
			// A score bonus pays 60 to 79 coins; the free bonus below pays 20 to 27.
			coin = UnityEngine.Random.Range(60,80);
			requiredScore = PlayerPrefs.GetInt("bonus_required_score");
			requiredScore = requiredScore+10;
			PlayerPrefs.SetInt("bonus_type",type);
			PlayerPrefs.SetInt("bonus_coin",coin);
			PlayerPrefs.SetInt("bonus_required_score",requiredScore);
		}else{
			type = BONUS_FREE;
			coin = UnityEngine.Random.Range(20,28);
			PlayerPrefs.SetInt("bonus_type",type);
			PlayerPrefs.SetInt("bonus_coin",coin);
		}
	}
	
	public bool CheckHoliday(){
		return false;
	}
	
	public BonusData GetBonusData(){
		// Refills and returns the same shared BonusData object on each call, so an earlier
		// reference sees the new values. With no stored type it reports BONUS_NONE with zero
		// values.
		if(PlayerPrefs.HasKey("bonus_type")){
			bonusData.type = PlayerPrefs.GetInt("bonus_type");
			bonusData.coin = PlayerPrefs.GetInt("bonus_coin");
			bonusData.requiredScore = PlayerPrefs.GetInt("bonus_required_score");
			bonusData.endTime = PlayerPrefs.GetString("bonus_end_time");
		}else{
			bonusData.type = BONUS_NONE;
			bonusData.coin = 0;
			bonusData.requiredScore = 0;
			bonusData.endTime = string.Empty;
		}
		return bonusData;
	}
	
	public bool CheckNewBonus(){
		// Returns true only when it has just replaced an expired bonus. On the very first run it
		// stores an empty, already claimed placeholder ending 12 seconds later, so the first real
		// bonus is created on a call after that. An empty or unparsable end time changes nothing
		// and returns false.
		bool newBonus = false;
		if(!PlayerPrefs.HasKey("bonus_end_time")){
			DateTime toDay = DateTime.Now;
			DateTime endTime = toDay.AddSeconds(12);
			PlayerPrefs.SetString("bonus_end_time",endTime.ToString());
			PlayerPrefs.SetInt("bonus_type",BONUS_NONE);
			PlayerPrefs.SetInt("bonus_coin",0);
			bonusClaimed = true;
			PlayerPrefs.SetInt("bonus_claimed",1);
		}else{
			string strEndTime = PlayerPrefs.GetString("bonus_end_time");
			if(strEndTime != string.Empty){
				DateTime endTime;
				if(DateTime.TryParse(strEndTime, out endTime)){
					DateTime toDay = DateTime.Now;
					TimeSpan remain = endTime.Subtract(toDay);
					double remainSec = remain.TotalSeconds;

					if(remainSec <= 0){
						ResetBonus();
						newBonus = true;
					}
				}
			}
		}
		return newBonus;
	}
	
	public bool CheckBonus(){
		// True while the stored end time lies in the future; an empty or unparsable time counts as
		// no running bonus.
		bool bonus = false;
		if(PlayerPrefs.GetString("bonus_end_time") != string.Empty){
			string strEndTime = PlayerPrefs.GetString("bonus_end_time");
			DateTime endTime;
			if(DateTime.TryParse(strEndTime, out endTime)){
				DateTime toDay = DateTime.Now;
				TimeSpan remain = endTime.Subtract(toDay);
				double remainSec = remain.TotalSeconds;
				if(remainSec > 0){
					bonus = true;
				}
			}
		}
		return bonus;
	}
	
	//free coin
	public void ClaimFreeCoin(){
		// Counts claims in free_coin rather than storing a time; CheckFreeCoin returns that count,
		// or 0 if nothing was ever claimed.
		if(PlayerPrefs.HasKey("free_coin")){
			int freeCoin = PlayerPrefs.GetInt("free_coin");
			freeCoin++;
			PlayerPrefs.SetInt("free_coin",freeCoin);
		}else{
			PlayerPrefs.SetInt("free_coin",1);
		}
	}
	public int CheckFreeCoin(){
		int freeCoin = 0;
		if(PlayerPrefs.HasKey("free_coin")){
			freeCoin = PlayerPrefs.GetInt("free_coin");
		}else{
			freeCoin = 0;
		}
		return freeCoin;
	}
	
	//free video coin
	public void ClaimFreeVideoCoin(){
		// Blocks the video reward until one day from now.
		DateTime toDay = DateTime.Now;
		DateTime endTime = toDay.AddDays(1);
		PlayerPrefs.SetString("free_video_coin_time",endTime.ToString());
	}
	public bool CheckFreeVideoCoin(){
		// Available when nothing was ever claimed or the stored day has passed; an unparsable
		// stored time makes it unavailable.
		bool freeVideoCoin = false;
		if(PlayerPrefs.HasKey("free_video_coin_time")){
			string strEndTime = PlayerPrefs.GetString("free_video_coin_time");
			DateTime endTime;
			if(DateTime.TryParse(strEndTime, out endTime)){
				DateTime toDay = DateTime.Now;
				TimeSpan remain = endTime.Subtract(toDay);
				double remainSec = remain.TotalSeconds;
				
				if(remainSec <= 0){
					freeVideoCoin = true;
				}
			}
		}else{
			freeVideoCoin = true;
		}
		return freeVideoCoin;
	}
	public DateTime GetFreeVideoCoinTime(){
		// Falls back to one day from now when nothing parsable is stored.
		if(PlayerPrefs.HasKey("free_video_coin_time")){
			string strEndTime = PlayerPrefs.GetString("free_video_coin_time");
			DateTime endTime;
			if(DateTime.TryParse(strEndTime, out endTime)){
				return endTime;
			}
		}
		DateTime toDay = DateTime.Now;
		DateTime endTimeDef = toDay.AddDays(1);
		return endTimeDef;
	}
	
	private void OnBestScore(int score){
		// The current score is always recorded, but the best only changes when nothing is saved
		// yet or the score beats it. With best 120, a score of 90 leaves it at 120, while 150
		// becomes the new best. The value is capped at 999999 before saving.
		this.curScore = score;
		if(PlayerPrefs.HasKey("best_score")){
			if(score <= this.bestScore){
				return;
			}
		}
		this.bestScore = score;
		
		if(this.bestScore >= 999999){
			this.bestScore = 999999;
		}
		
		PlayerPrefs.SetInt("best_score",this.bestScore);
	}
	
	public int GetBestScore(){
		return this.bestScore;
	}
	public int GetCurScore(){
		return this.curScore;
	}
	public int GetContinueScore(){
		return this.continueScore;
	}
	
	private void OnTotalCoinSet(int c){
		// Caps the total before saving, so 999990 + 25 is stored as 999999.
		this.coin = c;
		
		if(this.coin >= 999999){
			this.coin = 999999;
		}
		
		PlayerPrefs.SetInt("coin",this.coin);
	}
	public int GetTotalCoin(){
		return this.coin;
	}
	
	private void OnCurCoinSet(int c){
		this.curCoin = c;
	}
	public int GetCurCoin(){
		return this.curCoin;
	}
	public int GetContinueCoin(){
		return this.continueCoin;
	}
	
	public Color GetPlayerColor(){
		// Indexes by the stored selection, so that selection has to stay within the six colours.
		return playerColor[GetPlayerColorSelect()];
	}
	public int GetPlayerColorUpgradeRequirement(int i){
		return playerColorUpgradeRequirement[i];
	}
	public int GetPlayerColorUpgrade(int i){
		// Returns 1 once the colour has been unlocked, else 0.
		if(PlayerPrefs.HasKey("player_color" + i)){
			return PlayerPrefs.GetInt("player_color" + i);
		}
		return 0;
	}
	private void OnPlayerColorUpgrade(int i){
		PlayerPrefs.SetInt("player_color" + i,1);
	}
	
	public int GetPlayerColorSelect(){
		if(PlayerPrefs.HasKey("player_select")){
			return PlayerPrefs.GetInt("player_select");
		}
		return 0;
	}
	private void OnPlayerColorSelect(int i){
		PlayerPrefs.SetInt("player_select",i);
	}
	
	private void OnSoundChange(bool isOn){
		soundOn = isOn ? 1 : 0;
		PlayerPrefs.SetInt("sound_on",soundOn);
	}
	public bool GetSoundOn(){
		return soundOn == 1 ? true : false;
	}
	private void OnMusicChange(bool isOn){
		musicOn = isOn ? 1 : 0;
		PlayerPrefs.SetInt("music_on",musicOn);
	}
	public bool GetMusicOn(){
		return musicOn == 1 ? true : false;
	}
	
	private void OnIAP(string itemId, bool purchased){
		// Stores each purchase flag under the product id itself as the PlayerPrefs key.
		PlayerPrefs.SetInt(itemId,purchased ? 1:0);
	}
	public bool GetIAP(string itemId){
		bool purchased = false;
		if(PlayerPrefs.HasKey(itemId)){
			purchased = PlayerPrefs.GetInt(itemId) == 1 ? true : false;
		}
		return purchased;
	}
}
