/*
 * Checks the formulas the jobs rely on directly against configs, PlayerData, the mission
 * generator, save loading, CSV parsing and the formatters, mostly without pressing anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

/// <summary>The rules and branches the jobs rest on.</summary>
public class Rules : SceneTest
{
	[Fact]
	public void PricesFollowTheirCurvesAndStepUpAtTheThresholds()
	{
		Start();
		var drone = Singletons.im.GetConfigByID(1);
		// UpdateCost(n) stores in actualCost the price of n levels from the current level. Two
		// drone levels from 0 cost 36, and zero levels cost 0.
		drone.UpdateCost(2);
		Assert.Equal(36, drone.actualCost);
		drone.UpdateCost(0);
		Assert.Equal(0, drone.actualCost);
		var costs = new List<long>();
		foreach (var level in new[] { 9, 10 })
		{
			Data.CP.itemLevels[1] = level;
			drone.UpdateCost(1);
			costs.Add(drone.actualCost);
		}
		var bike = Singletons.im.GetConfigByID(0);
		foreach (var level in new[] { 48, 49 })
		{
			Data.CP.itemLevels[0] = level;
			bike.UpdateCost(1);
			costs.Add(bike.actualCost);
		}
		// Single-level prices on either side of a threshold: the drone goes from 251 to 464
		// between levels 9 and 10, and the bike from 1067 to 2391 between 48 and 49.
		Assert.Equal(new long[] { 251, 464, 1067, 2391 }, costs);

		var member = Singletons.cm.GetCrewMemberByID(0);
		costs.Clear();
		foreach (var level in new[] { 0, 1, 28, 29, 48, 49 })
		{
			Data.CP.crewLevels[0] = level;
			member.UpdateCost();
			costs.Add(member.actualCost);
		}
		// Crew prices at levels 0/1, 28/29 and 48/49 show the same step-ups.
		Assert.Equal(new long[] { 100, 214, 4061, 5923, 10672, 23909 }, costs);
	}

	[Fact]
	public void IncomeCountsTimedItemsAndFleetStrengthIsItsFourFifthsPower()
	{
		Start();
		Levels(new[] { 50, 10, 5 }, new[] { 0, 1 });
		// The bike (cooldown 0) never counts; drone 720 runs × 50 × 0.1, scout ship 360 runs × 150 × 0.1.
		Assert.Equal(9000, Data.GetIncome());
		// Counting only crewed items leaves the scout ship: crew 1 at level 1 covers items 2 and
		// 3, giving 5400.
		Assert.Equal(5400, Data.GetIncome(true));

		Levels(new int[16]);
		Assert.Equal(0, Data.GetFleetStrength());
		Singletons.im.GetConfigByID(15).actualIncome = 500000;
		Assert.Equal(100000, Data.GetIncome());
		// 100000 raised to the power 0.8 gives 10^(5 × 0.8) = 10000.
		Assert.Equal(10000, Data.GetFleetStrength());
	}

	[Fact]
	public void AwayMoneyPaysATenthOfCompletedRunsTimesTheBonuses()
	{
		Start();
		Levels(new int[16], new[] { 0, 0, 0, 0, 0, 0, 1 });
		Singletons.im.GetConfigByID(12).actualIncome = 500;
		// Crew 6 at level 1 covers item 12. An hour of its income at 500 pays 300.
		Assert.Equal(300, Singletons.em.GetAwayMoney(3600));
		Data.bonusTimes[0] = DateTime.Now.AddHours(1).Ticks;
		Assert.Equal(900, Singletons.em.GetAwayMoney(3600));
		// The bonus makes it 300 × 3 and the ad 300 × 4, so both add to the factor rather than
		// multiply it.
		Assert.Equal(1200, Singletons.em.GetAwayMoney(3600, true));
	}

	[Fact]
	public void MissionsGradeByDurationAndWindowWidth()
	{
		Start();
		Levels(new[] { 10, 10 });
		var r = Data.GetFleetStrength();
		var durations = new[] { 7200, 12600, 18000 };
		var grades = new[,] { { "lowest", "low", "medium" }, { "low", "medium", "high" }, { "low", "high", "highest" } };
		var lows = new[] { 0.85, 0.75, 0.65 };
		var highs = new[] { 0.95, 1.01, 1.1 };
		for (int i = 0; i < 300; i++)
		{
			var mission = new MissionData();
			var d = Array.IndexOf(durations, mission.duration);
			// Single throws unless attackValueLow falls in exactly one window band around fleet
			// strength r. The band index s, together with the duration index d, chooses the
			// expected grade.
			var s = Enumerable.Range(0, 3).Single(w => mission.attackValueLow >= Math.Floor(lows[w] * r) && mission.attackValueLow <= Math.Ceiling((lows[w] + 0.05) * r));
			Assert.InRange(mission.attackValueHigh, Math.Floor(highs[s] * r), Math.Ceiling((highs[s] + 0.06) * r));
			Assert.Equal(grades[d, s], mission.reward);
		}
	}

	[Fact]
	public void AFailedMissionTakesLevelsWithinTheMarginAndNeverAddsAny()
	{
		Start();
		var attacks = Singletons.bn.spaceView.GetComponent<AttackManager>();
		foreach (var level in new[] { 3, 15 })
		{
			// Only the scout ship is owned; below level 10 it is short of its child's requirement.
			Levels(new[] { 0, 0, level });
			Data.CreateMissions();
			// The highest attack values make the fleet fail.
			Data.availableMissions[0].attackValueLow = long.MaxValue - 1;
			Data.availableMissions[0].attackValueHigh = long.MaxValue;
			Data.selectedMission = 0;
			Data.attackTimeStamp = DateTime.Now.Ticks - 1;
			attacks.Refresh();
			Assert.True(attacks.missionFail.activeSelf);
		}
		// At 15 the margin is 5 levels, and 1.5 to 4 hours of income buys 4 to 12 of them.
		Assert.InRange(Data.CP.itemLevels[2], 10, 11);
		// The lost levels are displayed as 15 minus the level left.
		Assert.Equal((15 - Data.CP.itemLevels[2]).ToString(), attacks.nrLost.text);

		Levels(new[] { 0, 0, 3 });
		Data.availableMissions[0].attackValueLow = long.MaxValue - 1;
		Data.availableMissions[0].attackValueHigh = long.MaxValue;
		Data.attackTimeStamp = DateTime.Now.Ticks - 1;
		attacks.Refresh();
		// At level 3 nothing is taken, and the no-losses notice appears.
		Assert.Equal(3, Data.CP.itemLevels[2]);
		Assert.True(attacks.noLosses.activeSelf);
	}

	[Fact]
	public void ADamagedOrForeignSaveStartsANewGame()
	{
		var save = Path.Combine(folder, "savegame.bin");
		File.WriteAllText(save, "not a save");
		Start();
		Assert.Equal(100, Data.CP.cash);

		var stream = new MemoryStream();
		new BinaryFormatter().Serialize(stream, new Dictionary<int, int> { { 1, 2 } });
		// Valid Base64 of a serialized dictionary of the wrong type is also rejected.
		File.WriteAllText(save, Convert.ToBase64String(stream.ToArray()));
		Start();
		Assert.Equal(100, Data.CP.cash);
	}

	[Fact]
	public void TheShippedDataFilesReadAsSixteenItemsAndEightCrew()
	{
		var grid = new CSVReader().SplitCsvGridSemi("a;b\r\nc\r\n");
		// The first index is the column: grid[1, 0] is "b", the second field of the first line.
		Assert.Equal(new[] { 2, 4 }, new[] { grid.GetLength(0), grid.GetLength(1) });
		Assert.Equal("b", grid[1, 0]);

		Start();
		var items = Singletons.im.allItems;
		Assert.Equal(Enumerable.Range(0, 16), items.Select(i => i.itemID));
		Assert.Equal(0, items[0].baseCooldown);
		Assert.Equal(10, items[1].levelReq);
		// Each item after the bike has the previous item as its parent, and its crew is its id
		// divided by 2.
		Assert.All(items.Skip(1), i => Assert.Equal((i.itemID - 1, i.itemID / 2), (i.parentID, i.crewID)));
		foreach (var id in Enumerable.Range(0, 8))
		{
			var member = Singletons.cm.GetCrewMemberByID(id);
			// Each member covers items 2·id and 2·id + 1 and adds 10 % per level.
			Assert.Equal((2 * id, 2 * id + 1, 0.1f), (member.itemID, member.itemID2, member.bonusPercPerLevel));
			Assert.Equal(5, member.flavorTexts.Count(t => t.Length > 0));
		}
	}

	[Fact]
	public void NumbersAndDurationsFormatAsTheScreenShowsThem()
	{
		// Numbers are cut, not rounded, to two decimals with a suffix: 9999 becomes 9.99K.
		Assert.Equal(new[] { "999", "1.00K", "1.23K", "9.99K", "2.50M", "9.22Qi" },
			new long[] { 999, 1000, 1234, 9999, 2500000, long.MaxValue }.Select(Utility.FormatNumber));
		Assert.Equal("45s", Utility.FormatSeconds(45, false));
		Assert.Equal("1m 30s", Utility.FormatSeconds(90, false));
		Assert.Equal("1h 2m 5s", Utility.FormatSeconds(3725, false));
		// With true, only hours and minutes are shown.
		Assert.Equal("3h 30m", Utility.FormatSeconds(12600, true));
		Assert.Equal("2h 0m", Utility.FormatSeconds(7200, true));
	}
}
