using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene, as Unity would load it: the objects, prefabs and inspector values the scripts
/// expect, wired as the editor does, then woken. Also finds what is visible, presses it by name and
/// shows the screen. The example and the tests use it.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Wire looks up an array field's length here by field name, so tutorialBoxes becomes
	/// tutorialBoxes[0] to tutorialBoxes[10]; an array field of a wired type missing from this
	/// table throws KeyNotFoundException.
	/// </summary>
	static readonly Dictionary<string, int> arraySizes = new Dictionary<string, int> {
		{ "menuBtnImages", 4 }, { "speedBonusTexts", 2 }, { "watchObjs", 2 }, { "missionTexts", 3 },
		{ "pageBtns", 2 }, { "tutorialBoxes", 11 }, { "btnStates", 2 }
	};

	public static void Build(string dataPath)
	{
		// Set before Load so anything that reads or writes the data folder while waking already
		// uses it; Load clears the old roots, so calling Build again replaces the scene.
		Application.persistentDataPath = dataPath;
		Engine.Load(Create);
	}

	static void Create()
	{
		// The templates below stay active themselves but sit under this inactive root, so they
		// never wake, update or show; Instantiate copies keep their own active flag and so do
		// wake.
		var prefabs = new GameObject("prefabs");
		prefabs.SetActive(false);

		var floatText = Make("floatText", prefabs);
		floatText.AddComponent<KillMe>().delay = 1f;
		var floatLabel = Make("floatLabel", floatText);
		floatLabel.AddComponent<TextMeshProUGUI>();
		floatLabel.AddComponent<Animation>();

		var itemCell = Make("itemCell", prefabs);
		var fillItem = itemCell.AddComponent<FillItem>();
		fillItem.floatPrefab = floatText;
		Wire(fillItem, itemCell);
		fillItem.x10Obj.AddComponent<Image>();
		fillItem.x25Obj.AddComponent<Image>();
		// Wire put the text directly under the cell; moving it under the button makes it hide and
		// show with the button.
		Under(fillItem.upgradeBtn.gameObject, fillItem.upgradeText);
		Bind(fillItem.upgradeBtn, fillItem, "BuyItem");
		Bind(fillItem.clickButton, fillItem, "ClickItem");
		// Both toggles call the same method, told apart by the bound true or false argument.
		Bind(fillItem.x10Obj, fillItem, "Toggle10", true);
		Bind(fillItem.x25Obj, fillItem, "Toggle10", false);

		var crewCell = Make("crewCell", prefabs);
		var fillCrew = crewCell.AddComponent<FillCrewMember>();
		Wire(fillCrew, crewCell);
		Under(fillCrew.upgradeBtn.gameObject, fillCrew.upgradeText);
		Bind(fillCrew.upgradeBtn, fillCrew, "UpgradeMember");
		Bind(fillCrew.portraitImg, fillCrew, "ShowDetail");

		var bonusCell = Make("bonusCell", prefabs);
		var fillBonus = bonusCell.AddComponent<FillBonusItem>();
		Wire(fillBonus, bonusCell);
		Bind(Make("buyBtn", bonusCell), fillBonus, "BuyItem");

		var bonusTime = Make("bonusTime", prefabs);
		bonusTime.AddComponent<TextMeshProUGUI>();

		var shopCell = Make("shopCell", prefabs);
		var fillShop = shopCell.AddComponent<FillShopItem>();
		Wire(fillShop, shopCell);
		Bind(Make("buyBtn", shopCell), fillShop, "BuyItem");

		// Wire must run before the lines below, which parent objects under itemView, crewView and
		// the other views it creates here.
		var bn = Make("BottomNav").AddComponent<BottomNav>();
		Wire(bn, bn.gameObject);
		Bind(bn.menuBtnImages[0], bn, "ToggleCrew");
		Bind(bn.menuBtnImages[1], bn, "ToggleBonus");
		Bind(bn.menuBtnImages[2], bn, "ToggleSpace");
		Bind(bn.menuBtnImages[3], bn, "ToggleShop");

		var pl = Make("Player").AddComponent<Player>();
		pl.currencyIcons = new[] { "<sprite name=\"icons_0\">" };
		pl.currencyColors = new[] { new Color(1f, 0.84f, 0f) };
		Make("DataManager").AddComponent<DataManager>();

		var im = Make("ItemManager").AddComponent<ItemManager>();
		// Read from the Config folder beside the program, not from the data folder, so a missing
		// file throws during Build.
		im.configs = new[] { Config("items.csv") };
		im.spriteSheets = new[] { "items" };
		im.allItems = new List<ItemConfig>();
		im.itemPrefab = itemCell;
		im.itemContainer = Make("itemContainer", bn.itemView);

		var cm = Make("CrewManager").AddComponent<CrewManager>();
		cm.configs = new[] { Config("crew.csv") };
		cm.crewUnlocks = new List<int> { 5, 10, 25, 50 };
		cm.itemPrefab = crewCell;
		cm.itemContainer = Make("itemContainer", bn.crewView);
		cm.memberPopup = Make("memberPopup", bn.crewView);
		// memberPopup is assigned first, so Wire skips it and puts the manager's other unset
		// fields, such as pageBtns, inside the popup.
		Wire(cm, cm.memberPopup);
		Bind(cm.pageBtns[0], cm, "ScrollLeft");
		Bind(cm.pageBtns[1], cm, "ScrollRight");
		Bind(Make("closeBtn", cm.memberPopup), cm, "CloseMemberDetail");

		var bm = Make("BonusManager").AddComponent<BonusManager>();
		bm.allItems = new List<BonusItem> {
			new BonusItem { bonusID = 0, mult = 2, minutes = 30, cost = 10, iconSprite = new Sprite() },
			new BonusItem { bonusID = 1, mult = 2, minutes = 240, cost = 40, iconSprite = new Sprite() },
			new BonusItem { bonusID = 2, mult = 3, minutes = 1440, cost = 150, iconSprite = new Sprite() }
		};
		bm.bonusPrefab = bonusCell;
		bm.timePrefab = bonusTime;
		bm.bonusContainer = Make("bonusContainer", bn.bonusView);
		// bonusContainer is already set, so Wire skips it and places only the remaining fields
		// under the bonus view.
		Wire(bm, bn.bonusView);

		var sm = Make("ShopManager").AddComponent<ShopManager>();
		sm.shopConfig = new List<ShopItem> {
			new ShopItem { identifier = Purchaser.kProduct90gems, premAmount = 90 },
			new ShopItem { identifier = Purchaser.kProduct190gems, premAmount = 190 },
			new ShopItem { identifier = Purchaser.kProduct450gems, premAmount = 450 },
			new ShopItem { identifier = Purchaser.kProduct1000gems, premAmount = 1000 },
			new ShopItem { identifier = Purchaser.kProduct3000gems, premAmount = 3000 }
		};
		sm.itemPrefab = shopCell;
		sm.itemContainer = Make("itemContainer", bn.shopView);
		Make("Purchaser").AddComponent<Purchaser>();

		// A null home puts the bar's parts under the bar's own object.
		Wire(Make("TopBar").AddComponent<TopBar>(), null);

		var em = Make("EventManager").AddComponent<EventManager>();
		em.awayPopup = Make("awayPopup", em.gameObject);
		Wire(em, em.awayPopup);
		Bind(Make("claimBtn", em.awayPopup), em, "ClaimReward");
		Bind(em.watchAdBtn, em, "WatchAd");
		// These arguments are bound as strings exactly as written; the reflective call throws if
		// the method's parameter cannot take a string.
		Bind(Make("skip1h", bn.bonusView), em, "SkipTime", "130");
		Bind(Make("skip5h", bn.bonusView), em, "SkipTime", "5100");

		var tut = Make("Tutorial").AddComponent<Tutorial>();
		Wire(tut, tut.gameObject);
		// The boxes come from Wire; hiding them during loading wakes nothing, so each first wakes
		// when the tutorial shows it.
		foreach (var box in tut.tutorialBoxes)
		{
			Bind(box, tut, "TextRead");
			box.AddComponent<TutorialBox>();
			box.SetActive(false);
		}

		// Both behaviours share the space view's object, and the map reaches the attack manager
		// only through the field set next.
		var space = bn.spaceView.AddComponent<SpaceMap>();
		var am = bn.spaceView.AddComponent<AttackManager>();
		space.gameCam = bn.gameCam;
		space.am = am;
		space.detailPanel = Make("detailPanel", bn.spaceView);
		Wire(space, space.detailPanel);
		Under(space.earthPanel, space.attackStrength, space.statistics);
		Bind(Make("back", space.detailPanel), space, "Deselect");
		Bind(Make("close", bn.spaceView), space, "CloseMap");
		// Wire puts the attack manager's fields under the detail panel as well; the Under calls
		// then regroup them into their mission panels.
		Wire(am, space.detailPanel);
		Under(am.missionSelection, am.fleetStrength);
		Under(am.missionSelection, am.missionTexts);
		Under(am.onGoinMission, am.missionTime, am.selectedMission, am.skipCost);
		Under(am.missionFail, am.nrLost, am.typeLost, am.lossContainer, am.noLosses);
		Under(am.missionWon, am.rewards, am.itemContainer);
		// One binding per mission text, each passing its own index; the length 3 comes from
		// arraySizes.
		for (int i = 0; i < am.missionTexts.Length; i++)
			Bind(am.missionTexts[i], am, "SelectMission", i);
		Bind(Make("skipBtn", am.onGoinMission), am, "SkipMission");

		// Planets get a ClickObject rather than a Button, so Press sends them OnMouseDown.
		foreach (var planet in new[] { "earth", "erachun", "arsen" })
			Make(planet, bn.spaceScene).AddComponent<ClickObject>().planetName = planet;
		var asteroid = Make("asteroid", bn.spaceScene);
		asteroid.AddComponent<Animation>();
		asteroid.AddComponent<RandomAniSpeed>();

		// Hidden last, after every child exists; SetActive(true) later wakes them through the
		// engine.
		foreach (var hidden in new[] { bn.crewView, bn.bonusView, bn.shopView, bn.spaceView, bn.spaceScene, cm.memberPopup, em.awayPopup,
				space.detailPanel, space.earthPanel, space.arsenPanel, am.noSurvDrones, am.missionSelection, am.onGoinMission, am.missionFail, am.missionWon })
			hidden.SetActive(false);
	}

	static TextAsset Config(string file)
	{
		// Read once here; the asset holds the text, not the path.
		return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Config", file)));
	}

	static GameObject Make(string name, GameObject parent = null)
	{
		var go = new GameObject(name);
		// The new object starts as a root; SetParent takes it out of the root list, and during
		// loading its wake does nothing.
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		return go;
	}

	/// <summary>
	/// Gives each unset public GameObject, UI or sprite field of a component its own object (or blank
	/// sprite), named after the field, under home (the component's own object when null).
	/// </summary>
	static void Wire(Component c, GameObject home)
	{
		// Values set before Wire survive because non-null fields are skipped below.
		foreach (var f in c.GetType().GetFields())
		{
			if (f.GetValue(c) != null)
				continue;
			var type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			// Fields of other types, and arrays of them, are left as they are.
			if (type != typeof(GameObject) && type != typeof(Sprite) && type != typeof(Button) && type != typeof(Image) && type != typeof(TextMeshProUGUI))
				continue;
			if (!f.FieldType.IsArray)
			{
				f.SetValue(c, Part(type, f.Name, home ?? c.gameObject));
				continue;
			}
			// Elements are named like "missionTexts[2]", all under the same home.
			var array = Array.CreateInstance(type, arraySizes[f.Name]);
			for (int i = 0; i < array.Length; i++)
				array.SetValue(Part(type, f.Name + "[" + i + "]", home ?? c.gameObject), i);
			f.SetValue(c, array);
		}
	}

	static object Part(Type type, string name, GameObject parent)
	{
		// A sprite is no component, so it gets no object of its own.
		if (type == typeof(Sprite))
			return new Sprite { name = name };
		var go = Make(name, parent);
		if (type == typeof(GameObject))
			return go;
		// The component type is known only at run time, so the generic AddComponent is called by
		// reflection.
		return typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(go, null);
	}

	static GameObject ObjectOf(UnityEngine.Object o)
	{
		// Anything that is neither an object nor a component fails this cast.
		return o as GameObject ?? ((Component)o).gameObject;
	}

	static void Under(GameObject parent, params UnityEngine.Object[] children)
	{
		// Children keep the given order, which is the order Visible and Screen list them in.
		foreach (var child in children)
			ObjectOf(child).transform.SetParent(parent.transform, false);
	}

	/// <summary>Binds a button call as the inspector does; the object gets a Button if it has none.</summary>
	static void Bind(UnityEngine.Object source, UnityEngine.Object target, string method, params object[] args)
	{
		// An existing Button is reused, so several Binds on one object add calls that run in bind
		// order.
		var go = ObjectOf(source);
		(go.GetComponent<Button>() ?? go.AddComponent<Button>()).onClick.AddPersistent(target, method, args);
	}

	/// <summary>The objects shown on the screen, in the order the screen lists them.</summary>
	public static IEnumerable<GameObject> Visible()
	{
		// Roots come in creation order, and each is walked before the next.
		return Engine.Roots.SelectMany(Visible);
	}

	static IEnumerable<GameObject> Visible(GameObject go)
	{
		// Descent stops at an inactive object, so activeSelf on every object reached matches being
		// active in the hierarchy.
		if (!go.activeSelf)
			return Enumerable.Empty<GameObject>();
		return new[] { go }.Concat(go.transform.Cast<Transform>().SelectMany(t => Visible(t.gameObject)));
	}

	/// <summary>
	/// Presses the index-th visible button or planet of that name: a button runs its calls unless it is
	/// disabled, a planet gets OnMouseDown. Returns what went wrong, or null.
	/// </summary>
	public static string Press(string name, int index = 0)
	{
		// Only same-named visible buttons and planets count: with two visible buyBtn cells,
		// "buyBtn 1" presses the second.
		var found = Visible().Where(go => go.name == name && (go.GetComponent<Button>() != null || go.GetComponent<ClickObject>() != null)).ToList();
		// A negative index throws instead of getting this message.
		if (index >= found.Count)
			return "no visible " + name + " " + index;
		var button = found[index].GetComponent<Button>();
		// An object with both a Button and a ClickObject counts as a button and gets no
		// OnMouseDown.
		if (button == null)
			Engine.SendMessage(found[index], "OnMouseDown");
		else if (!button.interactable)
			return name + " " + index + " is disabled";
		else
			button.onClick.Invoke();
		return null;
	}

	/// <summary>
	/// The visible panels (objects that are no text, button, image or planet) by name, every visible
	/// text as "name: text", and the visible buttons in the order that Press counts them, disabled
	/// ones marked.
	/// </summary>
	public static string Screen()
	{
		var panels = new List<string>();
		var texts = new List<string>();
		var buttons = new List<string>();
		foreach (var go in Visible())
		{
			var text = go.GetComponent<TextMeshProUGUI>();
			var button = go.GetComponent<Button>();
			// Root objects such as the managers, and clones made by Instantiate, are left out of
			// the panels; children of a clone can still be listed.
			if (text == null && button == null && go.GetComponent<Image>() == null && go.GetComponent<ClickObject>() == null
					&& go.transform.parent != null && !go.name.EndsWith("(Clone)"))
				panels.Add(go.name);
			if (text != null)
				texts.Add(go.name + ": " + text.text.Replace("\n", " | "));
			if (button != null || go.GetComponent<ClickObject>() != null)
				buttons.Add(go.name + (button == null || button.interactable ? "" : " (disabled)"));
		}
		return "panels: " + string.Join(", ", panels) + "\n" + string.Join("\n", texts) + "\nbuttons: " + string.Join(", ", buttons);
	}
}
