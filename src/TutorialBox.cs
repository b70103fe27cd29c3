/*
 * Keeps a tutorial box's button disabled for minTime seconds after each enable, so the box can't
 * be dismissed with an immediate tap.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialBox : MonoBehaviour {

	public float minTime = 0.4f;

	private void OnEnable(){
		GetComponent<Button>().interactable = false;
		Invoke("ActivateButton", minTime);
	}

	private void ActivateButton(){
		GetComponent<Button>().interactable = true;
	}
}
