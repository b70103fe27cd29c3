/*
 * Drives the space map view. Enabling it hides all panels, stops the attack timer and resets the
 * camera. SelectPlanet opens the panel for a named planet and glides the camera toward it, and
 * Deselect hides the panels and glides the camera back. Camera motion runs in a coroutine that
 * also reveals the detail panel partway through the move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SpaceMap : MonoBehaviour {
	public GameObject gameCam;
	public GameObject detailPanel;
	public TextMeshProUGUI planetName;
	public GameObject earthPanel;
	public TextMeshProUGUI attackStrength;
	public TextMeshProUGUI statistics;
	public GameObject arsenPanel;
	public AttackManager am;

	void Awake(){
		Singletons.space = this;
	}

	void OnEnable(){
		am.DisableTimer();
		earthPanel.SetActive(false);
		detailPanel.SetActive(false);
		arsenPanel.SetActive(false);
		gameCam.transform.position = new Vector3(0,0,-10);
	}

	public void CloseMap(){
		Singletons.bn.ToggleSpace();
	}

	/// <summary>
	/// Matches only the exact lowercase names "earth", "erachun" and "arsen"; any other value does
	/// nothing.
	/// </summary>
	public void SelectPlanet(string which){
		if(which == "earth"){
			earthPanel.SetActive(true);
			attackStrength.text = "<sprite name=\"icons_15\">" + Utility.FormatNumber(Singletons.pl.data.GetFleetStrength());
			string text = "Start of operation: "+Singletons.pl.data.gameStart.ToShortDateString();
			text += "\nIdle income per hour: " + Singletons.pl.currencyIcons[0] + Utility.FormatNumber(Singletons.pl.data.GetIncome(true));
			text += "\nCrew Loyalty: <sprite name=\"icons_3\">"+Singletons.pl.data.hearts;
			statistics.text = text;
			planetName.text = "Earth";
			StartCoroutine(LerpToPosition(new Vector3(0,-1.17f,-4.2f), true));
		}
		if(which == "erachun"){
			am.Refresh();
			planetName.text = "Erachun";
			StartCoroutine(LerpToPosition(new Vector3(-2.66f,3.31f,-0.93f), true));
		}
		if(which == "arsen"){
			arsenPanel.SetActive(true);
			planetName.text = "Arsen";
			StartCoroutine(LerpToPosition(new Vector3(2.6f,1.05f,-1.75f), true));
		}
	}

	public void Deselect(){
		arsenPanel.SetActive(false);
		earthPanel.SetActive(false);
		am.DisableTimer();
		StartCoroutine(LerpToPosition(new Vector3(0,0,-10), false));
	}

	/// <summary>
	/// Runs 30 steps. Each step lerps from the current position toward the target with t = i ×
	/// 0.02, which goes from 0 up to 0.58, so the camera eases in and ends close to the target but
	/// not necessarily on it. The detail panel appears at step 25 when showDetails is set. Each
	/// wait lasts at least one frame.
	/// </summary>
	IEnumerator LerpToPosition(Vector3 target, bool showDetails){
		if(!showDetails)
			detailPanel.SetActive(false);
		for(int i=0;i<30;i++){
			gameCam.transform.position = Vector3.Lerp(gameCam.transform.position, target, i*0.02f);
			if(showDetails && i==25){
				// The tutorial check uses the displayed planet name and planet 0's item 1 being
				// above level 9.
				if(!Singletons.pl.data.tutorialSteps[5] && planetName.text == "Erachun" && Singletons.pl.data.planets[0].itemLevels[1] > 9)
					Singletons.tut.AttacksSeen();
				
				detailPanel.SetActive(true);
			}
			yield return new WaitForSeconds(0.001f);
		}
	}
}
