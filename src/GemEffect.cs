/*
 * Returns a finished gem particle effect to the pool under the "gem_effect" key once its particles
 * have all died.
 */
using UnityEngine;

public class GemEffect : MonoBehaviour 
{
    public const string Type = "gem_effect";

	private ParticleSystem ps;
	
	public void Start()
	{
		ps = GetComponent <ParticleSystem> ();
	}

	public void Update()
	{
		if (ps && !ps.IsAlive())
		{
			ObjectPoolManager.Instance.Despawn (Type, gameObject);
		}
	}
}
