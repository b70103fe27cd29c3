/*
 * Fills one item row. It shows the name, level, income and upgrade cost for the current
 * multiplier, and a cooldown bar plus a collect button that is enabled when the item is owned and
 * its cooldown is over. Rows whose parent item is below the level requirement are shown locked.
 * The x10 and x25 toggles change currentMult, which is used for both the displayed cost and
 * BuyItem. Clicks go to the item manager, which calls back into ShowFloatText.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FillItem : MonoBehaviour {
	public TextMeshProUGUI itemName;

	public TextMeshProUGUI itemDesc;
	public TextMeshProUGUI itemLevel;
	public Image itemImage;

	public Button upgradeBtn;
	public TextMeshProUGUI upgradeText;

	public Image cooldownBar;
	public Image clickIcon;

	public GameObject x10Obj;
	public GameObject x25Obj;
	public Sprite[] btnStates;

	public GameObject floatPrefab;
	public Button clickButton;

	private ItemConfig saveItem;
	private bool x10Active = false;
	private bool x25Active = false;
	/// <summary>
	/// Is 1, 10 or 25. It is passed to UpdateCost and BuyItem so the shown price matches the
	/// purchase.
	/// </summary>
	private int currentMult = 1;

	public void Fill(ItemConfig toFill){
		saveItem = toFill;

		itemName.text = toFill.itemName;
		itemLevel.text = "<sprite name=\"icons_4\">" + Singletons.pl.data.CP.itemLevels[toFill.itemID];
		upgradeText.text = "Upgrade";
		itemImage.sprite = toFill.itemSprite;

		// Recomputes the cost for the current multiplier before actualCost is displayed below.
		toFill.UpdateCost(currentMult);

		// The item is locked while its parent item is below levelReq.
		if(toFill.levelReq > Singletons.pl.data.CP.itemLevels[toFill.parentID]){
			itemImage.color = new Color(0f,0f,0f,0.3f);
			itemName.text = "???";
			upgradeText.text = Singletons.pl.GetCurrencyIcon()+"???";
			itemDesc.text = "<color=#ffffff>Req: "+Singletons.im.GetConfigByID(toFill.parentID).itemName+" Level "+toFill.levelReq+"</color>";
			upgradeBtn.interactable = false;
			clickButton.interactable = false;
			cooldownBar.fillAmount = 0;
			clickIcon.color = new Color(0.5f,0.5f,0.5f);
			upgradeText.color = new Color(1f,1f,1f,0.3f);
		} else {
			itemImage.color = Color.white;

			// Items with a positive cooldown show that duration; items with zero cooldown show
			// "per click".
			if(toFill.baseCooldown > 0)
				itemDesc.text = "<b>"+Singletons.pl.GetCurrencyIcon()+Utility.FormatNumber(toFill.actualIncome)+"</b>\n"+"<size=24><color=#ffffff>"+Utility.FormatSeconds(toFill.baseCooldown, false)+"</color></size>";
			else 
				itemDesc.text = "<b>"+Singletons.pl.GetCurrencyIcon()+Utility.FormatNumber(toFill.actualIncome)+"</b>\n"+"<size=24><color=#ffffff>per click</color></size>";

			upgradeText.text = Singletons.pl.GetCurrencyIcon()+ Utility.FormatNumber(toFill.actualCost);
			if(toFill.actualCost > Singletons.pl.data.CP.cash){
				upgradeBtn.interactable = false;
				upgradeText.color = new Color(1f,1f,1f,0.3f);
			}else {
				upgradeBtn.interactable = true;
				upgradeText.color = Singletons.pl.GetCurrencyColor();
			}

			// The fill is the elapsed share of the cooldown, scaled to a maximum of 0.8. For
			// example, 30 left of 60 gives 0.5, then 1 − 0.5 = 0.5, then 0.5 × 0.8 = 0.4. With no
			// cooldown the share is 0, which gives the full 0.8.
			float perc = toFill.baseCooldown > 0 ? (float)Singletons.pl.data.CP.itemCooldowns[toFill.itemID] / toFill.baseCooldown : 0f;
			perc = 1f-perc;
			perc *= 0.8f;

			// Collecting needs the cooldown to be finished and at least one level owned. When
			// ready, the bar is forced to its full 0.8.
			if(Singletons.pl.data.CP.itemCooldowns[toFill.itemID] <= 0 && Singletons.pl.data.CP.itemLevels[toFill.itemID] > 0){
				clickIcon.color = new Color(1f,1f,1f);
				clickButton.interactable = true;
				perc = 0.8f;
			}else {
				clickIcon.color = new Color(0.5f,0.5f,0.5f);
				clickButton.interactable = false;
			}

			cooldownBar.fillAmount = perc;

		}


	}

	public void BuyItem(){
		Singletons.im.BuyItem(saveItem, currentMult);
	}

	/// <summary>
	/// When ten is true the x10 toggle flips, otherwise the x25 toggle flips. Turning one on
	/// switches the other off, so at most one is active. Turning either off returns the multiplier
	/// to 1.
	/// </summary>
	public void Toggle10(bool ten){

		if(ten){
			x10Active = !x10Active;
			if(x10Active){
				x10Obj.GetComponent<Image>().sprite = btnStates[1];
				currentMult = 10;
			}else{
				currentMult = 1;
				x10Obj.GetComponent<Image>().sprite = btnStates[0];
			}

			if(x25Active){
				x25Active = false;
				x25Obj.GetComponent<Image>().sprite = btnStates[0];
			}
		} else {
			x25Active = !x25Active;

			if(x25Active){
				x25Obj.GetComponent<Image>().sprite = btnStates[1];
				currentMult = 25;
			}else{
				currentMult = 1;
				x25Obj.GetComponent<Image>().sprite = btnStates[0];
			}

			if(x10Active){
				x10Active = false;
				x10Obj.GetComponent<Image>().sprite = btnStates[0];
			}

		}

		// Refills the row so the cost reflects the new multiplier.
		Fill(saveItem);

	}

	public void ClickItem(){
		Singletons.im.ClickItem(saveItem, this);
	}

	/// <summary>
	/// Spawns the float prefab under this row at the description's position, sets its text and
	/// plays its animation.
	/// </summary>
	public void ShowFloatText(string toShow){
		GameObject inst = Instantiate(floatPrefab);
		inst.transform.SetParent(transform, false);
		inst.transform.position = itemDesc.transform.position;
		inst.GetComponentInChildren<TextMeshProUGUI>().text = toShow;
		inst.GetComponentInChildren<Animation>().Play();
	}
}
