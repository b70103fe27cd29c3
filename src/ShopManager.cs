/*
 * Builds shop rows from shopConfig. BuyItem passes a pack's identifier to the pc singleton's
 * BuyConsumable, and ItemBought credits premium currency for a purchased identifier and redraws
 * the top bar. Each identifier maps to a fixed premium amount.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopManager : MonoBehaviour {

	public List<ShopItem> shopConfig;
	public GameObject itemPrefab;
	public GameObject itemContainer;

	private List<GameObject> createdItems;

	void Awake(){
		Singletons.sm = this;
	}

	/// <summary>
	/// Destroys the rows from the previous call so repeated refreshes don't stack duplicates.
	/// </summary>
	public void Refresh(){
		if(createdItems!=null){
			for(int i = 0;i<createdItems.Count;i++)
				Destroy(createdItems[i]);	
		}

		createdItems = new List<GameObject>();

		foreach(ShopItem ic in shopConfig){
			GameObject g = Instantiate(itemPrefab);
			g.transform.SetParent(itemContainer.transform, false);
			g.GetComponent<FillShopItem>().Fill(ic);
			createdItems.Add(g);
		}

	}

	/// <summary>
	/// Unknown identifiers match no case, so premium and the display are left unchanged.
	/// </summary>
	public void ItemBought(string identifier){
		switch(identifier){
			case "com.torteren.idlespace.90premium":
				Singletons.pl.data.premium += 90;
				Singletons.top.UpdateDisplay();
				break;
			case "com.torteren.idlespace.190premium":
				Singletons.pl.data.premium += 190;
				Singletons.top.UpdateDisplay();
				break;
			case "com.torteren.idlespace.450premium":
				Singletons.pl.data.premium += 450;
				Singletons.top.UpdateDisplay();
				break;
			case "com.torteren.idlespace.1000premium":
				Singletons.pl.data.premium += 1000;
				Singletons.top.UpdateDisplay();
				break;
			case "com.torteren.idlespace.3000premium":
				Singletons.pl.data.premium += 3000;
				Singletons.top.UpdateDisplay();
				break;
		}
	}

	public void BuyItem(ShopItem toBuy){
		Singletons.pc.BuyConsumable(toBuy.identifier);
	}
}
