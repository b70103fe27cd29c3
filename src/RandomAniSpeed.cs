/*
 * Each enable sets the "asteroid" animation state to a random speed between 0.5 and 1.1.
 */
using UnityEngine;

public class RandomAniSpeed : MonoBehaviour {

	private void OnEnable(){
		GetComponent<Animation>()["asteroid"].speed = Random.Range(0.5f, 1.1f);
	}

}
