/*
 * Loads crew members from a semicolon-separated config asset, lists them as rows, and handles
 * upgrades and a story popup for each member. LoadConfig must run before Refresh, since Refresh
 * iterates allMembers. An upgrade spends cash and, at every fifth level, hearts from the save,
 * then refills the rows in place. The popup pages through a member's five portraits and flavor
 * texts, and how many pages can be reached depends on how many crewUnlocks thresholds the member's
 * level meets.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class CrewManager : MonoBehaviour
{
    public TextAsset[] configs;
    private List<CrewMember> allMembers;

    private List<GameObject> createdItems;
    public GameObject itemPrefab;
    public GameObject itemContainer;
    public List<int> crewUnlocks;

    public GameObject memberPopup;
    public TextMeshProUGUI popupTitle;
    public TextMeshProUGUI flavorText;
    public TextMeshProUGUI pageText;
    private int currentPage = 1;
    private CrewMember currentMember;

    public Image popupPortrait;
    public Button[] pageBtns;

    private void Awake()
    {
        Singletons.cm = this;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    public void LoadConfig(int index)
    {
        // Each call replaces the whole member list.
        allMembers = new List<CrewMember>();

        CSVReader reader = new CSVReader();
        string[,] grid = reader.SplitCsvGridSemi(configs[index].text);
        // grid is indexed [column, row]. Row 0 is the header, and the last two rows are not read.
        for (int i = 1; i < grid.GetLength(1) - 2; i++)
        {
            CrewMember newMem = new CrewMember();
            newMem.crewID = int.Parse(grid[0, i]);
            newMem.memberName = grid[1,i];
            newMem.baseCost = int.Parse(grid[2, i]);
            // Invariant culture makes a decimal point parse the same way in every locale.
            newMem.bonusPercPerLevel = float.Parse(grid[3, i], CultureInfo.InvariantCulture);
            newMem.itemID = int.Parse(grid[4, i]);
            newMem.itemID2 = int.Parse(grid[5, i]);
            newMem.levelReq = int.Parse(grid[6, i]);
            newMem.portraitSprites = new List<string>();
            newMem.portraitSprites.Add(grid[7, i]);
            newMem.portraitSprites.Add(grid[8, i]);
            newMem.portraitSprites.Add(grid[9, i]);
            newMem.portraitSprites.Add(grid[10, i]);
            newMem.portraitSprites.Add(grid[11, i]);
            newMem.flavorTexts = new List<string>();
            newMem.flavorTexts.Add(grid[12, i]);
            newMem.flavorTexts.Add(grid[13, i]);
            newMem.flavorTexts.Add(grid[14, i]);
            newMem.flavorTexts.Add(grid[15, i]);
            newMem.flavorTexts.Add(grid[16, i]);
            allMembers.Add(newMem);
        }

    }

    public void Refresh()
    {
        // Destroy old items if necessary
        if (createdItems!=null)
        {
            for (int i=0;i< createdItems.Count;i++)
            {
                Destroy(createdItems[i]);
            }
        }
        createdItems = new List<GameObject>();
        // Create a cell for each item
        foreach (CrewMember cMember in allMembers)
        {
            GameObject createdItem = Instantiate(itemPrefab);
            createdItem.transform.SetParent(itemContainer.transform, false);
            // UpdateCost runs before Fill so the row reads a fresh cost.
            cMember.UpdateCost();
            createdItem.GetComponent<FillCrewMember>().Fill(cMember);
            createdItems.Add(createdItem);
        }
    }

    public void RefreshData()
    {
        int i = 0;
        if (createdItems!=null)
        {
            // Rows are matched to allMembers by position, which relies on the list being unchanged
            // since Refresh.
            foreach (CrewMember cMember in allMembers)
            {
                cMember.UpdateCost();
                createdItems[i].GetComponent<FillCrewMember>().Fill(cMember);
                i++;
            }
        }
    }

    public void UpgradeMember(CrewMember toUpgrade)
    {
        // Without enough cash, nothing changes.
        if (Singletons.pl.data.CP.cash < toUpgrade.actualCost)
        {
            return;
        }
        Singletons.pl.data.CP.cash -= toUpgrade.actualCost;
        // Reaching a level divisible by 5 also costs hearts, computed as current level / 10 + 1.
        // Going from 4 to 5 costs 1 heart, and going from 14 to 15 costs 2.
        if ((Singletons.pl.data.CP.crewLevels[toUpgrade.crewID] + 1) % 5 == 0)
        {
            int neededHearts = Mathf.FloorToInt(Singletons.pl.data.CP.crewLevels[toUpgrade.crewID]/10)+1;
            Singletons.pl.data.hearts -= neededHearts;
        }
        Singletons.pl.data.CP.crewLevels[toUpgrade.crewID]++;
        Singletons.top.UpdateDisplay();
        RefreshData();

        // The event name carries the crew ID, and the new level is sent as data.
        string eventName = "crew_unlock"+toUpgrade.crewID;
        Dictionary<string, object> dictValues = new Dictionary<string, object>();
        dictValues.Add("level", Singletons.pl.data.CP.crewLevels[toUpgrade.crewID]);
        AnalyticsEvent.Custom(eventName, dictValues);
    }

    public CrewMember GetCrewMemberByID(int crewID)
    {
        foreach (CrewMember cMember in allMembers)
        {
            if (cMember.crewID == crewID)
            {
                return cMember;
            }
        }
        return null;
    }

    public void ShowMemberDetail(CrewMember toShow)
    {
        currentMember = toShow;
        popupTitle.text = toShow.memberName;
        int start = 0;
        // The starting page is the number of thresholds met. With thresholds 1, 10, 25 and 50 and
        // level 12, it is 2, shown as Page 3/5.
        for (int i = 0; i < crewUnlocks.Count; i++)
        {
            if (Singletons.pl.data.CP.crewLevels[currentMember.crewID] >= crewUnlocks[i])
            {
                start++;
            }
        }
        currentPage = start;
        RefreshPopup();
        memberPopup.SetActive(true);
        
    }

    private void RefreshPopup()
    {
       

        // Portraits are loaded by name from a Resources Chars folder on every page change.
        popupPortrait.sprite = Resources.Load<Sprite>("Chars/" + currentMember.portraitSprites[currentPage]);
        flavorText.text = currentMember.flavorTexts[currentPage];
        if (currentPage == 0)
        {
            pageBtns[0].interactable = false;
        }
        else
        {
            pageBtns[0].interactable = true;
        }
        // The last reachable page equals the number of thresholds met, the same value
        // ShowMemberDetail opens on.
        int maxPages = 0;
        for (int i = 0; i < crewUnlocks.Count; i++)
        {
            if (Singletons.pl.data.CP.crewLevels[currentMember.crewID] >= crewUnlocks[i])
            {
                maxPages++;
            }
        }
        if (currentPage == maxPages)
        {
            pageBtns[1].interactable = false;
        }
        else
        {
            pageBtns[1].interactable = true;
        }
        pageText.text = "Page " + (currentPage + 1) + "/5";
    }

    /// <summary>
    /// Bounds come from the page buttons' interactable state set in RefreshPopup, and no check is
    /// made here.
    /// </summary>
    public void ScrollRight()
    {
        currentPage++;
        RefreshPopup();
    }

    public void ScrollLeft()
    {
        currentPage--;
        RefreshPopup();
    }

    public void CloseMemberDetail()
    {
        memberPopup.SetActive(false);
    }
}
