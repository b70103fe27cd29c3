/*
 * Plays each job end to end through the running scene, using the SceneTest helpers. Start builds
 * the scene in the test's own folder and must come before any Data access. Press succeeds only
 * when Scene.Press returns null; a refused press returns a message such as "upgradeBtn 1 is
 * disabled". Levels writes levels and cash, then refreshes the screen. Frames and Seconds advance
 * the game in 0.05 s frames, so each wait sets how far timers, cooldowns and animations have run.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>One test a job, played through the scene's presses as the example plays it.</summary>
public class Jobs : SceneTest
{
	/// <summary>
	/// TextMeshPro sprite tag that money texts put in front of the formatted amount.
	/// </summary>
	const string Cash = "<sprite name=\"icons_0\">";

	/// <summary>
	/// Waits 0.5 s before dismissing tutorial box 10, because a fresh box refuses presses until
	/// then. The 30 frames (1.5 s) after the planet press let the camera finish its move:
	/// SpaceMapMovesToAPlanetAndBack shows the panel missing at 24 frames and present at 30.
	/// </summary>
	void OpenPlanet(string planet)
	{
		Press("menuBtnImages[2]");
		Seconds(0.5f);
		Press("tutorialBoxes[10]");
		Press(planet);
		Frames(30);
	}

	[Fact]
	public void NewGameStartsWithFreshDataAndTheTutorial()
	{
		Start();
		Assert.Equal(100, Data.CP.cash);
		Assert.Equal(100, Data.premium);
		Assert.Equal(16, Singletons.im.itemContainer.transform.Cast<Transform>().Count());
		Assert.Equal("Rita", Singletons.cm.GetCrewMemberByID(0).memberName);
		Assert.Equal("100", Text("cashDisplay"));
		Assert.Equal("100", Text("premDisplay"));
		Assert.True(Shown("tutorialBoxes[0]"));
		// Only the bike and one locked entry are listed; the locked entry shows its unlock
		// requirement.
		Assert.Equal(new[] { "Bike", "???" }, Texts("itemName"));
		Assert.Equal("<color=#ffffff>Req: Bike Level 10</color>", Text("itemDesc", 1));
	}

	[Fact]
	public void TheBackgroundSavesAndTheNextStartRestores()
	{
		Start();
		Levels(new[] { 12, 3 }, new[] { 2 }, 5000);
		Data.CP.itemCooldowns[1] = 4;
		Data.premium = 150;
		Data.hearts = 2;
		Data.tutorialSteps[4] = true;
		Data.bonusTimes[1] = DateTime.Now.AddHours(1).Ticks;
		// Missions are generated at random, so the values are captured here and compared after the
		// reload.
		Data.CreateMissions();
		var bonus = Data.bonusTimes[1];
		var mission = Data.availableMissions[2].attackValueHigh;
		// Pausing writes savegame.bin into the test folder. The following Start rebuilds the scene
		// from that same folder.
		Background(true);
		Assert.True(File.Exists(Path.Combine(folder, "savegame.bin")));

		Start();
		Assert.Equal(5000, Data.CP.cash);
		Assert.Equal(12, Data.CP.itemLevels[0]);
		Assert.Equal(4, Data.CP.itemCooldowns[1]);
		Assert.Equal(2, Data.CP.crewLevels[0]);
		Assert.Equal(150, Data.premium);
		Assert.Equal(2, Data.hearts);
		Assert.True(Data.tutorialSteps[4]);
		Assert.Equal(bonus, Data.bonusTimes[1]);
		Assert.Equal(mission, Data.availableMissions[2].attackValueHigh);
		// A restored game does not reopen the first tutorial box.
		Assert.False(Shown("tutorialBoxes[0]"));

		Data.premium = 90;
		Background(true);
		Start();
		Assert.Equal(90, Data.premium);

		Data.premium = 120;
		Background(true);
		// With the save file damaged, cash falls back to the new-game 100 while premium stays at
		// 120, so premium is restored from somewhere other than savegame.bin.
		File.WriteAllText(Path.Combine(folder, "savegame.bin"), "damaged");
		Start();
		Assert.Equal(100, Data.CP.cash);
		Assert.Equal(120, Data.premium);
	}

	[Fact]
	public void BuyingTakesThePriceAndRaisesTheLevel()
	{
		Start();
		Press("upgradeBtn");
		// The first bike level costs 10: 100 becomes 90.
		Assert.Equal(90, Data.CP.cash);
		Assert.Equal(1, Data.CP.itemLevels[0]);

		Levels(new[] { 10 }, null, 1000);
		// Switches the second row, the drone, to buying ten levels at once.
		Press("x10Obj", 1);
		// The ten levels cost 1175. The formatter cuts this to two decimals, giving 1.17K, in the
		// same way that 1234 becomes 1.23K.
		Assert.Equal(Cash + "1.17K", Text("upgradeText", 1));
		// 1000 cash is below 1175, so the press is refused and no level is added.
		Assert.Equal("upgradeBtn 1 is disabled", Scene.Press("upgradeBtn", 1));
		Assert.Equal(0, Data.CP.itemLevels[1]);

		Levels(new[] { 10 }, null, 2000);
		Press("upgradeBtn", 1);
		Assert.Equal(10, Data.CP.itemLevels[1]);
		Assert.Equal(2000 - 1175, Data.CP.cash);
		// A purchase starts the drone's 5 s cooldown.
		Assert.Equal(5, Data.CP.itemCooldowns[1]);
	}

	[Fact]
	public void CollectingPaysTheIncomeAndShowsAFloatingText()
	{
		Start();
		// At bike level 0 the collect button refuses the press.
		Assert.NotNull(Scene.Press("clickButton"));
		Levels(new[] { 10, 1 });
		Press("clickButton");
		// The bike at level 10 pays 100 per press.
		Assert.Equal(200, Data.CP.cash);
		Assert.Equal(new[] { Cash + "100" }, Texts("floatLabel"));

		Press("clickButton", 1);
		// The drone at level 1 pays 5 and then cools down for 5 s. The next line checks that a
		// press during the cooldown is refused.
		Assert.Equal(205, Data.CP.cash);
		Assert.Equal(5, Data.CP.itemCooldowns[1]);
		Assert.NotNull(Scene.Press("clickButton", 1));
		Seconds(1.5f);
		// Floating labels are gone after 1.5 s (30 frames).
		Assert.Empty(Texts("floatLabel"));
	}

	[Fact]
	public void EverySecondCooldownsRunAndCrewCollects()
	{
		Start();
		Levels(new[] { 10, 9 }, new[] { 6 });
		Data.CP.itemCooldowns[1] = 2;
		Assert.Equal(3, Texts("itemName").Length);

		// Set without a refresh. The per-second tick redraws the list, which is why the count
		// rises from 3 to 4 afterwards.
		Data.CP.itemLevels[1] = 10;
		Seconds(2.5f);
		// Crew level 6 adds 5 × 10 %: ceil(5 × 10 × 1.5) = 75.
		Assert.Equal(175, Data.CP.cash);
		// After the crew collects, the drone's cooldown restarts at 5.
		Assert.Equal(5, Data.CP.itemCooldowns[1]);
		Assert.Equal(4, Texts("itemName").Length);
	}

	[Fact]
	public void CrewListsMembersAndUpgradesTakeThePrice()
	{
		Start();
		Levels(new[] { 10 }, null, 1000);
		Press("menuBtnImages[0]");
		Assert.Equal(new[] { "Rita", "???" }, Texts("memberName").Take(2));
		Assert.Equal("Req: Scout Ship Level 10", Text("desc", 1));
		Assert.Equal("Auto-collect Bike & Surveillance Drone", Text("desc"));
		Press("upgradeBtn");
		Assert.Equal(1, Data.CP.crewLevels[0]);
		// The first crew upgrade costs 100, matching the level-0 crew price in Rules.
		Assert.Equal(900, Data.CP.cash);
		Assert.Equal("1", Text("level"));

		Levels(new[] { 10 }, new[] { 4 }, 1000);
		// At crew level 4 the upgrade costs a heart (icons_3) instead of cash, so with 0 hearts
		// the press is refused.
		Assert.Equal("<sprite name=\"icons_3\">0/1", Text("upgradeText"));
		Assert.NotNull(Scene.Press("upgradeBtn"));
		Data.hearts = 1;
		Singletons.top.UpdateDisplay();
		Press("upgradeBtn");
		Assert.Equal(5, Data.CP.crewLevels[0]);
		// The heart is used up, and the level goes from 4 to 5.
		Assert.Equal(0, Data.hearts);
	}

	[Fact]
	public void CrewDetailOpensAtTheNewestUnlockedPage()
	{
		Start();
		Levels(new[] { 10 }, new[] { 12 });
		Press("menuBtnImages[0]");
		Press("portraitImg");
		Assert.Equal("Page 3/5", Text("pageText"));
		Assert.Equal("Rita found a shortcut over the ridge.", Text("flavorText"));
		// At level 12 the third page is the newest unlocked one, so the next-page button is
		// refused.
		Assert.NotNull(Scene.Press("pageBtns[1]"));
		Press("pageBtns[0]");
		Assert.Equal("Page 2/5", Text("pageText"));
		Press("pageBtns[1]");
		Assert.Equal("Page 3/5", Text("pageText"));
		Press("closeBtn");
		Assert.False(Shown("memberPopup"));
	}

	[Fact]
	public void BonusesCostPremiumAndRaiseTheMultiplier()
	{
		Start();
		Press("menuBtnImages[1]");
		Assert.Equal("Get x2 idle income for 30 minutes", Text("descText"));
		Assert.Equal("Get x3 idle income for 1 days", Text("descText", 2));
		Assert.Equal("<sprite name=\"icons_13\">10", Text("costText"));
		Press("buyBtn");
		var expiry = Data.bonusTimes[0];
		// The first purchase sets the expiry to about 30 minutes from now.
		Assert.InRange(expiry - DateTime.Now.Ticks, TimeSpan.FromMinutes(29).Ticks, TimeSpan.FromMinutes(30).Ticks);
		Press("buyBtn");
		// A second purchase extends the existing expiry by 30 minutes instead of restarting from
		// now. Each purchase costs 10 premium.
		Assert.Equal(expiry + TimeSpan.FromMinutes(30).Ticks, Data.bonusTimes[0]);
		Assert.Equal(80, Data.premium);
		Seconds(2.1f);
		Assert.Equal("x2", Text("multiplierText"));
		// Two stacked purchases leave almost 60 minutes, shown as 59m once a little time has run.
		Assert.StartsWith("59m", Text("bonusTime(Clone)"));

		Press("buyBtn", 2);
		// With 80 premium, the third bonus charges nothing and opens the shop instead.
		Assert.Equal(80, Data.premium);
		Assert.True(Shown("shopView"));
	}

	[Fact]
	public void TimeSkipPaysIdleMoneyForPremium()
	{
		Start();
		Levels(new[] { 10, 10 });
		Data.CP.itemCooldowns[1] = 3;
		Press("menuBtnImages[1]");
		Press("skip1h");
		// No crew, so nothing is owed: no popup, and the items keep updating.
		Assert.Equal(70, Data.premium);
		Assert.False(Shown("awayPopup"));
		var cooldown = Data.CP.itemCooldowns[1];
		Seconds(1.1f);
		// Items keep ticking after the skip: the cooldown drops by 1 within 1.1 s.
		Assert.Equal(cooldown - 1, Data.CP.itemCooldowns[1]);

		Levels(new[] { 10, 10 }, new[] { 1 });
		// With Rita at level 1 covering the drone: 3600 s / 5 s = 720 runs × 50 × 0.1 = 3600,
		// shown as 3.60K.
		Assert.Equal("Get " + Cash + "3.60K idle money now!", Text("speedBonusTexts[0]"));
		Press("skip1h");
		Assert.Equal(40, Data.premium);
		Assert.StartsWith(Cash + "3.60K", Text("awayMoneyText"));

		Data.premium = 20;
		Press("skip1h");
		// 20 premium is short of the 30-premium cost, so the shop opens.
		Assert.True(Shown("shopView"));
	}

	[Fact]
	public void AwayIncomeIsPaidThroughThePopup()
	{
		Start();
		Levels(new[] { 10, 10 }, new[] { 1 });
		Data.CP.lastIdleMoney = DateTime.Now.AddMinutes(-9).Ticks;
		Background(false);
		// Nine minutes away is too short to bring up the popup.
		Assert.False(Shown("awayPopup"));

		Data.CP.lastIdleMoney = DateTime.Now.AddDays(-3).Ticks;
		Background(false);
		// At most 2 days: 172800 s / 5 s × 50 × 0.1.
		Assert.Equal(Cash + "172.80K\n<size=44>Bonus: (x1)", Text("awayMoneyText"));
		// Item updates stay paused while the popup is open.
		Assert.False(Singletons.im.updateItems);
		Press("watchAdBtn");
		// The ad doubles the amount: 172.80K becomes 345.60K.
		Assert.StartsWith(Cash + "345.60K", Text("awayMoneyText"));
		Press("claimBtn");
		Assert.Equal(100 + 345600, Data.CP.cash);
		Assert.False(Shown("awayPopup"));
		Seconds(3.1f);
		// Item updates resume within 3.1 s of claiming.
		Assert.True(Singletons.im.updateItems);
	}

	[Fact]
	public void ShopPacksGoToTheStoreAndOnlyAValidPurchaseCredits()
	{
		Start();
		Press("menuBtnImages[3]");
		Assert.Equal(new[] { "90", "190", "450", "1000", "3000" }, Texts("premAmount"));
		Assert.Equal("", Text("buyText"));
		Press("buyBtn", 2);
		// Pressing a pack hands off to the store and credits nothing by itself.
		Assert.Equal(100, Data.premium);

		// Standard output is captured so the purchaser's analytics line can be checked, then
		// restored right after the call.
		var stdout = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		// This receipt fails validation: processing still reports Complete, logs fraud and leaves
		// premium unchanged.
		var result = Singletons.pc.ProcessPurchase(new PurchaseEventArgs(new Product(Purchaser.kProduct450gems, "receipt")));
		Console.SetOut(stdout);
		Assert.Equal(PurchaseProcessingResult.Complete, result);
		Assert.Contains("analytics: fraud", log.ToString());
		Assert.Equal(100, Data.premium);

		Singletons.sm.ItemBought(Purchaser.kProduct450gems);
		// Crediting through ItemBought adds the pack's 450: 100 + 450 = 550.
		Assert.Equal("550", Text("premDisplay"));
	}

	[Fact]
	public void SpaceMapMovesToAPlanetAndBack()
	{
		Start();
		Press("menuBtnImages[2]");
		Assert.True(Shown("spaceView"));
		Assert.False(Shown("itemView"));
		var asteroid = Scene.Visible().First(go => go.name == "asteroid").GetComponent<Animation>();
		// The asteroid animation speed is chosen in the range 0.5 to 1.1.
		Assert.InRange(asteroid["asteroid"].speed, 0.5f, 1.1f);
		Seconds(0.5f);
		Press("tutorialBoxes[10]");

		Press("earth");
		Frames(24);
		Assert.False(Shown("detailPanel"));
		Frames(6);
		Assert.True(Shown("earthPanel"));
		Assert.Equal("Earth", Text("planetName"));
		Assert.Equal("<sprite name=\"icons_15\">0", Text("attackStrength"));
		// Opening a planet moves the camera from z = -10 to -4.2, and Back returns it.
		Assert.Equal(-4.2f, Singletons.bn.gameCam.transform.position.z, 2);

		Press("back");
		Frames(30);
		Assert.False(Shown("detailPanel"));
		Assert.Equal(-10f, Singletons.bn.gameCam.transform.position.z, 2);
		Press("arsen");
		Frames(30);
		Assert.True(Shown("arsenPanel"));
		Press("close");
		Assert.True(Shown("itemView"));
		Assert.False(Shown("spaceView"));
	}

	[Fact]
	public void MissionsRunOnErachunAndEndWithAResult()
	{
		Start();
		Levels(new[] { 10, 9 });
		OpenPlanet("erachun");
		// Drone level 9 is one short of the 10 that Erachun asks for, so the no-drones notice
		// appears.
		Assert.True(Shown("noSurvDrones"));

		Levels(new[] { 10, 10 });
		Press("back");
		Press("erachun");
		Frames(30);
		Assert.True(Shown("missionSelection"));
		Assert.Equal(3, Data.availableMissions.Count);
		Press("missionTexts[1]");
		var mission = Data.availableMissions[1];
		Assert.Equal(1, Data.selectedMission);
		// The timestamp is now plus the duration in seconds, at 10,000,000 ticks per second, minus
		// up to 5 s for elapsed frames.
		Assert.InRange(Data.attackTimeStamp - DateTime.Now.Ticks, (mission.duration - 5) * 10000000L, mission.duration * 10000000L);
		// The skip price follows the duration: 7200 s costs 50, 12600 s costs 70, and anything
		// else costs 90.
		var cost = mission.duration == 7200 ? 50 : mission.duration == 12600 ? 70 : 90;
		Assert.Equal("<sprite name=\"icons_13\">" + cost, Text("skipCost"));
		Data.attackTimeStamp = DateTime.Now.AddSeconds(90.5).Ticks;
		Frames(21);
		Assert.Equal("1m 30s", Text("missionTime"));
		Data.attackTimeStamp = DateTime.Now.AddSeconds(0.9).Ticks;
		Frames(21);
		// With under a second left, the mission still shows as ongoing.
		Assert.True(Shown("onGoinMission"));

		// A window of 0 to 1 lets the fleet win.
		mission.attackValueLow = 0;
		mission.attackValueHigh = 1;
		Press("skipBtn");
		Frames(1);
		Assert.True(Shown("missionWon"));
		// The skip cost is taken, and a win may return up to 5 premium.
		Assert.InRange(Data.premium, 100 - cost, 100 - cost + 5);
		Assert.True(Data.CP.cash > 100);
		Assert.Equal(0, Data.attackTimeStamp);
		// A finished mission clears the timestamp and is removed from the list.
		Assert.DoesNotContain(mission, Data.availableMissions);

		Seconds(0.5f);
		Press("tutorialBoxes[5]");
		Press("back");
		Press("erachun");
		Frames(30);
		Press("missionTexts[0]");
		Data.premium = 0;
		Press("skipBtn");
		// Skipping with 0 premium opens the shop.
		Assert.True(Shown("shopView"));
	}

	[Fact]
	public void TutorialBoxesOpenAtTheirSteps()
	{
		Start();
		// A freshly shown box refuses presses until 0.5 s have passed.
		Assert.Equal("tutorialBoxes[0] 0 is disabled", Scene.Press("tutorialBoxes[0]"));
		Seconds(0.5f);
		Press("tutorialBoxes[0]");
		Assert.False(Shown("tutorialBoxes[0]"));

		Press("upgradeBtn");
		Assert.True(Shown("tutorialBoxes[1]"));
		for (int i = 0; i < 3; i++)
			Press("clickButton");
		// Three collect presses bring up box 9.
		Assert.True(Shown("tutorialBoxes[9]"));
		Levels(new[] { 10 }, null, 1000);
		Press("upgradeBtn", 1);
		Assert.True(Shown("tutorialBoxes[2]"));
		Press("menuBtnImages[0]");
		Assert.True(Shown("tutorialBoxes[3]"));
		Press("menuBtnImages[1]");
		Assert.True(Shown("tutorialBoxes[4]"));
		Press("menuBtnImages[3]");
		Assert.True(Shown("tutorialBoxes[6]"));
		Levels(new[] { 10, 10 }, new[] { 4 });
		// Raising crew to level 4 brings up box 8.
		Assert.True(Shown("tutorialBoxes[8]"));

		Press("menuBtnImages[2]");
		Assert.True(Shown("tutorialBoxes[10]"));
		Press("erachun");
		Frames(30);
		// While box 10 is open, the planet press does not open a panel.
		Assert.False(Shown("detailPanel"));
		Seconds(0.5f);
		Press("tutorialBoxes[10]");
		Press("erachun");
		Frames(30);
		// Once box 10 is dismissed, Erachun opens and shows box 5.
		Assert.True(Shown("tutorialBoxes[5]"));
	}
}
