/*
 * Drives the home screen: Awake wires every button and toggle to handlers and subscribes to
 * GameController's static home, bonus, exit and resume events. OnGameHome reactivates the panel
 * and plays an intro of LeanTween moves and scales. When the start button's tween ends,
 * OnTransInEnd checks for a new bonus before unlocking input. Start, shop and shop2 play the
 * reverse outro and pass the method to run once it finishes. isTransition and isPopup gate input:
 * both block Escape, and the bonus, exit and resume events are ignored while an animation runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomePanel : MonoBehaviour {

    public Text bestscoreText;
    public Image logo;
    public Button startButton;
    public RectTransform buttonPanel;
    public Toggle soundToggle;
    public Toggle musicToggle;
    public Button shopButton;
    public Button shop2Button;
    public Button leaderboardButton;
    public Button bonusButton;
    public GameObject helpPanel;
    public Button helpCloseButton;

    /// <summary>
    /// True from the start of an intro or outro until its end callback; while set, Escape and the
    /// bonus, exit and resume events are ignored.
    /// </summary>
    private bool isTransition;
    /// <summary>
    /// Set by the bonus and exit events and cleared by resume; while true, Escape does nothing.
    /// </summary>
    private bool isPopup;
    private bool isStart;

    // Use this for initialization
    void Awake () {
        GameData.Instance.GetNotification();
        helpPanel.SetActive(false);

        startButton.onClick.AddListener(() =>
        {
            StartGame();
        });

        soundToggle.onValueChanged.AddListener((bool status) =>
        {
            ChangeSound(status);
        });
        musicToggle.onValueChanged.AddListener((bool status) =>
        {
            ChangeMusic(status);
        });

        // The listeners are added first, so assigning isOn from the saved setting calls
        // ChangeSound or ChangeMusic whenever it differs from the toggle's current state, because
        // Unity's Toggle raises onValueChanged on such a change.
        if(GameData.Instance.GetSoundOn()){
            soundToggle.isOn = true;
        }else{
            soundToggle.isOn = false;
        }

        if(GameData.Instance.GetMusicOn()){
            musicToggle.isOn = true;
        }else{
            musicToggle.isOn = false;
        }

        shopButton.onClick.AddListener(() =>
        {
            Shop();
        });
        shop2Button.onClick.AddListener(() =>
        {
            Shop2();
        });
        leaderboardButton.onClick.AddListener(() =>
        {
            Leaderboard();
        });
        bonusButton.onClick.AddListener(() =>
        {
            Bonus();
        });
        helpCloseButton.onClick.AddListener(() =>
        {
            HelpClose();
        });

        // Subscribing in Awake rather than OnEnable keeps these handlers live while the panel is
        // inactive, which is how OnGameHome can reactivate it.
        GameController.OnGameHome += OnGameHome;
        GameController.OnGameBonus += OnGameBonus;
        GameController.OnGameExit += OnGameExit;
        GameController.OnGameResume += OnGameResume;
    }

    private void OnDestroy()
    {
        startButton.onClick.RemoveAllListeners();
        soundToggle.onValueChanged.RemoveAllListeners();
        musicToggle.onValueChanged.RemoveAllListeners();
        shopButton.onClick.RemoveAllListeners();
        shop2Button.onClick.RemoveAllListeners();
        leaderboardButton.onClick.RemoveAllListeners();
        bonusButton.onClick.RemoveAllListeners();
        helpCloseButton.onClick.RemoveAllListeners();

        // These events are static, so without these removals they would keep calling into the
        // destroyed panel.
        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameBonus -= OnGameBonus;
        GameController.OnGameExit -= OnGameExit;
        GameController.OnGameResume -= OnGameResume;
        // Also drops a pending connect callback that Leaderboard may have added.
        UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
    }

    void Start(){
        UpdateText();
        if (!isStart)
        {
            // Invoke finds TrackGameStart by name, so renaming that method stops it being called
            // without any compile error.
            Invoke("TrackGameStart", 1f);
        }
    }

    void TrackGameStart()
    {
        isStart = true;
    }

    void Update () {
        if (Input.GetKeyDown(KeyCode.Escape) && !isTransition && !isPopup)
        {
            // Escape requests an exit only when no animation or popup is active; once the
            // OnGameExit event arrives, isPopup blocks further presses until resume.
            GameController.GameExit();
        }

    }

    private void SimulateTouch()
    {

    }

    void UpdateText(){
        // Example: a best score of 42 gives the localized best_score text followed by ": 42".
        bestscoreText.text = Localization.Instance.GetText("best_score") + ": " + GameData.Instance.GetBestScore().ToString();
    }

    void OnTransInStart(){
        isTransition = true;
        // Input stays off for the whole intro and is restored by CheckBonus.
        EnableButtons(false);

        RectTransform logoRect = logo.GetComponent<RectTransform>();
        logoRect.anchoredPosition = new Vector2(0, 200);
        LeanTween.move(logoRect, new Vector2(0, -200), 0.4f).setEase(LeanTweenType.easeOutQuad);

        RectTransform startRect = startButton.GetComponent<RectTransform>();
        startRect.localScale = new Vector3(0,0,0);
        Color color = startButton.image.color;
        color.a = 0;
        startButton.image.color = color;
        // The start button grows from zero scale over 0.6 s, the longest tween here, so
        // OnTransInEnd runs after the 0.4 s logo and panel moves and the 0.2 s score move have
        // finished.
        LeanTween.scale(startRect, new Vector3(1, 1, 1), 0.6f).setEase(LeanTweenType.easeOutElastic).setOnComplete(OnTransInEnd);
        LeanTween.alpha(startRect, 1, 0.6f).setEase(LeanTweenType.easeOutElastic);


        buttonPanel.anchoredPosition = new Vector2(0, -200);
        LeanTween.move(buttonPanel, new Vector2(0, 120), 0.4f).setEase(LeanTweenType.easeOutQuad);

        RectTransform bestScoreRect = bestscoreText.GetComponent<RectTransform>();
        bestScoreRect.anchoredPosition = new Vector2(0, -100);
        LeanTween.move(bestScoreRect, new Vector2(0, 20), 0.2f).setEase(LeanTweenType.easeOutQuad);
    }
    void OnTransInEnd(){
        // Cleared before CheckBonus so an OnGameBonus raised from here passes its isTransition
        // guard and locks input.
        isTransition = false;
        // Pulses the start button's alpha toward 0.6 and back every 0.8 s until an outro cancels
        // it.
        LeanTween.alpha(startButton.GetComponent<RectTransform>(), 0.6f, 0.8f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong();
        CheckBonus();
    }

    private void CheckBonus(){
        // With a new bonus, input stays disabled and is left to the bonus flow; otherwise the
        // buttons are unlocked.
        if (GameData.Instance.CheckNewBonus())
        {
            GameController.GameBonus();
        }else{
            EnableButtons(true);
        }
    }

    /// <summary>
    /// Reverse of the intro. completeAction is hooked to both the start-button scale and the
    /// button-panel move, each 0.4 s, so it may run more than once; OnTransOutEnd's activeSelf
    /// check tolerates that.
    /// </summary>
    void OnTransOutStart(System.Action completeAction){
        isTransition = true;
        EnableButtons(false);

        RectTransform logoRect = logo.GetComponent<RectTransform>();
        logoRect.anchoredPosition = new Vector2(0, -200);
        LeanTween.move(logoRect, new Vector2(0, 200), 0.4f).setEase(LeanTweenType.easeOutQuad);

        RectTransform startRect = startButton.GetComponent<RectTransform>();
        startRect.localScale = new Vector3(1, 1, 1);
        LeanTween.scale(startRect, new Vector3(0, 0, 0), 0.4f).setEase(LeanTweenType.easeOutElastic).setOnComplete(completeAction);
        LeanTween.alpha(startRect, 0, 0.4f).setEase(LeanTweenType.easeOutElastic);


        buttonPanel.anchoredPosition = new Vector2(0, 120);
        LeanTween.move(buttonPanel, new Vector2(0, -200), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(completeAction);

        RectTransform bestScoreRect = bestscoreText.GetComponent<RectTransform>();
        bestScoreRect.anchoredPosition = new Vector2(0, 20);
        LeanTween.move(bestScoreRect, new Vector2(0, -100), 0.2f).setEase(LeanTweenType.easeOutQuad);
    }
    void OnTransOutEnd(){
        isTransition = false;
        // Stops the ping-pong alpha loop started by OnTransInEnd.
        LeanTween.cancel(startButton.gameObject);
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    void OnTransOutEndHelp()
    {
        isTransition = false;
        LeanTween.cancel(startButton.gameObject);
        // Leaves the home panel active under the help overlay; GameStart is deferred until
        // HelpClose.
        helpPanel.SetActive(true);
        GameController.GameHelp();
    }

    void OnGameHome() {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        UpdateText();
        OnTransInStart();
    }

    void OnGameBonus() {
        // Events that arrive during an intro or outro are ignored, so they cannot change the input
        // state that the animation controls.
        if (isTransition)
        {
            return;
        }

        EnableButtons(false);
        isPopup = true;
    }

    void OnGameResume(){
        if (isTransition)
        {
            return;
        }

        EnableButtons(true);
        isPopup = false;
    }

    void OnGameExit() {
        if (isTransition)
        {
            return;
        }

        EnableButtons(false);
        isPopup = true;
    }


    void EnableButtons(bool enabled){
        // Disabling the Button and Toggle components stops them reacting to clicks while they stay
        // visible; helpCloseButton is not in this list, so it stays clickable.
        startButton.enabled = enabled;

        musicToggle.enabled = enabled;
        soundToggle.enabled = enabled;
        shopButton.enabled = enabled;
        shop2Button.enabled = enabled;
        leaderboardButton.enabled = enabled;
        bonusButton.enabled = enabled;
    }

    void StartGame(){
        // A ShowHelp value of 0 routes through the help overlay and leaves GameStart to HelpClose;
        // any other value starts the game at once while the outro plays.
        if (GameData.Instance.GetShowHelp() == 0)
        {
            OnTransOutStart(OnTransOutEndHelp);
        }
        else
        {
            OnTransOutStart(OnTransOutEnd);
            GameController.GameStart();
        }
    }
    void HelpClose()
    {
        // Hides both panels immediately, with no outro.
        helpPanel.SetActive(false);
        gameObject.SetActive(false);
        GameController.GameStart();
    }

    void ChangeSound(bool isOn){
        GameController.SoundChange(isOn);
    }

    void ChangeMusic(bool isOn){
        GameController.MusicChange(isOn);
    }

    void Shop(){
        // Shop and Shop2 start the outro and hand over to the shop in the same frame.
        OnTransOutStart(OnTransOutEnd);
        GameController.GameShop();
    }

    void Shop2()
    {
        OnTransOutStart(OnTransOutEnd);
        GameController.GameShop2();
    }

    void Bonus()
    {
        // No outro here: the panel stays shown, and OnGameBonus, if raised, locks its buttons.
        GameController.GameBonus();
    }

    void Share(){
        Application.OpenURL("https://www.facebook.com/000000000000000");
    }

    void Leaderboard(){
        // When connected, the best score is submitted before the leaderboard opens; otherwise a
        // connection is started first and OnPlayerConnected does both.
        if(SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED){
            SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore(GameData.LEADBOARD_ID, GameData.Instance.GetBestScore());
            SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI(GameData.LEADBOARD_ID);
        }else{
            // Removing before adding stops repeated taps while disconnected from stacking
            // duplicate handlers.
            UM_GameServiceManager.OnPlayerConnected   -= OnPlayerConnected;
            UM_GameServiceManager.OnPlayerConnected   += OnPlayerConnected;
            SA_Singleton<UM_GameServiceManager>.Instance.Connect();
        }
    }

    void OnPlayerConnected() {
        // Unsubscribes itself so each connection opens the leaderboard once.
        UM_GameServiceManager.OnPlayerConnected  -= OnPlayerConnected;
        Debug.Log("Player Connected");
        SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore(GameData.LEADBOARD_ID, GameData.Instance.GetBestScore());
        SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI(GameData.LEADBOARD_ID);
    }

    void OnPlayerDisconnected() {
        Debug.Log("Player Disconnected");
    }

}
