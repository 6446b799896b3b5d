using UnityEngine;
using System.Collections.Generic;

public class ObjectPoolManager {
	
	private static ObjectPoolManager instance;
	private IDictionary<string,ObjectPool> pools = new Dictionary<string,ObjectPool>();
	
	public static ObjectPoolManager Instance{
		get{
			if(instance == null){
				instance = new ObjectPoolManager();
			}
			return instance;
		}
	}
	
	//a pool under a key already held is replaced, as when the scene loads again
	public void CreatePool(string key, ObjectPool pool){
		pools[key] = pool;
	}
	
	public GameObject Spawn(string key, Vector3 position){
		return pools[key].Spawn(position);
	}
	
	public void Despawn(string key, GameObject go){
		pools[key].Despawn(go);
	}
}
