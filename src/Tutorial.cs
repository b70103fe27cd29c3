/*
 * Shows tutorial boxes indexed by step and records reached steps in tutorialSteps. Callers check
 * those flags before calling a trigger. currentStep remembers the last box opened, so TextRead
 * closes it and TutorialBoxOpen reports on it.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {
	public GameObject[] tutorialBoxes;

	private int currentStep;

	void Awake(){
		Singletons.tut = this;
	}

	public void StartTutorial(){
		tutorialBoxes[0].SetActive(true);
		Singletons.pl.data.tutorialSteps[0] = true;
	}

	public void TextRead(){
		tutorialBoxes[currentStep].SetActive(false);
	}

	public void BikeBought(){
		tutorialBoxes[0].SetActive(false);
		tutorialBoxes[1].SetActive(true);
		currentStep = 1;
		Singletons.pl.data.tutorialSteps[1] = true;
	}

	/// <summary>
	/// Opens box 9 without setting any tutorialSteps flag.
	/// </summary>
	public void ThreeCollected(){
		tutorialBoxes[1].SetActive(false);
		tutorialBoxes[9].SetActive(true);
		currentStep = 9;
	}

	public void SurvDroneBought(){
		currentStep = 2;
		tutorialBoxes[2].SetActive(true);
		Singletons.pl.data.tutorialSteps[2] = true;
	}

	/// <summary>
	/// Step 3 is flagged only if planet 0's item 0 is above level 9. Otherwise box 7 opens and no
	/// flag is set, so it can appear again.
	/// </summary>
	public void CrewSeen(){
		if(Singletons.pl.data.planets[0].itemLevels[0] > 9){
			currentStep = 3;
			tutorialBoxes[3].SetActive(true);
			Singletons.pl.data.tutorialSteps[3] = true;
		}else{
			currentStep = 7;
			tutorialBoxes[7].SetActive(true);
		}
	}

	public void BonusSeen(){
		currentStep = 4;
		tutorialBoxes[4].SetActive(true);
		Singletons.pl.data.tutorialSteps[4] = true;
	}

	public void AttacksSeen(){
		currentStep = 5;
		tutorialBoxes[5].SetActive(true);
		Singletons.pl.data.tutorialSteps[5] = true;
	}

	public void ShopSeen(){
		currentStep = 6;
		tutorialBoxes[6].SetActive(true);
		Singletons.pl.data.tutorialSteps[6] = true;
	}

	public void HeartsSeen(){
		currentStep = 8;
		tutorialBoxes[8].SetActive(true);
		Singletons.pl.data.tutorialSteps[8] = true;
	}

	public void ErachunSeen(){
		currentStep = 10;
		tutorialBoxes[10].SetActive(true);
		Singletons.pl.data.tutorialSteps[10] = true;
	}

	/// <summary>
	/// Reports only on the box for currentStep.
	/// </summary>
	public bool TutorialBoxOpen(){
		return tutorialBoxes[currentStep].activeSelf;
	}
}
