/*
 * Moving gem piece: Init shows one random child model, FixedUpdate moves the gem along its local
 * -z at three quarters of the manager's obstacle speed, and the gem returns itself to the pool
 * once past local z -120 or when a home or continue event is raised.
 */
using UnityEngine;

public class LevelGem : MonoBehaviour 
{
    public const string Type = "level_gem";

    private GameManager gameManager;
    private int rand;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();

        GameController.OnGameHome += OnGameHome;
        GameController.OnGameContinue += OnGameHome;
    }

    private void OnDestroy()
    {
        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameContinue -= OnGameHome;
    }

    private void Init()
    {
        // The integer Range excludes childCount, so every child index from 0 to childCount-1 can
        // be picked.
        rand = Random.Range(0, transform.childCount);

        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }

        transform.GetChild(rand).gameObject.SetActive(true);
    }

    private void OnGameHome()
    {
        ObjectPoolManager.Instance.Despawn(Type, gameObject);
    }

    private void FixedUpdate()
    {
        transform.Translate(gameManager.obstacleSpeed * 0.75f * Vector3.back * Time.fixedDeltaTime);
        
        if (transform.localPosition.z < -120)
        {
            ObjectPoolManager.Instance.Despawn(Type, gameObject);
        }
    }
}
