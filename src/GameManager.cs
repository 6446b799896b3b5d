/*
 * Runs the core play loop in response to GameController flow events: it resets run state, shows or
 * hides the player, and starts the Spawn coroutine, which pulls obstacles and sometimes gems from
 * object pools at the spawn point. Update raises difficulty with play time and steps the wall tint
 * every ten seconds, while FixedUpdate scrolls the wall texture and spins the wall parent while a
 * touch is held. Touch handlers only set the rotation flag and direction, and both they and Update
 * do nothing while isGameOver is true. Spawned pieces read obstacleSpeed from this component each
 * physics step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HedgehogTeam.EasyTouch;

public class GameManager : MonoBehaviour 
{
    /// <summary>
    /// Public, but Init and every play-time Update overwrite it, so an Inspector value only lasts
    /// until the first reset.
    /// </summary>
    public float scrollSpeed = 3f;
    
    /// <summary>
    /// Read each physics step by LevelObstacle at full value and by LevelGem at three quarters.
    /// </summary>
    public float obstacleSpeed = 30f;
    
    public float maxWaitBetweenObstacles = 2f;
    
    public GameObject levelObstacle;
    public GameObject levelGem;
    public GameObject playerExplosion;
	public GameObject gemEffect;

    public Transform player;
    public Transform wallParent;
    public Transform spawnPoint;
    public Material wallMaterial;

    /// <summary>
    /// Accumulated UV offset for the wall texture; it becomes more negative as the wall scrolls and
    /// Init resets it to zero.
    /// </summary>
    private Vector2 wallMaterialPos = new Vector2();

    /// <summary>
    /// Starts true, so touches and difficulty updates do nothing until a start or continue event
    /// clears it.
    /// </summary>
    private bool isGameOver = true;

    /// <summary>
    /// +1 turns left and -1 turns right; FixedUpdate multiplies it into the rotation angle.
    /// </summary>
    private int direction = 1;

    private float rotateSpeed = 200f;

    private Vector3 gravity = new Vector3(0, -30, 0);

    private AudioSource sound;
    public AudioClip soundLost;
    public AudioClip soundCoin;

    /// <summary>
    /// Seven wall tints that Update steps through in order from 0 to 6 and then back to 0.
    /// </summary>
    Color bgColor0 = new Color32(0, 120, 100, 255);
    Color bgColor1 = new Color32(0, 120, 0, 255);
    Color bgColor2 = new Color32(100, 120, 0, 255);
    Color bgColor3 = new Color32(120, 90, 0, 255);
    Color bgColor4 = new Color32(120, 10, 10, 255);
    Color bgColor5 = new Color32(120, 0, 100, 255);
    Color bgColor6 = new Color32(0, 90, 120, 255);

    /// <summary>
    /// Play time since the last Init; a continue does not reset it, so difficulty carries over.
    /// </summary>
    private float currTime = 0;
    private float speedFactor;

    private bool doRotate = false;

    /// <summary>
    /// colorTime and the seven flags schedule one tween at each ten-second mark of an 80-second
    /// cycle.
    /// </summary>
    private float colorTime = 0f;
    private bool changedColor0 = false;
    private bool changedColor1 = false;
    private bool changedColor2 = false;
    private bool changedColor3 = false;
    private bool changedColor4 = false;
    private bool changedColor5 = false;
    private bool changedColor6 = false;
	
	private void Awake() 
    {
        // Set globally so every rigidbody in the scene falls at this rate.
        Physics.gravity = gravity;

        sound = GetComponent<AudioSource>();

        // Subscribing in Awake means this object is attached before GameController's Start raises
        // the first GameHome.
        GameController.OnGameHome += OnGameHome;
        GameController.OnGameStart += OnGameStart;
        GameController.OnGameContinue += OnGameContinue;
        GameController.OnGameOver += OnGameOver;
        GameController.OnLevelCoinCollect += OnLevelCoinCollect;

        EasyTouch.On_TouchDown += On_TouchDown;
        EasyTouch.On_TouchUp += On_TouchUp;
	}

    void Start () 
	{
        // Each pool is keyed by the Type constant of the class that later despawns into it, so the
        // spawn and despawn keys must match.
        ObjectPool playerExplosionPool = new ObjectPool(playerExplosion, 1, (GameObject go) => {});
        ObjectPoolManager.Instance.CreatePool(PlayerExplosion.Type, playerExplosionPool);

		ObjectPool gemEffectPool = new ObjectPool(gemEffect, 1, (GameObject go) => {});
        ObjectPoolManager.Instance.CreatePool(GemEffect.Type, gemEffectPool);

        ObjectPool levelObstaclePool = new ObjectPool(levelObstacle, 2, (GameObject go) => {});
        ObjectPoolManager.Instance.CreatePool(LevelObstacle.Type, levelObstaclePool);

        ObjectPool levelGemPool = new ObjectPool(levelGem, 2, (GameObject go) => {});
        ObjectPoolManager.Instance.CreatePool(LevelGem.Type, levelGemPool);
	}

    /// <summary>
    /// Static events keep references to this object, so unsubscribing here stops calls into a
    /// destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameStart -= OnGameStart;
        GameController.OnGameContinue -= OnGameContinue;
        GameController.OnGameOver -= OnGameOver;
        GameController.OnLevelCoinCollect -= OnLevelCoinCollect;
        
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }

    /// <summary>
    /// Resets difficulty and the colour cycle to the start of a run; the scroll speed of 2 matches
    /// what Update computes at time zero.
    /// </summary>
    private void Init()
    {
        currTime = 0;
        scrollSpeed = 2f;
        obstacleSpeed = 30f;
        maxWaitBetweenObstacles = 2f;

        wallMaterialPos = new Vector2();

        colorTime = 0f;
        changedColor0 = false;
        changedColor1 = false;
        changedColor2 = false;
        changedColor3 = false;
        changedColor4 = false;
        changedColor5 = false;
        changedColor6 = false;

        wallMaterial.SetColor("_Color", bgColor0);
        wallParent.rotation = Quaternion.identity;
        
        // The player tint is read again from GameData on every reset.
        player.GetComponent<Renderer>().material.SetColor("_Color", GameData.Instance.GetPlayerColor());
    }

    private void InitPlayer()
    {
        player.gameObject.SetActive(true);
        player.GetComponentInChildren<Rigidbody>().velocity = Vector3.zero;
        player.localPosition = new Vector3(0, -2.5f, 0);
    }

    /// <summary>
    /// isGameOver stays true on the home screen, so the player stays hidden and input is ignored;
    /// pooled obstacles and gems despawn themselves on the same event.
    /// </summary>
    private void OnGameHome()
    {
        Init();
        isGameOver = true;

        player.gameObject.SetActive(false);
    }

    private void OnGameStart()
    {
        Init();
        isGameOver = false;

        player.gameObject.SetActive(true);
        // Clearing the velocity stops fall speed from a previous run from carrying into the new
        // one.
        player.GetComponentInChildren<Rigidbody>().velocity = Vector3.zero;
        player.localPosition = new Vector3(0, -2.5f, 0);

        StartCoroutine(Spawn());
    }

    /// <summary>
    /// Continue skips Init, so play time, speeds and the colour cycle resume where the run ended;
    /// obstacles and gems still on screen despawn themselves on this event.
    /// </summary>
    private void OnGameContinue()
    {
        isGameOver = false;

        player.gameObject.SetActive(true);
        player.GetComponentInChildren<Rigidbody>().velocity = Vector3.zero;
        player.localPosition = new Vector3(0, -2.5f, 0);
        
        StartCoroutine(Spawn());
    }

    private void OnGameOver()
    {
        isGameOver = true;
        StopAllCoroutines();
        player.gameObject.SetActive(false);
        
        // A deactivated object keeps its transform, so the explosion appears 2 units above the
        // point where the player stopped.
        Vector3 position = player.transform.position;
		position.y += 2f;
        ObjectPoolManager.Instance.Spawn(PlayerExplosion.Type, position);

        // sound is null if this object has no AudioSource; whether sound is on comes from
        // GameData.
        if (sound != null && GameData.Instance.GetSoundOn())
        {
            sound.PlayOneShot(soundLost);
        }
    }

    private void OnLevelCoinCollect()
    {
        Vector3 position = player.transform.position;
		position.y += 2f;
        ObjectPoolManager.Instance.Spawn(GemEffect.Type, position);

        if (sound != null && GameData.Instance.GetSoundOn())
        {
            sound.PlayOneShot(soundCoin);
        }
    }
    
    void On_TouchDown (Gesture gesture) 
    {
        if (isGameOver)
        {
            return;
        }
        
        // Screen.width / 2 is integer division: for a width of 1081 the split is at 540, so x 541
        // turns right and x 540 turns left.
        if (gesture.position.x > Screen.width / 2)
        {
            TurnRight();
        }
        else
        {
            TurnLeft();
        }
    }

    /// <summary>
    /// A touch-up event stops rotation without checking which touch started it.
    /// </summary>
    void On_TouchUp (Gesture gesture) 
    {
        if (isGameOver)
        {
            return;
        }
        
        StopRotate();
    }
	
	/// <summary>
	/// Scratch reference to the most recent spawn; the gem spawn overwrites the obstacle reference.
	/// </summary>
	GameObject go;
	/// <summary>
	/// Runs until game over, which stops it, so a continue starts the only loop.
	/// </summary>
	IEnumerator Spawn()
	{
		while (true)
		{
			go = ObjectPoolManager.Instance.Spawn(LevelObstacle.Type, spawnPoint.position);
			// The piece is parented to the spawn point with identity local rotation so it moves in
			// the spawn point's space; pieces despawn once their local z passes -120.
			go.transform.parent = spawnPoint;
			go.transform.localRotation = Quaternion.identity;
			// SendMessage reaches the private Init on the obstacle, and currTime decides which
			// child layout it shows.
			go.SendMessage("Init", currTime);

            // The integer form of Random.Range excludes its upper bound, so a gem appears on half
            // of the waves.
            if (Random.Range(0, 2) == 0)
            {
                go = ObjectPoolManager.Instance.Spawn(LevelGem.Type, spawnPoint.position);
                go.transform.parent = spawnPoint;
                go.transform.localRotation = Quaternion.identity;
                go.SendMessage("Init");
            }

			// maxWaitBetweenObstacles is read again on each wave, so spacing tightens as Update
			// raises difficulty.
			yield return new WaitForSeconds (maxWaitBetweenObstacles);

            if (isGameOver)
            {
                break;
            }
			
			yield return 0;
		}
	}

    void Update()
    {
        if (isGameOver)
        {
            // Clearing rotation here stops a turn that was still held when the run ended.
            StopRotate();
            return;
        }

        currTime += Time.deltaTime;
        
        // Difficulty rises linearly: at 50 s speedFactor is 1.2, giving scroll 2.4, obstacle speed
        // 36 and a 1.67 s wait; at 250 s it reaches 2, where all three hit their limits of 4, 60
        // and 1.
        speedFactor = 1 + currTime / 250;
        scrollSpeed = 2f * speedFactor;
        obstacleSpeed = 30 * speedFactor;
        maxWaitBetweenObstacles = 2f / speedFactor;

        if (scrollSpeed >= 4f)
        {
            scrollSpeed = 4f;
        }

        if (obstacleSpeed >= 60f)
        {
            obstacleSpeed = 60;
        }
        
        if (maxWaitBetweenObstacles <= 1f)
        {
            maxWaitBetweenObstacles = 1f;
        }

        colorTime += Time.deltaTime;

        // Only one branch runs per frame and a flag stays set once used, so each mark fires its
        // tween once per cycle; at 25 s, flags 1 and 2 are set and the next branch waits for 30 s.
        if (colorTime > 10 && !changedColor1)
        {
            changedColor1 = true;
            // The tween calls updateColor for 0.6 s, easing from the current tint to the next.
            LeanTween.value(gameObject, updateColor, bgColor0, bgColor1, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 20 && !changedColor2)
        {
            changedColor2 = true;
            LeanTween.value(gameObject, updateColor, bgColor1, bgColor2, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 30 && !changedColor3)
        {
            changedColor3 = true;
            LeanTween.value(gameObject, updateColor, bgColor2, bgColor3, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 40 && !changedColor4)
        {
            changedColor4 = true;
            LeanTween.value(gameObject, updateColor, bgColor3, bgColor4, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 50 && !changedColor5)
        {
            changedColor5 = true;
            LeanTween.value(gameObject, updateColor, bgColor4, bgColor5, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 60 && !changedColor6)
        {
            changedColor6 = true;
            LeanTween.value(gameObject, updateColor, bgColor5, bgColor6, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 70 && !changedColor0)
        {
            changedColor0 = true;
            LeanTween.value(gameObject, updateColor, bgColor6, bgColor0, 0.6f).setEase(LeanTweenType.easeOutQuad);
        }
        else if (colorTime > 80)
        {
            colorTime = 0;
            changedColor0 = false;
            changedColor1 = false;
            changedColor2 = false;
            changedColor3 = false;
            changedColor4 = false;
            changedColor5 = false;
            changedColor6 = false;
        }
    }
    
    void FixedUpdate()
    {
        // This runs even while isGameOver is true, so the wall keeps scrolling on the home screen.
        wallMaterialPos.y -= scrollSpeed * Time.fixedDeltaTime;
        wallMaterial.SetTextureOffset ("_MainTex", wallMaterialPos);

        if (doRotate)
        {
            // Rotates about local z by direction × 200 × fixedDeltaTime, which is 4 degrees per
            // step when the step is 0.02 s.
            wallParent.Rotate(0, 0, direction * rotateSpeed * Time.fixedDeltaTime);
        }
    }

    void updateColor(Color color)
    {
        wallMaterial.SetColor("_Color", color);
    }

    private void TurnLeft()
    {
        doRotate = true;
        direction = 1;
    }

    private void TurnRight()
    {
        doRotate = true;
        direction = -1;
    }

    private void StopRotate()
    {
        doRotate = false;
    }

}
