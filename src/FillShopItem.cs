/*
 * Shows one premium pack: the amount and a store price looked up by identifier. BuyItem passes the
 * stored pack to the shop manager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FillShopItem : MonoBehaviour {
	public TextMeshProUGUI premAmount;
	public TextMeshProUGUI buyText;

	private ShopItem saveItem;

	public void Fill(ShopItem toFill){
		saveItem = toFill;

		premAmount.text = toFill.premAmount.ToString();
		buyText.text = Singletons.pc.GetPrice(toFill.identifier);
	}

	public void BuyItem(){
		Singletons.sm.BuyItem(saveItem);
	}

}
