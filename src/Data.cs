/*
 * Defines the serializable records for bonuses, crew, items, missions, planets and the player,
 * plus the cost, income and mission formulas built on them. The cost updates read levels from
 * Singletons.pl.data.CP, so they only work once that data is loaded and its dictionaries are
 * rebuilt. Planet and PlayerData keep their lookups in NonSerialized dictionaries and mirror them
 * into parallel key and value lists. PersistAllDictionaries must therefore run before saving, and
 * InitAllDictionaries after loading.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class BonusItem
{
	public int bonusID;
	public int mult;
	public int minutes;
	public int cost;
	public Sprite iconSprite;
}

[Serializable]
public class CrewMember
{
	public string memberName;
	public int crewID;
	public int itemID;
	public int itemID2;
	public float bonusPercPerLevel;
	public List<string> portraitSprites;
	public List<string> flavorTexts;
	public int baseCost;
	public int levelReq;
	public long actualCost;

	/// <summary>
	/// Cost of the next crew level is baseCost times (level + 1) raised to 1.1, with the exponent
	/// rising to 1.2 from level 29 and 1.4 from level 49, then rounded. For baseCost 10 at level 1:
	/// 10 * 2^1.1 ≈ 21.4, stored as 21.
	/// </summary>
	public void UpdateCost ()
	{
		var lvl = Singletons.pl.data.CP.crewLevels[crewID];
		long actual = 0;
		if (lvl < 29)
			actual += (long)Math.Round (baseCost * Math.Pow (lvl + 1, 1.1f));
		else if (lvl < 49)
			actual += (long)Math.Round (baseCost * Math.Pow (lvl + 1, 1.2f));
		else
			actual += (long)Math.Round (baseCost * Math.Pow (lvl + 1, 1.4f));

		actualCost = actual;
	}
}

[Serializable]
public class ItemConfig
{
	public int itemID;
	public string itemName;
	public int baseCost;
	public Sprite itemSprite;
	public int baseCooldown;
	public long actualCost;
	public int itemIncome;
	public long actualIncome;
	public int levelReq;
	public int parentID;
	public int crewID;

	/// <summary>
	/// Sums one price term per level, from the current level up to but not including level +
	/// multiplier, so a multiplier of zero or less gives 0. Item 0 uses exponent 1.2, then 1.4 from
	/// index 49. Other items use 1.4, then 1.6 from index 10. For item 0 at level 0, baseCost 10
	/// and multiplier 2, the cost is 10 + round(10 * 2^1.2 ≈ 22.97) = 33.
	/// </summary>
	public void UpdateCost (int multiplier)
	{
		var lvl = Singletons.pl.data.CP.itemLevels [itemID];
		var endlvl = lvl + multiplier;

		long actual = 0;
		if (itemID == 0) {
			for (int i = lvl; i < endlvl; i++) {
				if (i < 49)
					actual += (long)Math.Round (baseCost * Math.Pow (i + 1, 1.2f));
				else
					actual += (long)Math.Round (baseCost * Math.Pow (i + 1, 1.4f));
			}
		} else {
			for (int i = lvl; i < endlvl; i++) {
				if (i < 10)
					actual += (long)Math.Round (baseCost * Math.Pow (i + 1, 1.4f));
				else
					actual += (long)Math.Round (baseCost * Math.Pow (i + 1, 1.6f));
			}
		}
		actualCost = actual;
	}
}

[Serializable]
public class MissionData
{
    public string reward;
    public long attackValueLow;
    public long attackValueHigh;
    public int duration;

    /// <summary>
    /// s sets how wide the attack range is around fleet strength r: tier 0 spans about 0.85 to 1.01
    /// times r, and tier 2 spans about 0.65 to 1.15. d picks one of three durations. Range with int
    /// arguments excludes the upper bound, so both s and d are 0 to 2.
    /// </summary>
    public MissionData ()
    {
        var r = Singletons.pl.data.GetFleetStrength();

        var s = UnityEngine.Random.Range(0, 3);

        switch (s)
        {
            case 0:     attackValueLow = (long)Math.Round(UnityEngine.Random.Range(0.85f, 0.9f) * r);
                        attackValueHigh = (long)Math.Round(UnityEngine.Random.Range(0.95f, 1.01f) * r);
                        break;
            case 1:     attackValueLow = (long)Math.Round(UnityEngine.Random.Range(0.75f, 0.80f) * r);
                        attackValueHigh = (long)Math.Round(UnityEngine.Random.Range(1.01f, 1.05f) * r);
                        break;
            case 2:     attackValueLow = (long)Math.Round(UnityEngine.Random.Range(0.65f, 0.7f) * r);
                        attackValueHigh = (long)Math.Round(UnityEngine.Random.Range(1.1f, 1.15f) * r);
                        break;
        }

        var d = UnityEngine.Random.Range(0, 3);

        switch (d) {
            case 0: duration = 7200;
                break;
            case 1: duration = 12600;
                break;
            case 2: duration = 18000;
                break;
        }

        // All nine (d, s) pairs get a grade, and the grade rises with both rolls, from lowest at d
        // 0, s 0 to highest at d 2, s 2; d 1, s 2 gives high.
        if (d == 0 && s == 0)
            reward = "lowest";
        if (d == 1 || d == 2)
        {
            if (s == 0)
                reward = "low";
        } 

        if (d == 0 && s == 1)
            reward = "low";
        if (d == 1 && s == 1)
            reward = "medium";
        if (d == 2 && s == 1)
            reward = "high";

        if (d == 0 && s == 2)
            reward = "medium";
        if (d == 1 && s == 2)
            reward = "high";
        if (d == 2 && s == 2)
            reward = "highest";
    }
}

/// <summary>
/// BinaryFormatter does not run constructors when it loads, so after a load the NonSerialized
/// dictionaries are null until InitDictionaries rebuilds them from the lists.
/// </summary>
[Serializable]
public class Planet
{
	public long cash;
    public long lastIdleMoney;
    [NonSerialized]
    public Dictionary<int, int> itemLevels;
    List<int> itemLevelKeys;
	List<int> itemLevelValues;
	[NonSerialized]
	public Dictionary<int, int> itemCooldowns;
    List<int> itemCDKeys;
	List<int> itemCDValues;
    [NonSerialized]
	public Dictionary<int, int> crewLevels;
    List<int> crewLevelKeys;
	List<int> crewLevelValues;

	/// <summary>
	/// A new planet starts with 100 cash, 16 item slots (level and cooldown 0) and 8 crew slots,
	/// keyed from 0. The lists are filled at once, so an early save still carries these entries.
	/// </summary>
	public Planet()
	{
		cash = 100;
        itemLevels = new Dictionary<int, int>();
        itemCooldowns = new Dictionary<int, int>();
        crewLevels = new Dictionary<int, int>();

        lastIdleMoney = DateTime.Now.Ticks;

        for (int i = 0; i < 16; i++) {
            itemLevels.Add(i, 0);
            itemCooldowns.Add(i, 0);
        }

        for (int i = 0; i < 8; i++) {
            crewLevels.Add(i, 0);
        }

        itemLevelKeys = new List<int>();
        itemLevelValues = new List<int>();
        itemCDKeys = new List<int>();
        itemCDValues = new List<int>();
        crewLevelKeys = new List<int>();
        crewLevelValues = new List<int>();

        Utility.SaveToKeyValues(itemLevels, ref itemLevelKeys, ref itemLevelValues);
        Utility.SaveToKeyValues(itemCooldowns, ref itemCDKeys, ref itemCDValues);
        Utility.SaveToKeyValues(crewLevels, ref crewLevelKeys, ref crewLevelValues);
    }

    public void PersistDictionaries()
    {
        Utility.SaveToKeyValues(itemLevels, ref itemLevelKeys, ref itemLevelValues);
        Utility.SaveToKeyValues(itemCooldowns, ref itemCDKeys, ref itemCDValues);
        Utility.SaveToKeyValues(crewLevels, ref crewLevelKeys, ref crewLevelValues);
    }

    public void InitDictionaries()
    {
        itemLevels = Utility.GetFromKeyValues(itemLevelKeys, itemLevelValues);
        itemCooldowns = Utility.GetFromKeyValues(itemCDKeys, itemCDValues);
        crewLevels = Utility.GetFromKeyValues(crewLevelKeys, crewLevelValues);
    }
}

[Serializable]
public class PlayerData
{
    public int premium;
	public List<Planet> planets;
    public Planet CP;
    public List<MissionData> availableMissions;
    public long attackTimeStamp;
    public int selectedMission;
    public int hearts;
    public DateTime gameStart;

    public List<bool> tutorialSteps;

	[NonSerialized]
	public Dictionary<int, long> bonusTimes;
	List<int> bonusKeys;
    List<long> bonusValues;

    public PlayerData()
	{
        tutorialSteps = new List<bool>();

        gameStart = DateTime.Now;
		premium = 100;
		planets = new List<Planet>();
		var p = new Planet();
        availableMissions = new List<MissionData>();
        planets.Add(p);

		bonusKeys = new List<int>();
		bonusValues = new List<long>();
		for (int i = 0; i < 10; i++) {
			bonusKeys.Add(i);
			bonusValues.Add(0);
		}
		bonusTimes = Utility.GetFromKeyValues(bonusKeys, bonusValues);

        for (int i = 0; i < 20; i++)
        {
            tutorialSteps.Add(false);
        }
	}

    /// <summary>
    /// Rebuilds every dictionary and points CP at the first planet; CP is not set by the
    /// constructor, so anything reading CP must run after this.
    /// </summary>
    public void InitAllDictionaries()
    {
        foreach (var p in planets)
        {
            p.InitDictionaries();
        }
        bonusTimes = Utility.GetFromKeyValues(bonusKeys, bonusValues);
        CP = planets[0];
    }

    public void PersistAllDictionaries()
    {
        foreach (var p in planets)
        {
            p.PersistDictionaries();
        }
        Utility.SaveToKeyValues(bonusTimes, ref bonusKeys, ref bonusValues);
    }

    /// <summary>
    /// Hourly income estimate: each item with a nonzero cooldown adds (3600 / cooldown) runs at a
    /// tenth of its actualIncome. A cooldown of 60 with actualIncome 50 gives 60 * 50 * 0.1 = 300.
    /// With withCrew, items whose crew level on Singletons.pl.data.CP is 0 are skipped.
    /// </summary>
    public long GetIncome(bool withCrew = false)
    {
        long income = 0;
        foreach (var item in Singletons.im.allItems)
        {
            if (!withCrew || Singletons.pl.data.CP.crewLevels[item.crewID] > 0)
            {
                if (item.baseCooldown != 0)
                {
                    var timeRatio = 3600f / item.baseCooldown;
                    income += (long)Math.Round(timeRatio * item.actualIncome * .1f);
                }
            }
        }

        return income;
    }

    /// <summary>
    /// Income raised to 0.8 and truncated; an income of 1000 gives about 251.
    /// </summary>
    public long GetFleetStrength()
    {
        var income = GetIncome();
        return (long)Math.Pow(income, 0.8f);
    }

    /// <summary>
    /// Replaces the list with three new random missions. Each constructor reads fleet strength
    /// through Singletons.pl.data, so that data must be loaded first.
    /// </summary>
    public void CreateMissions()
    {
        availableMissions = new List<MissionData>();
        availableMissions.Add(new MissionData());
        availableMissions.Add(new MissionData());
        availableMissions.Add(new MissionData());
    }
}

[Serializable]
public class ShopItem
{
	public string identifier;
	public int premAmount;
}
