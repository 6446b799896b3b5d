/*
 * Shakes the camera on game over by tweening a small local rotation about the x axis with a shake
 * ease, repeated four times.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour 
{
    private void Awake()
    {
        GameController.OnGameOver += OnGameOver;
    }

    private void OnDestroy()
    {
        GameController.OnGameOver -= OnGameOver;
    }

    private void OnGameOver()
    {
        LeanTween.rotateAroundLocal(gameObject, Vector3.right, 0.5f, 0.12f).setEase(LeanTweenType.easeShake).setLoopClamp().setRepeat(4);
    }
}
