/*
 * Pooled particle effect that returns itself to the pool once its particle system is no longer
 * alive.
 */
using UnityEngine;

public class PlayerExplosion : MonoBehaviour 
{
    public const string Type = "player_explosion";

	private ParticleSystem ps;
	
	public void Start()
	{
		ps = GetComponent <ParticleSystem> ();
	}

	public void Update()
	{
		// ps is unset until Start runs, so the check prevents an early despawn.
		if (ps && !ps.IsAlive())
		{
			ObjectPoolManager.Instance.Despawn (Type, gameObject);
		}
	}
}
