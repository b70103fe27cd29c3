/*
 * Fills one crew-member row. Fill picks a portrait by counting the unlock thresholds the member's
 * level has reached. If the linked item's level is below the member's requirement, the row shows a
 * locked state; otherwise it shows the level, upgrade price and bonus text. Upgrades cost hearts
 * when the next level is a multiple of five and cash otherwise, and the button is disabled when
 * the player can't pay. Fill must run first, because it stores the member that the upgrade and
 * detail buttons act on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FillCrewMember : MonoBehaviour {
	public TextMeshProUGUI memberName;
	public TextMeshProUGUI level;
	public TextMeshProUGUI desc;
	public Image portraitImg;
	public TextMeshProUGUI upgradeText;
	public Button upgradeBtn;
	public GameObject infoIcon;

	/// <summary>
	/// Set by Fill and read by UpgradeMember and ShowDetail.
	/// </summary>
	private CrewMember saveMember;

	public void Fill(CrewMember toFill){
		saveMember = toFill;

		// Counts every threshold in crewUnlocks the level meets, with no early exit. For example,
		// thresholds 5 and 10 with level 7 give index 1, which selects the second portrait name.
		int whichIconIndex = 0;

		for (int i = 0; i < Singletons.cm.crewUnlocks.Count; i++) {
			if(Singletons.pl.data.CP.crewLevels[toFill.crewID] >= Singletons.cm.crewUnlocks[i]){
				whichIconIndex++;
			}
		}

		portraitImg.sprite = Resources.Load<Sprite>("Chars/"+toFill.portraitSprites[whichIconIndex]);
		// The member stays locked while item itemID is below levelReq.
		if(toFill.levelReq > Singletons.pl.data.CP.itemLevels[toFill.itemID]){
			memberName.text = "???";
			level.text = "0";
			portraitImg.color = new Color(0f,0f,0f,0.3f);
			upgradeBtn.gameObject.SetActive(false);
			desc.text = "Req: "+Singletons.im.GetConfigByID(toFill.itemID).itemName+" Level "+toFill.levelReq;
		} else {

			level.text = Singletons.pl.data.CP.crewLevels[toFill.crewID].ToString();

			// The info icon is only switched on here, never off.
			if(Singletons.pl.data.CP.crewLevels[toFill.crewID]>0)
				infoIcon.SetActive(true);

			memberName.text = toFill.memberName;
			portraitImg.color = Color.white;
			upgradeBtn.gameObject.SetActive(true);

			// One heart plus one per full ten levels. For example, level 14 gives 14/10 = 1, so 2
			// hearts.
			int neededHearts = Mathf.FloorToInt(Singletons.pl.data.CP.crewLevels[toFill.crewID]/10) + 1;
			// True when the next level is a multiple of five. For example, level 4 gives (4+1)%5
			// == 0, so that upgrade is priced in hearts.
			if((Singletons.pl.data.CP.crewLevels[toFill.crewID]+1)%5==0){

				upgradeText.text = "<sprite name=\"icons_3\">" + Singletons.pl.data.hearts+"/"+neededHearts;
				if(neededHearts > Singletons.pl.data.hearts){
					upgradeBtn.interactable = false;
					upgradeText.color = new Color(1f,1f,1f,0.3f);
				}else {
					upgradeBtn.interactable = true;
					upgradeText.color = new Color(0.86f,0f,0f);
				}

				// Tutorial step 8 fires the first time a heart price is shown.
				if(!Singletons.pl.data.tutorialSteps[8])
					Singletons.tut.HeartsSeen();
				
			} else {

				upgradeText.text = Singletons.pl.GetCurrencyIcon() + Utility.FormatNumber(toFill.actualCost);
				if(toFill.actualCost > Singletons.pl.data.CP.cash){
					upgradeBtn.interactable = false;
					upgradeText.color = new Color(1f,1f,1f,0.3f);
				}else {
					upgradeBtn.interactable = true;
					upgradeText.color = Singletons.pl.GetCurrencyColor();
				}
			}

			// At level 0 the text describes auto-collecting. Above 0 it shows bonusPercPerLevel ×
			// level × 100; for example, 0.05 at level 3 gives +15%.
			if(Singletons.pl.data.CP.crewLevels[toFill.crewID] == 0)
				desc.text = "Auto-collect "+Singletons.im.GetConfigByID(toFill.itemID).itemName+" & "+Singletons.im.GetConfigByID(toFill.itemID2).itemName;
			else 
				desc.text = "+"+toFill.bonusPercPerLevel*Singletons.pl.data.CP.crewLevels[toFill.crewID]*100+"% for "+Singletons.im.GetConfigByID(toFill.itemID).itemName+" & "+Singletons.im.GetConfigByID(toFill.itemID2).itemName;
		}
	}

	public void UpgradeMember(){
		Singletons.cm.UpgradeMember(saveMember);
	}

	/// <summary>
	/// Details open only for members with at least one level.
	/// </summary>
	public void ShowDetail(){
		if(Singletons.pl.data.CP.crewLevels[saveMember.crewID]>0)
			Singletons.cm.ShowMemberDetail(saveMember);
	}
}
