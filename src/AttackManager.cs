/*
 * Runs the timed attack-mission screen. A mission is chosen from the saved list, runs until a
 * stored tick timestamp, and is then resolved as a win or a loss. Refresh decides what to show
 * from attackTimeStamp: zero means no mission is running, a future value means one is in progress,
 * and a past value means one has ended but is not yet resolved. While a mission runs, Update
 * counts updateMissionTimer down and calls RefreshTimer about once per second, and RefreshTimer
 * calls Refresh again once the timestamp has passed. Resolving changes cash, premium, hearts or
 * item levels in the shared save data, regenerates the missions and sets the timestamp back to
 * zero.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AttackManager : MonoBehaviour
{
    public TextMeshProUGUI fleetStrength;
    public TextMeshProUGUI[] missionTexts;
    public GameObject missionSelection;
    public GameObject noSurvDrones;
    public GameObject onGoinMission;
    public TextMeshProUGUI missionTime;
    public TextMeshProUGUI selectedMission;
    public TextMeshProUGUI skipCost;

    public GameObject missionFail;
    public TextMeshProUGUI nrLost;
    public Image typeLost;
    public GameObject lossContainer;
    public GameObject noLosses;

    public GameObject missionWon;
    public TextMeshProUGUI rewards;
    public GameObject itemContainer;

    /// <summary>
    /// Seconds until the next countdown refresh. The value -1 is the stopped marker that Update
    /// checks, and any other value, including the -4 set by SkipMission, keeps the countdown
    /// running.
    /// </summary>
    private float updateMissionTimer = -1f;

    /// <summary>
    /// Stops the countdown and hides all five panels without touching save data, so a running
    /// mission keeps its timestamp and is shown again by the next Refresh.
    /// </summary>
    public void DisableTimer()
    {
        updateMissionTimer = -1f;
        noSurvDrones.SetActive(false);
        missionSelection.SetActive(false);
        onGoinMission.SetActive(false);
        missionFail.SetActive(false);
        missionWon.SetActive(false);
    }

    public void Refresh()
    {
        noSurvDrones.SetActive(false);
        missionSelection.SetActive(false);
        onGoinMission.SetActive(false);
        missionFail.SetActive(false);
        missionWon.SetActive(false);

        // A null list from the save is replaced by an empty one so the Count checks below can run.
        if (Singletons.pl.data.availableMissions == null)
        {
            Singletons.pl.data.availableMissions = new List<MissionData>();
        }

        if (Singletons.pl.data.availableMissions.Count == 0)
        {
            // Missions are generated only once item 1 on planet 0 is above level 9. Otherwise the
            // requirement panel is shown, and the branch below is skipped because the list stays
            // empty.
            if (Singletons.pl.data.planets[0].itemLevels[1] > 9)
            {
                Singletons.pl.data.CreateMissions();
            }
            else
            {
                ShowReqNotMet();
            }
        }

        if (Singletons.pl.data.availableMissions.Count > 0)
        {
            // The stamp is compared with DateTime.Now.Ticks, which is local time in 100-nanosecond
            // units. A future stamp means the mission is running, zero means nothing is selected,
            // and any other past value means the mission ended and still needs resolving.
            if (Singletons.pl.data.attackTimeStamp > System.DateTime.Now.Ticks)
            {
                ShowOngoingMission();
            }
            else if (Singletons.pl.data.attackTimeStamp == 0)
            {
                ShowMissionSelection();
            }
            else
            {
                ShowFinishedMission();
            }
        }
    }

    private void ShowReqNotMet()
    {
        noSurvDrones.SetActive(true);
    }

    private void ShowOngoingMission()
    {
        // selectedMission indexes availableMissions, so it must still be valid for the current
        // list.
        MissionData missionData = Singletons.pl.data.availableMissions[Singletons.pl.data.selectedMission];

        string textToSet = "<sprite name=\"icons_7\">" + missionData.reward;
        textToSet += "\n<sprite name=\"icons_15\">" + Utility.FormatNumber(missionData.attackValueLow);
        textToSet += "\nto " + Utility.FormatNumber(missionData.attackValueHigh);
        textToSet += "\n<sprite name=\"icons_12\">" + Utility.FormatSeconds(missionData.duration, true) + "";
        selectedMission.text = textToSet;
        onGoinMission.SetActive(true);

        // Starts the one-second countdown that Update drives.
        updateMissionTimer = 1f;
        skipCost.text = "<sprite name=\"icons_13\">";
        // Skip costs are keyed on exact durations in seconds and match the costs in SkipMission.
        // For any other duration the text shows only the icon.
        switch(missionData.duration)
        {
            case 7200:
                skipCost.text += "50";
                break;
            case 12600:
                skipCost.text += "70";
                break;
            case 18000:
                skipCost.text += "90";
                break;
        }
        RefreshTimer();
    }

    private void RefreshTimer()
    {
        // Dividing ticks by 10,000,000 gives seconds. Integer division truncates, so 25,999,999
        // remaining ticks show as 2 seconds.
        int remainingSec = Mathf.RoundToInt((Singletons.pl.data.attackTimeStamp - System.DateTime.Now.Ticks) / 1000 / 10000);
        missionTime.text = Utility.FormatSeconds(remainingSec, false);
        // Once time is up, Refresh resolves the mission through ShowFinishedMission, which also
        // stops the countdown.
        if (Singletons.pl.data.attackTimeStamp <= System.DateTime.Now.Ticks)
        {
            Refresh();
        }
    }

    private void ShowFinishedMission()
    {
        // Stops the countdown first so Update does not call RefreshTimer again while the result is
        // on screen.
        updateMissionTimer = -1f;

        MissionData missionData = Singletons.pl.data.availableMissions[Singletons.pl.data.selectedMission];
        // The rolled mission strength is compared with income raised to the power 0.8. For
        // example, an income of 1,000,000 gives 63,095 after truncation to long, so any roll above
        // that is a loss.
        if (Utility.LongRandom(missionData.attackValueLow, missionData.attackValueHigh, new System.Random())
            > (long)System.Math.Pow(Singletons.pl.data.GetIncome(false), 0.8f)) 
        {
            MissionFailed();
        }
        else
        {
            MissionWon();
        }
        // Zeroing the stamp after resolving makes the next Refresh show mission selection instead
        // of resolving the same mission again.
        Singletons.pl.data.attackTimeStamp = 0;
    }

    private void MissionFailed()
    {
        MissionData missionData = Singletons.pl.data.availableMissions[Singletons.pl.data.selectedMission];

        missionFail.SetActive(true);
        // The loss budget is a random 1.5 to 4 times income, converted to a whole number.
        long realLoss = System.Convert.ToInt64(UnityEngine.Random.Range(1.5f, 4f) * Singletons.pl.data.GetIncome(false));
        ItemConfig randomItem = Singletons.im.GetRandomItem(0);
        randomItem.UpdateCost(1);
        // levelMargin is the smallest gap between the chosen item's level and the levelReq of any
        // item whose parentID is its itemID, so a loss cannot drop the item below what a child
        // needs. With no children it stays int.MaxValue.
        int levelMargin = int.MaxValue;
        foreach (ItemConfig child in Singletons.im.allItems)
        {
            if (child.parentID == randomItem.itemID)
            {
                levelMargin = System.Math.Min(levelMargin, Singletons.pl.data.planets[0].itemLevels[randomItem.itemID] - child.levelReq);
            }
        }
        // Items are redrawn, with the margin recomputed each time, until one is found whose
        // actualCost after UpdateCost(1) is within the loss budget.
        while (randomItem.actualCost > realLoss)
        {
            randomItem = Singletons.im.GetRandomItem(0);
            randomItem.UpdateCost(1);
            levelMargin = int.MaxValue;
            foreach (ItemConfig child in Singletons.im.allItems)
            {
                if (child.parentID == randomItem.itemID)
                {
                    levelMargin = System.Math.Min(levelMargin, Singletons.pl.data.planets[0].itemLevels[randomItem.itemID] - child.levelReq);
                }
            }
            
        }
        typeLost.sprite = randomItem.itemSprite;

        // The levels lost are how many times the cost fits into the budget, clamped to the range 0
        // to levelMargin and then to the current level. For example, a budget of 3,000, a cost of
        // 700 and a margin of 2 give min(4, 2) = 2.
        int levelsLost = System.Math.Max(0, System.Math.Min(Mathf.FloorToInt(realLoss / randomItem.actualCost), levelMargin));
        levelsLost = System.Math.Min(levelsLost, Singletons.pl.data.planets[0].itemLevels[randomItem.itemID]);
        // When zero levels are lost, the no-losses panel is shown and the save is left unchanged.
        if (levelsLost == 0)
        {
            lossContainer.SetActive(false);
            noLosses.SetActive(true);
        }
        else
        {
            lossContainer.SetActive(true);
            noLosses.SetActive(false);
            Singletons.pl.data.planets[0].itemLevels[randomItem.itemID] -= levelsLost;
            nrLost.text = levelsLost.ToString("N0");
        }
        // New missions are generated before ShowFinishedMission zeroes the timestamp.
        Singletons.pl.data.CreateMissions();

        string eventName = "mission_lost";
        Dictionary<string, object> dictValues = new Dictionary<string, object>();
        dictValues.Add("reward", missionData.reward);
        UnityEngine.Analytics.AnalyticsEvent.Custom(eventName, dictValues);
    }

    private void MissionWon()
    {
        MissionData missionData = Singletons.pl.data.availableMissions[Singletons.pl.data.selectedMission];

        missionWon.SetActive(true);
        // Cash and premium start at zero, so a reward string that matches no case grants nothing.
        long rewardCash = 0;
        int rewardPremium = 0;
        bool getItem = false;

        // Each tier scales cash from current income. In the high and highest tiers, a 70% roll
        // picks the smaller multiplier.
        switch (missionData.reward)
        {
            case "lowest":
                rewardCash = System.Convert.ToInt64(0.5f * Singletons.pl.data.GetIncome(false));
                if (UnityEngine.Random.Range(0, 100) < 25)
                {
                    getItem = true;
                }
                break;
            case "low":
                rewardCash = System.Convert.ToInt64(0.75f * Singletons.pl.data.GetIncome(false));
                if (UnityEngine.Random.Range(0, 100) < 40)
                {
                    getItem = true;
                }
                break;

            case "medium":

                rewardCash = Singletons.pl.data.GetIncome(false);
                if (UnityEngine.Random.Range(0,100) < 2)
                {
                    rewardPremium = 1;
                }
                if (UnityEngine.Random.Range(0, 100) < 70)
                {
                    getItem = true;
                }
                break;
            case "high":
                if (UnityEngine.Random.Range(0, 100) < 70)
                {
                    rewardCash = System.Convert.ToInt64(2f * Singletons.pl.data.GetIncome(false));
                }
                else
                {
                    rewardCash = System.Convert.ToInt64(3f * Singletons.pl.data.GetIncome(false));
                }
                // The premium rolls are independent, and each later success overwrites an earlier
                // one. A 1% success therefore gives 5 even when the 5% roll also succeeded.
                if (UnityEngine.Random.Range(0, 100) < 5)
                {
                    rewardPremium = 1;
                }
                if (UnityEngine.Random.Range(0, 100) < 2)
                {
                    rewardPremium = 2;
                }
                if (UnityEngine.Random.Range(0, 100) < 1)
                {
                    rewardPremium = 5;
                }
                if (UnityEngine.Random.Range(0, 100) < 85)
                {
                    getItem = true;
                }
                break;
            case "highest":
                if (UnityEngine.Random.Range(0, 100) < 70)
                {
                    rewardCash = System.Convert.ToInt64(3.5f * Singletons.pl.data.GetIncome(false));
                }
                else
                {
                    rewardCash = System.Convert.ToInt64(5f * Singletons.pl.data.GetIncome(false));
                }
                if (UnityEngine.Random.Range(0, 100) < 10)
                {
                    rewardPremium = 1;
                }
                if (UnityEngine.Random.Range(0, 100) < 5)
                {
                    rewardPremium = 2;
                }
                if (UnityEngine.Random.Range(0, 100) < 2)
                {
                    rewardPremium = 5;
                }
                // The highest tier always grants an item.
                getItem = true;
                break;
        }

        rewards.text = Singletons.pl.currencyIcons[0] + Utility.FormatNumber(rewardCash);
        if (rewardPremium>0)
        {
            rewards.text += "\n<sprite name=\"icons_13\">" + rewardPremium;
        }

        // An item reward is stored as one more heart.
        if (getItem)
        {
            Singletons.pl.data.hearts++;
            itemContainer.SetActive(true);
        }
        else
        {
            itemContainer.SetActive(false);
        }

        // Cash goes to planet 0, and the top display is updated before the missions are
        // regenerated.
        Singletons.pl.data.planets[0].cash += rewardCash;
        Singletons.pl.data.premium += rewardPremium;
        Singletons.top.UpdateDisplay();
        Singletons.pl.data.CreateMissions();

        string eventName = "mission_won";
        Dictionary<string, object> dictValues = new Dictionary<string, object>();
        dictValues.Add("reward", missionData.reward);
        UnityEngine.Analytics.AnalyticsEvent.Custom(eventName, dictValues);
    }

    private void ShowMissionSelection()
    {
        missionSelection.SetActive(true);

        // Update total attack strength
        long fleetScore = Singletons.pl.data.GetFleetStrength();
        fleetStrength.text = "<sprite name=\"icons_15\">" + Utility.FormatNumber(fleetScore);

        // missionTexts is indexed by list position, so it needs at least as many entries as
        // availableMissions.
        int i = 0;
        foreach (MissionData missionData in Singletons.pl.data.availableMissions)
        {
            string textToSet = Singletons.pl.currencyIcons[0] + missionData.reward;
            textToSet += "\n<sprite name=\"icons_15\">" + Utility.FormatNumber(missionData.attackValueLow);
            textToSet += "\nto " + Utility.FormatNumber(missionData.attackValueHigh);
            textToSet += "\n<sprite name=\"icons_12\">" + Utility.FormatSeconds(missionData.duration,true) + "";
            missionTexts[i].text = textToSet;
            i++;
        }
    }

    /// <summary>
    /// Stores the list index and sets the end stamp to now plus the duration in seconds times
    /// 10,000,000 ticks. A 7,200-second mission therefore ends 72,000,000,000 ticks later.
    /// </summary>
    public void SelectMission(int which)
    {
        Singletons.pl.data.selectedMission = which;
        Singletons.pl.data.attackTimeStamp = System.DateTime.Now.Ticks + Singletons.pl.data.availableMissions[which].duration * 1000L * 10000L;

        // Refresh then finds a future stamp and shows the ongoing panel.
        Singletons.pl.CheckNotification();
        Refresh();
    }

    public void SkipMission()
    {
        MissionData missionData = Singletons.pl.data.availableMissions[Singletons.pl.data.selectedMission];
        // The cost stays 0 for durations other than the three listed, matching the cost text left
        // empty in ShowOngoingMission.
        int cost = 0;
        switch (missionData.duration)
        {
            case 7200:
                cost = 50;
                break;
            case 12600:
                cost = 70;
                break;
            case 18000:
                cost = 90;
                break;
        }
        if (Singletons.pl.data.premium>=cost)
        {
            // Setting the stamp to now makes it already passed. The -4 value is not the stopped
            // marker and is below zero, so the next Update calls RefreshTimer at once, which
            // resolves the mission.
            Singletons.pl.data.attackTimeStamp = System.DateTime.Now.Ticks;
            Singletons.pl.data.premium -= cost;
            updateMissionTimer = -4;

            string eventName = "premium_item";
            Dictionary<string, object> dictValues = new Dictionary<string, object>();
            dictValues.Add("id", "skipmission");
            UnityEngine.Analytics.AnalyticsEvent.Custom(eventName, dictValues);

            Singletons.pl.CheckNotification();
            Singletons.top.UpdateDisplay();
        }
        else
        {
            // Without enough premium, the shop view opens instead.
            Singletons.bn.ToggleShop();
        }
    }

    /// <summary>
    /// Counts down only while the timer is not -1. After each elapsed second it re-arms to 1 before
    /// calling RefreshTimer, which may set it back to -1 through ShowFinishedMission.
    /// </summary>
    private void Update()
    {
        if (updateMissionTimer!=-1f)
        {
            updateMissionTimer -= Time.deltaTime;
        }        
        if ((updateMissionTimer!=-1f) && updateMissionTimer <= 0)
        {
            updateMissionTimer = 1f;
            RefreshTimer();
        }
    }
}
