/*
 * Static event hub that lets game flow (home, start, continue, over, shop, bonus, help, exit,
 * resume) and value changes (score, coins, player colour, sound, purchases) reach any subscriber
 * without direct references. Each public static method raises its matching event after a null
 * check, because an event with no subscribers is null and invoking it would throw. Subscribers
 * attach in their own Awake and detach in OnDestroy. The component itself only sets frame pacing
 * in Awake and, in Start, enables immersive mode on Android and raises GameHome so every listener
 * begins in the home state.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// One parameterless delegate is shared by every flow-state event; when an event is raised, its
    /// listeners run synchronously in the order they subscribed.
    /// </summary>
    public delegate void GameState();
    public static event GameState OnGameHome;
    public static event GameState OnGameStart;
    public static event GameState OnGameOver;
    public static event GameState OnGameContinue;
    public static event GameState OnGameContinueCoin;
    public static event GameState OnGameContinueVideo;
    public static event GameState OnGameResult;
    public static event GameState OnGameShop;
    public static event GameState OnGameShop2;
    public static event GameState OnGameBonus;
    public static event GameState OnGameExit;
    public static event GameState OnGameResume;
    public static event GameState OnGameHelp;

    public delegate void LevelItemAction();
    public static event LevelItemAction OnLevelCoinCollect;

    public delegate void ScoreDataAction(int score);
    public static event ScoreDataAction OnBestScore;

    public delegate void CoinDataAction(int coin);
    public static event CoinDataAction OnTotalCoinSet;
    public static event CoinDataAction OnCurCoinSet;

    public delegate void PlayerColorAction(int i);
    public static event PlayerColorAction OnPlayerColorUpgrade;
    public static event PlayerColorAction OnPlayerColorSelect;

    public delegate void BonusCoinAction(int coin);
    public static event BonusCoinAction OnBonusCoin;

    public delegate void SoundAction(bool isOn);
    public static event SoundAction OnSoundChange;
    public static event SoundAction OnMusicChange;

    public delegate void IAPAction(string itemId, bool purchased);
    public static event IAPAction OnIAP;

    private void Awake()
    {
        // Unity ignores targetFrameRate while vSyncCount is nonzero, so vSync is turned off here
        // and rendering is capped at 60 frames per second.
        Application.targetFrameRate = 60;
        QualitySettings.vSyncCount = 0;
    }

	private void Start () 
	{
        if (Application.platform == RuntimePlatform.Android)
        {
            SA_Singleton<ImmersiveMode>.instance.EnableImmersiveMode();
        }

        // GameHome is raised in Start rather than Awake so that objects subscribing in their own
        // Awake are already attached when the first home reset goes out.
        GameHome();
	}

    public static void GameHome()
    {
        if (OnGameHome != null)
        {
            OnGameHome();
        }
    }

    public static void GameStart()
    {
        if (OnGameStart != null)
        {
            OnGameStart();
        }
    }

    public static void GameContinue()
    {
        if (OnGameContinue != null)
        {
            OnGameContinue();
        }
    }

    public static void GameContinueCoin()
    {
        if (OnGameContinueCoin != null)
        {
            OnGameContinueCoin();
        }
    }

    public static void GameContinueVideo()
    {
        if (OnGameContinueVideo != null)
        {
            OnGameContinueVideo();
        }
    }

    public static void GameResult()
    {
        if (OnGameResult != null)
        {
            OnGameResult();
        }
    }

    public static void GameOver()
    {
        if (OnGameOver != null)
        {
            OnGameOver();
        }
    }

    public static void GameShop()
    {
        if (OnGameShop != null)
        {
            OnGameShop();
        }
    }

    public static void GameShop2()
    {
        if (OnGameShop2 != null)
        {
            OnGameShop2();
        }
    }

    public static void GameBonus()
    {
        if (OnGameBonus != null)
        {
            OnGameBonus();
        }
    }

    public static void GameExit()
    {
        if (OnGameExit != null)
        {
            OnGameExit();
        }
    }
    
    public static void GameResume()
    {
        if (OnGameResume != null)
        {
            OnGameResume();
        }
    }

    public static void GameHelp()
    {
        if (OnGameHelp != null)
        {
            OnGameHelp();
        }
    }

    /// <summary>
    /// Raised by the player trigger scripts on contact with a gem-tagged object; GameManager
    /// answers with a pickup effect and sound.
    /// </summary>
    public static void LevelCoinCollect()
    {
        if (OnLevelCoinCollect != null)
        {
            OnLevelCoinCollect();
        }
    }

    /// <summary>
    /// Values are passed through unchanged; this class stores no score, coin or colour state, so
    /// each listener must keep its own copy.
    /// </summary>
    public static void BestScore(int score)
    {
        if (OnBestScore != null)
        {
            OnBestScore(score);
        }
    }

    public static void TotalCoinSet(int coin)
    {
        if (OnTotalCoinSet != null)
        {
            OnTotalCoinSet(coin);
        }
    }

    public static void CurCoinSet(int coin)
    {
        if (OnCurCoinSet != null)
        {
            OnCurCoinSet(coin);
        }
    }

    public static void PlayerColorUpgrade(int i)
    {
        if (OnPlayerColorUpgrade != null)
        {
            OnPlayerColorUpgrade(i);
        }
    }

    public static void PlayerColorSelect(int i)
    {
        if (OnPlayerColorSelect != null)
        {
            OnPlayerColorSelect(i);
        }
    }

    public static void BonusCoin(int coin)
    {
        if (OnBonusCoin != null)
        {
            OnBonusCoin(coin);
        }
    }

    public static void SoundChange(bool isOn)
    {
        if (OnSoundChange != null)
        {
            OnSoundChange(isOn);
        }
    }

    public static void MusicChange(bool isOn)
    {
        if (OnMusicChange != null)
        {
            OnMusicChange(isOn);
        }
    }

    /// <summary>
    /// Carries the item id and a purchased flag as given; the hub makes no decision about the
    /// purchase itself.
    /// </summary>
    public static void IAP(string itemId, bool purchased)
    {
        if (OnIAP != null)
        {
            OnIAP(itemId, purchased);
        }
    }
}
