/*
 * Credits money earned while the app was away and runs the popup that offers it, with an optional
 * rewarded ad that raises the multiplier. Idle time is measured from CP.lastIdleMoney, which is
 * stamped on pause. It is checked on resume, or after time is bought with premium. Active bonuses
 * in PlayerData.bonusTimes set totalMultiplier, refreshed once a second in Update. Nothing pays
 * out until Player sets managerActive after loading.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using System;
using UnityEngine.Analytics;

public class EventManager : MonoBehaviour
{
    public GameObject awayPopup;
    public bool managerActive = false;
    public TextMeshProUGUI awayMoneyText;
    public Button watchAdBtn;
    public GameObject[] watchObjs;
    public int totalMultiplier = 1;

    long saveAwayMoney;
    float delay;
    int saveTimeAway;
    float analyticsUpdateDelay = 30f;

	void Awake () {
		Singletons.em = this;
    }

    void Start ()
    {

    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Singletons.pl.data.CP.lastIdleMoney = DateTime.Now.Ticks;
        } else
        {
            CheckEvents();
        }
    }

    public void CheckEvents()
    {
        if (managerActive)
        {
            // A tick is 100 ns, so dividing by 1000 and then 10000 gives whole seconds. Only gaps
            // above ten minutes pay out, and the stamp is reset either way so time is never
            // counted twice.
            var timePassed = Mathf.RoundToInt((DateTime.Now.Ticks - Singletons.pl.data.CP.lastIdleMoney) / 1000 / 10000);
            if (timePassed > 10 * 60)
            {
                timePassed = Mathf.Min (timePassed, 172800); // setze zeitspannenmaximum auf 2 tage
                CalculateIdleMoney(timePassed);
            }
            Singletons.pl.data.CP.lastIdleMoney = DateTime.Now.Ticks;
        }
    }

    /// <summary>
    /// Unless adWatched, each call also lowers every item's cooldown by timeAway and rerolls expired
    /// ones, so it is not a pure query.
    /// </summary>
    public long GetAwayMoney(int timeAway, bool adWatched = false)
    {
        // Refreshes totalMultiplier first so that expired bonuses no longer count.
        SetMultiplierBoni();
        long awayMoney = 0;

        foreach (var item in Singletons.im.allItems)
        {
            if (Singletons.pl.data.CP.crewLevels[item.crewID] > 0 && item.baseCooldown != 0)
            {
                // Runs finished while away: 3600 s with cooldown 600 gives 6 runs, and with
                // actualIncome 50 that adds round(6 * 50 * 0.1) = 30.
                var raid = Mathf.FloorToInt((float)timeAway / item.baseCooldown);
                awayMoney += (long)Math.Round(raid * item.actualIncome * .1f);
            }

            // The ad path repeats the same time span, so cooldowns are only advanced on the first
            // call.
            if (adWatched) continue;
            Singletons.pl.data.CP.itemCooldowns[item.itemID] -= timeAway;
            // Expired cooldowns restart at 2 to 14, because the int Range excludes 15; item 0
            // keeps its non-positive value.
            if (Singletons.pl.data.CP.itemCooldowns[item.itemID] <= 0 && item.itemID != 0)
                Singletons.pl.data.CP.itemCooldowns[item.itemID] = UnityEngine.Random.Range(2, 15);
        }

        if (adWatched)
        {
            awayMoney *= 2 + totalMultiplier;
        } else
        {
            awayMoney *= 1 + totalMultiplier;
        }

        return awayMoney;
    }

    void CalculateIdleMoney(int timeAway)
    {
        saveTimeAway = timeAway;
        var awayMoney = GetAwayMoney(timeAway);

        if (awayMoney > 0)
        {
            // Item updates stay paused while the popup is open and until three seconds after
            // ClaimReward.
            Singletons.im.updateItems = false;
            // Both branches show totalMultiplier + 1, so the label reads x1 when no bonus is
            // active.
            if (totalMultiplier == 0)
                awayMoneyText.text = Singletons.pl.GetCurrencyIcon() + Utility.FormatNumber(awayMoney) + "\n<size=44>Bonus: (x1)";
            else
                awayMoneyText.text = Singletons.pl.GetCurrencyIcon() + Utility.FormatNumber(awayMoney) + "\n<size=44>Bonus: (x" + (totalMultiplier + 1) + ")";
            saveAwayMoney = awayMoney;
            watchObjs[0].SetActive(true);
            watchObjs[1].SetActive(true);
            awayPopup.SetActive(true);

            if (Advertisement.IsReady("rewardedVideo"))
            {
                watchAdBtn.interactable = true;
            } else
            {
                watchAdBtn.interactable = false;
            }
        }
    }

    public void ClaimReward()
    {
        Singletons.pl.data.CP.cash += saveAwayMoney;
        Singletons.top.UpdateDisplay();
        awayPopup.SetActive(false);

        Invoke("ReactivateItems", 3f);
    }

    void ReactivateItems()
    {
        Singletons.im.updateItems = true;
    }

    public void WatchAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {          
            // Recomputes the amount rather than doubling the stored one, with adWatched set so
            // cooldowns are not lowered a second time.
            saveAwayMoney = GetAwayMoney(saveTimeAway, true);
            awayMoneyText.text = Singletons.pl.GetCurrencyIcon() + Utility.FormatNumber(saveAwayMoney) + "\n<size=44>Bonus: (x" + (totalMultiplier + 2) + ")";

            watchObjs[0].SetActive(false);
            watchObjs[1].SetActive(false);
        }
    }

    void SetMultiplierBoni()
    {
        var removeKeys = new List<int>();
        totalMultiplier = 0;
        // Expired entries are zeroed after the loop, because writing to the dictionary while
        // enumerating its keys can invalidate the enumerator.
        foreach (var k in Singletons.pl.data.bonusTimes.Keys)
        {
            if (Singletons.pl.data.bonusTimes[k] - DateTime.Now.Ticks < 0)
            {
                removeKeys.Add(k);
            } else
            {
                totalMultiplier += Singletons.bm.GetBonusByID(k).mult;
            }
        }

        foreach (var k in removeKeys)
        {
            Singletons.pl.data.bonusTimes[k] = 0;
        }
    }

    public void SkipTime(string hoursAndPrice)
    {
        // The argument packs a single-digit hour count followed by the price, so "3150" means 3
        // hours for 150 premium.
        var price = int.Parse(hoursAndPrice.Substring(1, hoursAndPrice.Length - 1));
        var hours = int.Parse(hoursAndPrice[0].ToString());

        if (Singletons.pl.data.premium >= price)
        {
            Singletons.pl.data.premium -= price;
            // Backdates the idle stamp by the bought hours (3600 * 10^7 ticks each) so that
            // CheckEvents pays them out as away time. Any real time since the previous stamp is
            // dropped.
            Singletons.pl.data.CP.lastIdleMoney = DateTime.Now.Ticks - hours * 3600L * 1000L * 10000L;
            CheckEvents();

            AnalyticsEvent.Custom("premium_item", new Dictionary<string, object>()
            {
                { "id", "skip" + hours}
            });

            Singletons.top.UpdateDisplay();
        }
        else
        {
            Singletons.bn.ToggleShop();
        }
    }

    void Update ()
    {
        delay -= Time.deltaTime;
        // Runs once a second: enables the ad button if an ad became ready while the popup is open,
        // and refreshes totalMultiplier.
        if (delay <= 0f)
        {
            if (awayPopup.activeSelf && !watchAdBtn.interactable)
            {
                if (Advertisement.IsReady("rewardedVideo"))
                {
                    watchAdBtn.interactable = true;
                }
                else
                {
                    watchAdBtn.interactable = false;
                }
            }
            SetMultiplierBoni();
            delay = 1f;
        }

        analyticsUpdateDelay -= Time.deltaTime;

        // The first report comes after 30 seconds, then every 60.
        if (analyticsUpdateDelay <= 0f)
        {
            analyticsUpdateDelay = 60f;
            AnalyticsEvent.Custom("fleet_update", new Dictionary<string, object>()
            {
                { "fleet", Singletons.pl.data.GetFleetStrength()}
            });
        }
    }
}
