/*
 * Shows one BonusItem on a card and sends its buy action to BonusManager.BuyItem with the stored
 * item.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class FillBonusItem : MonoBehaviour
{
    public TextMeshProUGUI multiText;
    public TextMeshProUGUI descText;
    public TextMeshProUGUI costText;
    public Image icon;

    private BonusItem saveItem;

    public void Fill(BonusItem toFill)
    {
        saveItem = toFill;
        icon.sprite = toFill.iconSprite;
        multiText.text = "x" + toFill.mult;
        costText.text = "<sprite name=\"icons_13\">" + toFill.cost;
        // Days are checked before hours because every whole day is also whole hours. 2,880 minutes
        // shows 2 days, 120 shows 2 hours, and 90 shows 90 minutes.
        if (toFill.minutes%1440 == 0)
        {
            descText.text = "Get x" + toFill.mult + " idle income for " + (toFill.minutes / 1440) + " days";
        }
        else
        if (toFill.minutes % 60 == 0)
        {
            descText.text = "Get x" + toFill.mult + " idle income for " + (toFill.minutes / 60) + " hours";
        }
        else
        {
            descText.text = "Get x" + toFill.mult + " idle income for " + toFill.minutes + " minutes";
        }
    }

    public void BuyItem()
    {
        Singletons.bm.BuyItem(saveItem);
    }
}
