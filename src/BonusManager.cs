/*
 * Builds the premium bonus list. Each BonusItem in allItems gets a card and a separate timer
 * object under one container, at matching list positions. Refresh destroys and recreates these
 * objects. RefreshData, run about once per second from Update, refills them in place and rewrites
 * the remaining time of each active bonus. bonusTimes in the save holds an end time in ticks for
 * each bonusID, with zero meaning inactive, and BuyItem spends premium to extend that end time.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BonusManager : MonoBehaviour
{
    public List<BonusItem> allItems;

    public GameObject bonusPrefab;
    public GameObject timePrefab;
    public GameObject bonusContainer;

    public TextMeshProUGUI[] speedBonusTexts;
    private List<GameObject> createdItems;
    private List<GameObject> createdTimers;

    private void Awake()
    {
        // Registers this instance as Singletons.bm, which FillBonusItem and BottomNav call into.
        Singletons.bm = this;
    }

    public void Refresh()
    {
        // Old objects are destroyed before rebuilding so that reopening does not stack duplicate
        // rows.
        if (createdItems!=null)
        {
            for (int i=0;i< createdItems.Count;i++)
            {
                Destroy(createdItems[i]);
            }
        }
        createdItems = new List<GameObject>();

        if (createdTimers != null)
        {
            for (int i = 0; i < createdTimers.Count; i++)
            {
                Destroy(createdTimers[i]);
            }
        }
        createdTimers = new List<GameObject>();

        foreach (BonusItem item in allItems)
        {
            GameObject createdItem = Instantiate(bonusPrefab);
            createdItem.transform.SetParent(bonusContainer.transform, false);
            createdItem.GetComponent<FillBonusItem>().Fill(item);
            createdItems.Add(createdItem);

            GameObject createdTime = Instantiate(timePrefab);
            createdTime.transform.SetParent(bonusContainer.transform, false);
            createdTimers.Add(createdTime);
            // A zero end time hides the timer. Otherwise the remaining ticks are divided by
            // 10,000,000 to get whole seconds.
            if (Singletons.pl.data.bonusTimes[item.bonusID] == 0)
            {
                createdTime.SetActive(false);
            }
            else
            {
                int remainingSec = (int)((Singletons.pl.data.bonusTimes[item.bonusID] - System.DateTime.Now.Ticks) / 1000 / 10000);
                createdTime.GetComponentInChildren<TextMeshProUGUI>().text = Utility.FormatSeconds(remainingSec, false);
            }
        }
    }

    public void RefreshData()
    {
        int i = 0;
        // Rows are matched to allItems by position, so this relies on the list being unchanged
        // since Refresh. Before the first Refresh, only the speed texts are updated.
        if (createdItems!=null)
        {
            foreach(BonusItem item in allItems)
            {
                createdItems[i].GetComponent<FillBonusItem>().Fill(item);
                if (Singletons.pl.data.bonusTimes[item.bonusID] == 0)
                {
                    createdTimers[i].SetActive(false);
                }
                else
                {
                    createdTimers[i].SetActive(true);
                    int remainingSec = (int)((Singletons.pl.data.bonusTimes[item.bonusID] - System.DateTime.Now.Ticks) / 1000 / 10000);
                    createdTimers[i].GetComponentInChildren<TextMeshProUGUI>().text = Utility.FormatSeconds(remainingSec, false);
                }
                i++;
            }
        }
        // Both offers show idle income, the second five times that amount.
        speedBonusTexts[0].text = "Get " + Singletons.pl.currencyIcons[0] + Utility.FormatNumber(Singletons.pl.data.GetIncome(true)) + " idle money now!";
        speedBonusTexts[1].text = "Get " + Singletons.pl.currencyIcons[0] + Utility.FormatNumber(5 * Singletons.pl.data.GetIncome(true)) + " idle money now!";
    }

    public void BuyItem(BonusItem toBuy)
    {
        if (Singletons.pl.data.premium>=toBuy.cost)
        {
            Singletons.pl.data.premium -= toBuy.cost;
            // A zero end time starts from now. Otherwise the purchase is added to the existing end
            // time, so repeated purchases stack.
            if (Singletons.pl.data.bonusTimes[toBuy.bonusID] == 0)
            {
                Singletons.pl.data.bonusTimes[toBuy.bonusID] = System.DateTime.Now.Ticks;
            }
            // Minutes become ticks as minutes × 60 × 10,000,000, so 30 minutes adds
            // 18,000,000,000.
            Singletons.pl.data.bonusTimes[toBuy.bonusID] += 60 * toBuy.minutes * 1000L * 10000L;
            Singletons.top.UpdateDisplay();

            string eventName = "premium_item";

            Dictionary<string, object> dictValues = new Dictionary<string, object>();
            dictValues.Add("id", toBuy.bonusID.ToString());
            UnityEngine.Analytics.AnalyticsEvent.Custom(eventName, dictValues);
            
        }
        else
        {
            // With too little premium, the shop opens instead of the purchase.
            Singletons.bn.ToggleShop();
        }
        
    }

    /// <summary>
    /// Linear search that returns null when no item has the ID.
    /// </summary>
    public BonusItem GetBonusByID(int bonusID)
    {
        foreach (BonusItem item in allItems)
        {
            if (item.bonusID == bonusID)
            {
                return item;
            }
        }
        return null;
    }
    

    /// <summary>
    /// Seconds left until the next RefreshData.
    /// </summary>
    private float delay = 1f;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        delay -= Time.deltaTime;
        if (delay <= 0)
        {
            RefreshData();
            delay = 1f;
        }
    }
}
