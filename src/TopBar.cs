/*
 * Shows the cash and premium totals. UpdateDisplay also calls RefreshData on the im, cm and bm
 * singletons, so it serves as the common redraw after any change.
 */
using UnityEngine;
using TMPro;

public class TopBar : MonoBehaviour {

	public TextMeshProUGUI cashDisplay;
	public TextMeshProUGUI premDisplay;

	void Awake(){
		Singletons.top = this;
	}

	public void UpdateDisplay(){
		cashDisplay.text = Utility.FormatNumber(Singletons.pl.data.CP.cash);
		premDisplay.text = Singletons.pl.data.premium.ToString("N0");

		Singletons.im.RefreshData();
		Singletons.cm.RefreshData();
		Singletons.bm.RefreshData();
	}
}
