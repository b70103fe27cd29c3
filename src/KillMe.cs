/*
 * Destroys its GameObject with DestroyImmediate delay seconds after Start.
 */
using UnityEngine;

public class KillMe : MonoBehaviour {
	public float delay;

	void Start () {
		Invoke("Kill", delay);
	}

	void Kill(){
		DestroyImmediate(gameObject);
	}

}
