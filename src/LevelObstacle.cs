/*
 * Moving obstacle piece whose Init, called from GameManager's Spawn, picks one child layout from
 * an index window that shifts toward higher indices as play time grows. Each physics step it moves
 * along its local -z at the manager's obstacleSpeed. It returns itself to the pool once past local
 * z -120, or when a home or continue event is raised.
 */
using UnityEngine;

public class LevelObstacle : MonoBehaviour 
{
	public const string Type = "level_obstacle";

    private GameManager gameManager;
    private int rand;

    private int total = 21;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();

        GameController.OnGameHome += OnGameHome;
        // Continue also despawns the obstacle, clearing the track before play resumes.
        GameController.OnGameContinue += OnGameHome;
    }

    private void OnDestroy()
    {
        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameContinue -= OnGameHome;
    }

    private void Init(float currTime)
    {
        // Windows change every 25 s: indices 0-7, then 0-11, 4-11, 4-15, 8-15, 8-20, and from 150
        // s on, 12-20; at 60 s, for example, a layout from 4 to 11 is chosen.
        if (currTime < 25f)
        {
            rand = Random.Range(0, 8);
        }
        else if (currTime < 50f)
        {
            rand = Random.Range(0, 12);
        }
        else if (currTime < 75f)
        {
            rand = Random.Range(4, 12);
        }
        else if (currTime < 100f)
        {
            rand = Random.Range(4, 16);
        }
        else if (currTime < 125f)
        {
            rand = Random.Range(8, 16);
        }
        else if (currTime < 150f)
        {
            // The upper bound is total, so the last child index is 20; the prefab needs at least
            // 21 children.
            rand = Random.Range(8, total);
        }
        else
        {
            rand = Random.Range(12, total);
        }

        // Every child is hidden, but all of its own children are switched back on, so any part
        // deactivated during an earlier use is visible again; after that, only the chosen layout
        // is shown.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);

            foreach (Transform grandchild in child)
            {
                grandchild.gameObject.SetActive(true);
            }
        }

        transform.GetChild(rand).gameObject.SetActive(true);
    }
	
	private void OnGameHome()
	{
        ObjectPoolManager.Instance.Despawn (Type, gameObject);
	}
	
	private void FixedUpdate()
	{
        transform.Translate(gameManager.obstacleSpeed * Vector3.back * Time.fixedDeltaTime);
		
		if (transform.localPosition.z < -120)
		{
            ObjectPoolManager.Instance.Despawn (Type, gameObject);
		}
	}
}
