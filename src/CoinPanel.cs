/*
 * Shows the player's total coin count on the home screen and hides it when a game starts. While
 * active, it re-reads the total from GameData every half second, so changes made elsewhere appear
 * without an event.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinPanel : MonoBehaviour
{
    public Text coinText;
    private int coin;
    private float currTime;
    private float timeToUpdate = 0.5f;

    private void Awake()
    {
        GameController.OnGameHome += OnGameHome;
        GameController.OnGameStart += OnGameStart;
    }

    private void OnDestroy()
    {
        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameStart -= OnGameStart;
    }

    /// <summary>
    /// Polling on a 0.5 s timer means a new total can take up to half a second to show.
    /// </summary>
    private void Update()
    {
        currTime += Time.deltaTime;

        if (currTime >= timeToUpdate)
        {
            currTime = 0;
            UpdateCoin();
        }
    }

    private void UpdateCoin()
    {
        coin = GameData.Instance.GetTotalCoin();
        coinText.text = " x " + coin;
    }

    private void OnGameHome()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // Refreshed at once on returning home so an old value is not shown until the first tick.
        UpdateCoin();
    }

    private void OnGameStart()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }
}
