/*
 * Runs the in-game score and coin count for one run, then decides what follows a game over. While
 * in PLAY, the score increases on a fixed timer and coins count up from OnLevelCoinCollect.
 * OnGameOver reports both to GameController and chooses between a coin continue, a video continue
 * and the result screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePanel : MonoBehaviour
{
    public enum State { IDLE, PLAY };

    private State state;

    public GameObject scoreGO;
    public Text scoreText;
    private int score;
    private int scoreExtra;
    private int coin;
    private float currTime;
    /// <summary>
    /// Set when the run has been continued once. It is cleared only in OnGameHome, and while it is
    /// set any game over goes straight to the result.
    /// </summary>
    private bool isContinued;
    private float timeToUpdateScore = 0.25f;

    private void Awake()
    {
        GameController.OnGameHome += OnGameHome;
        GameController.OnGameStart += OnGameStart;
        GameController.OnGameContinue += OnGameContinue;
        GameController.OnGameOver += OnGameOver;
        GameController.OnLevelCoinCollect += OnLevelCoinCollect;
    }

    private void OnDestroy()
    {
        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameStart -= OnGameStart;
        GameController.OnGameContinue -= OnGameContinue;
        GameController.OnGameOver -= OnGameOver;
        GameController.OnLevelCoinCollect -= OnLevelCoinCollect;
    }

    private void Update()
    {
        if (state != State.PLAY)
        {
            return;
        }

        currTime += Time.deltaTime;

        // One point per 0.25 s, so four points per second of play.
        if (currTime >= timeToUpdateScore)
        {
            currTime = 0f;
            score++;
            setScore(score);
        }
    }

    private void OnGameHome()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }

        currTime = 0f;
        score = 0;
		coin = 0;

        setScore(score);
        isContinued = false;
        state = State.IDLE;
    }

    private void OnGameStart()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        currTime = 0f;
        score = 0;
        coin = 0;

        setScore(score);
        state = State.PLAY;
    }

    private void OnGameContinue()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // Score and coin are not reset here, so a continued run keeps its earlier totals.
        isContinued = true;
        state = State.PLAY;
    }

    private void OnGameOver()
    {
        state = State.IDLE;

        int totalCoin = GameData.Instance.GetTotalCoin();
        int continueCoin = GameData.Instance.GetContinueCoin();

        GameController.BestScore(score);
        GameController.CurCoinSet(coin);

        if (isContinued)
        {
            GameController.GameResult();
        }
        else
        {
            // A continue is offered only when the score exceeds the threshold. For example, with
            // score 50, scoreExtra 0 and threshold 30, 50 - 0 > 30 offers a continue. Then a total
            // of 100 coins against a price of 50 picks the coin option, while 40 coins would pick
            // the video option.
            if (score - scoreExtra > GameData.Instance.GetContinueScore())
            {
                if (totalCoin >= continueCoin)
                {
                    GameController.GameContinueCoin();
                }
                else
                {
                    GameController.GameContinueVideo();
                }
            }
            else
            {
                GameController.GameResult();
            }
        }
    }

    private void OnLevelCoinCollect()
    {
        coin++;
    }

    private void setScore(int score)
    {
        scoreText.text = score.ToString();
    }
}
