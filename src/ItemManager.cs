/*
 * Loads item definitions from semicolon-separated CSV assets and builds one UI row per item.
 * Update ticks once per second: it lowers cooldowns, auto-collects items whose crew member has
 * levels, then recomputes income and refreshes rows. Refresh must run before RefreshData or
 * UpdateCooldowns, because both index createdItems in the same order as allItems. BuyItem and
 * ClickItem change shared player data and then call TopBar.UpdateDisplay, which calls RefreshData
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class ItemManager : MonoBehaviour {
	public TextAsset[] configs;
	public string[] spriteSheets;
	public List<ItemConfig> allItems;
	public GameObject itemPrefab;
	public GameObject itemContainer;

	private List<GameObject> createdItems;
	private int countBikes = 0;
	public bool updateItems = true;
	private float delay = 1f;

	void Awake(){
		Singletons.im = this;
	}

	void Start () {
		
	}

	/// <summary>
	/// The grid is indexed [column, row]. Row 0 and the last two rows are skipped, and columns 0–8
	/// map to the fields below. Column 8 is an index into the loaded sprite sheet. Items are
	/// appended to allItems, so loading the same index twice duplicates them.
	/// </summary>
	public void LoadConfig(int index){
		CSVReader csv = new CSVReader();

		string[,] grid = csv.SplitCsvGridSemi(configs[index].text);

		Sprite[] sprites = Resources.LoadAll<Sprite>("Items/"+spriteSheets[index]);

		for(int i=1;i<(grid.GetLength(1)-2);i++){
			ItemConfig toCreate = new ItemConfig();
			toCreate.itemID = int.Parse(grid[0,i]);
			toCreate.itemName = grid[1,i];
			toCreate.baseCost = int.Parse(grid[2,i]);
			toCreate.baseCooldown = int.Parse(grid[3,i]);
			toCreate.itemIncome = int.Parse(grid[4,i]);
			toCreate.levelReq = int.Parse(grid[5,i]);
			toCreate.parentID = int.Parse(grid[6,i]);
			toCreate.crewID = int.Parse(grid[7,i]);
			toCreate.itemSprite = sprites[int.Parse(grid[8,i])];
			allItems.Add(toCreate);
		}
	}

	public void Refresh(){
		if(createdItems!=null){
			for(int i = 0;i<createdItems.Count;i++)
				Destroy(createdItems[i]);	
		}

		createdItems = new List<GameObject>();

		foreach(ItemConfig ic in allItems){
			GameObject g = Instantiate(itemPrefab);
			g.transform.SetParent(itemContainer.transform, false);
			g.GetComponent<FillItem>().Fill(ic);
			createdItems.Add(g);
		}

	}

	public void RefreshData(){
		int itemIndex = 0;
		int showingItems = 0;

		foreach (ItemConfig ic in allItems) {
			
			// The multiplier is 1 + (crew level − 1) × bonus, clamped to at least 1. For example,
			// level 3 with a bonus of 0.1 gives 1.2; level 0 would give less than 1 and is
			// clamped. Income is ceiling(itemIncome × level × multiplier), so 5 × 4 × 1.2 = 24.
			float multiplier = 1;
			if(Singletons.cm.GetCrewMemberByID(ic.crewID) != null){
				multiplier += (Singletons.pl.data.CP.crewLevels[ic.crewID]-1)*Singletons.cm.GetCrewMemberByID(ic.crewID).bonusPercPerLevel;
			}
			if(multiplier < 1)
				multiplier = 1;

			ic.actualIncome = (long)System.Math.Ceiling((long)ic.itemIncome*Singletons.pl.data.CP.itemLevels[ic.itemID]*multiplier);

			createdItems[itemIndex].GetComponent<FillItem>().Fill(ic);

			// A row is visible only when its parent item is itself unlocked, meaning the parent's
			// own parent has reached the parent's levelReq. GetConfigByID returns null for an
			// unknown parentID.
			ItemConfig parent = GetConfigByID(ic.parentID);
			if(Singletons.pl.data.CP.itemLevels[parent.parentID] < parent.levelReq)
				createdItems[itemIndex].SetActive(false);
			else {
				createdItems[itemIndex].SetActive(true);
				showingItems++;
			}

			itemIndex++;
		}


		// The container height is 220 plus 210 per visible row.
		itemContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 220+showingItems*210);
	}

	/// <summary>
	/// Deducts actualCost, which UpdateCost has already set for the multiplier. The cash check
	/// happens only in FillItem, which disables the button.
	/// </summary>
	public void BuyItem(ItemConfig toBuy, int multiplier){
		Singletons.pl.data.CP.cash -= toBuy.actualCost;
		// The first purchase starts the item's cooldown and sends an unlock analytics event.
		if(Singletons.pl.data.CP.itemLevels[toBuy.itemID] == 0){
			Singletons.pl.data.CP.itemCooldowns[toBuy.itemID] = toBuy.baseCooldown;

			string eventName = "item_unlocked";
			var parameters = new Dictionary<string, object>();
			parameters.Add("id", toBuy.itemID);
			AnalyticsEvent.Custom(eventName, parameters);
		}

		Singletons.pl.data.CP.itemLevels[toBuy.itemID]+=multiplier;

		// Tutorial steps fire when item 0 or item 1 reaches exactly level 1.
		if(!Singletons.pl.data.tutorialSteps[1] && toBuy.itemID == 0 && Singletons.pl.data.CP.itemLevels[toBuy.itemID] == 1)
			Singletons.tut.BikeBought();

		if(!Singletons.pl.data.tutorialSteps[2] && toBuy.itemID == 1 && Singletons.pl.data.CP.itemLevels[toBuy.itemID] == 1)
			Singletons.tut.SurvDroneBought();

		Singletons.top.UpdateDisplay();
	}

	/// <summary>
	/// Credits the item's income, restarts its cooldown and floats the amount over the calling row.
	/// countBikes counts collections of item 0 and lives only in this instance.
	/// </summary>
	public void ClickItem(ItemConfig toClick, FillItem caller){
		if(toClick.itemID == 0)
			countBikes++;

		Singletons.pl.data.CP.cash += toClick.actualIncome;
		Singletons.pl.data.CP.itemCooldowns[toClick.itemID] = toClick.baseCooldown;
		caller.ShowFloatText(Singletons.pl.GetCurrencyIcon() + Utility.FormatNumber(toClick.actualIncome));
	
		if(!Singletons.pl.data.tutorialSteps[2] && countBikes == 3)
			Singletons.tut.ThreeCollected();
		
		Singletons.top.UpdateDisplay();
	}

	/// <summary>
	/// Runs once per second. Each cooldown drops by one. An item auto-collects when its cooldown is
	/// below 1, its crew member has levels, it has a cooldown at all, and it is owned.
	/// </summary>
	private void UpdateCooldowns(){
		int itemIndex = 0;

		foreach (ItemConfig ic in allItems) {
			if(Singletons.pl.data.CP.itemCooldowns[ic.itemID] > 0)
				Singletons.pl.data.CP.itemCooldowns[ic.itemID]--;

			if(Singletons.pl.data.CP.itemCooldowns[ic.itemID] < 1 && Singletons.pl.data.CP.crewLevels[ic.crewID] > 0 && ic.baseCooldown != 0 && Singletons.pl.data.CP.itemLevels[ic.itemID] > 0)
				ClickItem(ic, createdItems[itemIndex].GetComponent<FillItem>());
			
			itemIndex++;
		}

		RefreshData();
	}

	/// <summary>
	/// Linear search that returns null when no item has this ID.
	/// </summary>
	public ItemConfig GetConfigByID(int ID){
		foreach (ItemConfig ic in allItems) {
			if(ic.itemID == ID)
				return ic;
		}
		return null;
	}

	/// <summary>
	/// Picks uniformly among items owned on the given planet. Random.Range's integer maximum is
	/// exclusive, and an empty list makes the index call throw.
	/// </summary>
	public ItemConfig GetRandomItem(int planet){
		List<ItemConfig> useableItems = new List<ItemConfig>();
		foreach (ItemConfig ic in allItems) {
			if(Singletons.pl.data.planets[planet].itemLevels[ic.itemID] > 0)
				useableItems.Add(ic);
		}

		return useableItems[Random.Range(0, useableItems.Count)];
	}

	/// <summary>
	/// Counts down one second of real frame time per tick while updateItems is set.
	/// </summary>
	void Update () {
		if(updateItems){
			delay -= Time.deltaTime;
			if(delay <= 0){
				delay = 1f;
				UpdateCooldowns();
			}
		}
		
	}
}
