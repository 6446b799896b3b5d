/*
 * Shows the end-of-round results: OnGameResult activates the panel, keeps it below the screen and
 * schedules InitData at 0.2 s and the slide-in at 0.7 s. InitData adds the round's coins to the
 * total and counts score, best score and coins up from zero over 0.8 s after a 0.6 s delay, then
 * checks for a score bonus. Retry, Close and Escape slide the panel down and request home. The
 * home and continue events hide the panel at once unless an animation is running.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultPanel : MonoBehaviour {

    public RectTransform mainPanel;
    public Text bestscoreText;
    public Text scoreText;
    public Text coinText;
    public Button retryButton;
    public Button shareButton;
    public Button fbButton;
    public Button twitterButton;
    public Button moreButton;
    public Button closeButton;
    public Text retryText;
    public Text moreText;

    AudioSource sound;
    bool isTransition;
    /// <summary>
    /// Localized labels cached by InitData so the per-frame count-up callbacks need not look them
    /// up again.
    /// </summary>
    string scoreStr;
    string bestscoreStr;


    void Awake () {
        // May be null; PlayLevelUpSound checks for that before playing.
        sound = GetComponent<AudioSource>();
        retryButton.onClick.AddListener(() =>
        {
            Retry();
        });
        shareButton.onClick.AddListener(() =>
        {
            Share();
        });
        fbButton.onClick.AddListener(() =>
        {
            Fb();
        });
        twitterButton.onClick.AddListener(() =>
        {
            Twitter();
        });
        moreButton.onClick.AddListener(() =>
        {
            More();
        });
        closeButton.onClick.AddListener(() =>
        {
            Close();
        });

        // Subscribed in Awake so OnGameResult can reactivate an inactive panel; removed in
        // OnDestroy because these events are static.
        GameController.OnGameHome += OnGameHome;
        GameController.OnGameContinue += OnGameContinue;
        GameController.OnGameResult += OnGameResult;
    }

    private void OnDestroy()
    {
        retryButton.onClick.RemoveAllListeners();
        shareButton.onClick.RemoveAllListeners();
        fbButton.onClick.RemoveAllListeners();
        twitterButton.onClick.RemoveAllListeners();
        moreButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();

        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameContinue -= OnGameContinue;
        GameController.OnGameResult -= OnGameResult;
    }

    void Update () {
        if (Input.GetKeyDown(KeyCode.Escape) && !isTransition)
        {
            Close();
        }
    }

    void InitData(){
        bestscoreStr = Localization.Instance.GetText("best_score");
        scoreStr = Localization.Instance.GetText("score");


        // Adds the round's coins to the stored total every time the results show; for example, 200
        // plus 15 sets 215.
        GameController.TotalCoinSet(GameData.Instance.GetTotalCoin() + GameData.Instance.GetCurCoin());

        // Counters start 0.8 s after OnGameResult (the 0.2 s Invoke plus the 0.6 s delay), just
        // after the 0.7 s slide-in begins, and end at 1.6 s; only the score tween triggers
        // CheckBonusScore.
        LeanTween.value(gameObject, UpdateScore, 0, GameData.Instance.GetCurScore(), 0.8f).setDelay(0.6f).setOnComplete(CheckBonusScore);
        LeanTween.value(gameObject, UpdateBestScore, 0, GameData.Instance.GetBestScore(), 0.8f).setDelay(0.6f);
        LeanTween.value(gameObject, UpdateCoin, 0, GameData.Instance.GetCurCoin(), 0.8f).setDelay(0.6f);

        // Writes the zero labels now, before the delayed tweens begin overwriting them.
        UpdateText();
    }

    void CheckBonusScore()
    {
        // Only score bonuses are granted here, when unclaimed and the current score reaches
        // requiredScore, e.g. 150 against 100 pays data.coin.
        if(GameData.Instance.CheckBonus() && !GameData.Instance.isBonusClaimed()){
            BonusData data = GameData.Instance.GetBonusData();
            if(data.type == GameData.BONUS_SCORE && GameData.Instance.GetCurScore() >= data.requiredScore){
                GameController.BonusCoin(data.coin);
            }
        }
    }

    void PlayLevelUpSound(){
        if(sound != null && GameData.Instance.GetSoundOn()){
            sound.Play();
        }
    }

    void UpdateText(){
        coinText.text = " + 0";
        bestscoreText.text = Localization.Instance.GetText("best_score") + ": 0" ;
        scoreText.text = Localization.Instance.GetText("score") + ": 0" ;
        moreText.text = Localization.Instance.GetText("more");
        retryText.text = Localization.Instance.GetText("retry");
    }

    void UpdateScore(float value){
        // The tween value is a float and the cast truncates, so 37.8 shows as 37.
        scoreText.text =scoreStr +  ": " + ((int)value).ToString();
    }

    void UpdateBestScore(float value){
        bestscoreText.text = bestscoreStr + ": " + ((int)value).ToString();
    }

    void UpdateCoin(float value){
        coinText.text = " + " + ((int)value).ToString();
    }
    void OnTransInStart(){
        isTransition = true;
        EnableButtons(false);
        // Slides up from 1200 units below to rest at 0 in 0.4 s; OnTransInEnd then unlocks the
        // buttons.
        mainPanel.anchoredPosition = new Vector2(0, -1200);
        LeanTween.move(mainPanel, new Vector2(0, 0), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnTransInEnd);
    }
    void OnTransInEnd () {
        isTransition = false;
        EnableButtons(true);
    }

    void OnTransOutStart(){
        isTransition = true;
        EnableButtons(false);
        mainPanel.anchoredPosition = new Vector2(0, 0);
        LeanTween.move(mainPanel, new Vector2(0, -1200), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnTransOutEnd);
    }
    void OnTransOutEnd(){
        isTransition = false;
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    void OnGameHome(){
        // Skipped during a slide, so a running slide-out can finish and OnTransOutEnd hides the
        // panel.
        if (gameObject.activeSelf && !isTransition)
        {
            gameObject.SetActive(false);
        }
    }

    void OnGameContinue(){
        if (gameObject.activeSelf && !isTransition)
        {
            gameObject.SetActive(false);
        }
    }

    void OnGameResult() {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        // Set before the 0.7 s wait so Escape and the home and continue events are ignored until
        // the slide-in ends.
        isTransition = true;
        mainPanel.anchoredPosition = new Vector2(0, -1200);
        Invoke("InitData", 0.2f);
        Invoke("OnTransInStart", 0.7f);
    }

    void EnableButtons(bool enabled){
        retryButton.enabled = enabled;
        shareButton.enabled = enabled;
        fbButton.enabled = enabled;
        twitterButton.enabled = enabled;
        moreButton.enabled = enabled;
        closeButton.enabled = enabled;
    }

    void Retry(){
        OnTransOutStart();
        // If GameHome raises OnGameHome, this panel's handler skips because isTransition is
        // already set, leaving the hide to OnTransOutEnd.
        GameController.GameHome();
    }

    void Home(){
        OnTransOutStart();
        GameController.GameHome();
    }

    void Fb(){
        Application.OpenURL("https://www.facebook.com/000000000000000");
    }

    void Twitter(){
        Application.OpenURL("https://twitter.com/example_studio");
    }

    void Share()
    {
        string storeLink = string.Empty;
        // On platforms other than Android and iPhone, storeLink stays empty and the message is the
        // share2 text plus a trailing space.
        if (Application.platform == RuntimePlatform.Android)
        {
            storeLink = "https://play.google.com/store/apps/details?id=com.example.game.cube";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            storeLink = "https://itunes.apple.com/app/id0000000000";
        }

        string myMessage = Localization.Instance.GetText("share2") + " " + storeLink;
        UM_ShareUtility.ShareMedia(Localization.Instance.GetText("share"), myMessage);
    }

    void More(){
        // Other platforms open nothing.
        if(Application.platform == RuntimePlatform.Android){
            Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");
        }else if(Application.platform == RuntimePlatform.IPhonePlayer){
            Application.OpenURL("https://itunes.apple.com/developer/example-studio/id000000000");
        }
    }

    void Close() {
        // The close button and Escape both end up here, so they behave exactly like Retry.
        Home();
    }
}
