using UnityEngine;
using System;
using System.Collections.Generic;

public class ObjectPool {
	
	private GameObject prefab;
	private Action<GameObject> onCreate;
	private List<GameObject> pooled = new List<GameObject>();
	
	public ObjectPool(GameObject prefab, int initialCount, Action<GameObject> onCreate){
		this.prefab = prefab;
		this.onCreate = onCreate;
		for(int i = 0; i < initialCount; i++){
			pooled.Add(Create());
		}
	}
	
	private GameObject Create(){
		GameObject go = UnityEngine.Object.Instantiate(prefab);
		go.SetActive(false);
		onCreate(go);
		return go;
	}
	
	//a free pooled object, or a new clone when all are out
	public GameObject Spawn(Vector3 position){
		GameObject go;
		if(pooled.Count > 0){
			go = pooled[pooled.Count - 1];
			pooled.RemoveAt(pooled.Count - 1);
		}else{
			go = Create();
		}
		go.transform.position = position;
		go.SetActive(true);
		return go;
	}
	
	//an object that is already back in the pool is not taken twice
	public void Despawn(GameObject go){
		go.SetActive(false);
		if(!pooled.Contains(go)){
			pooled.Add(go);
		}
	}
}
