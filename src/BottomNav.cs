/*
 * Switches the main screen between the item view and four other views, crew, bonus, shop and
 * space, from the bottom buttons. A toggle on an open view swaps it back to the item view.
 * Otherwise it refreshes that view's manager where there is one, hides the other views, highlights
 * its own button and fires the matching tutorial step the first time. Button images are indexed 0
 * crew, 1 bonus, 2 space and 3 shop. Update also shows the total multiplier about once per second.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BottomNav : MonoBehaviour
{
    public GameObject itemView;
    public GameObject crewView;
    public GameObject bonusView;
    public GameObject shopView;
    public GameObject spaceScene;
    public GameObject spaceView;
    public GameObject bgImage;
    public GameObject gameCam;

    public Sprite btnInActive;
    public Sprite btnActive;

    public TextMeshProUGUI multiplierText;

    public Image[] menuBtnImages;

  
    private void Awake()
    {
        // Registers as Singletons.bn so that AttackManager and BonusManager can open the shop.
        Singletons.bn = this;
    }
    
    public void ToggleCrew()
    {
        // Closing only swaps this view for the item view and clears its own button highlight.
        if (crewView.activeSelf)
        {
            crewView.SetActive(false);
            itemView.SetActive(true);
            menuBtnImages[0].sprite = btnInActive;
        }
        else
        {
            // The manager is refreshed before the view is shown so its rows are rebuilt from
            // current data.
            Singletons.cm.Refresh();
            crewView.SetActive(true);
            bonusView.SetActive(false);
            itemView.SetActive(false);
            shopView.SetActive(false);
            spaceView.SetActive(false);
            spaceScene.SetActive(false);
            bgImage.SetActive(true);
            menuBtnImages[0].sprite = btnActive;
            menuBtnImages[1].sprite = btnInActive;
            menuBtnImages[3].sprite = btnInActive;
            menuBtnImages[2].sprite = btnInActive;
            // tutorialSteps is indexed by the TutorialSteps enum, and the tutorial call runs only
            // while the step is still unset.
            if (!Singletons.pl.data.tutorialSteps[(int)TutorialSteps.CREW_SEEN])
            {
                Singletons.tut.CrewSeen();
            }
        }
    }

    public void ToggleBonus()
    {
        if (bonusView.activeSelf)
        {
            bonusView.SetActive(false);
            itemView.SetActive(true);
            menuBtnImages[1].sprite = btnInActive;
        }
        else
        {
            Singletons.bm.Refresh();
            bonusView.SetActive(true);
            crewView.SetActive(false);
            itemView.SetActive(false);
            shopView.SetActive(false);
            spaceView.SetActive(false);
            spaceScene.SetActive(false);
            bgImage.SetActive(true);
            menuBtnImages[1].sprite = btnActive;
            menuBtnImages[0].sprite = btnInActive;
            menuBtnImages[3].sprite = btnInActive;
            menuBtnImages[2].sprite = btnInActive;
            if (!Singletons.pl.data.tutorialSteps[(int)TutorialSteps.BONUS_SEEN])
            {
                Singletons.tut.BonusSeen();
            }
        }
    }
    public void ToggleShop()
    {
        if (shopView.activeSelf)
        {
            shopView.SetActive(false);
            itemView.SetActive(true);
            menuBtnImages[3].sprite = btnInActive;
        }
        else
        {
            Singletons.sm.Refresh();
            bonusView.SetActive(false);
            crewView.SetActive(false);
            itemView.SetActive(false);
            shopView.SetActive(true);
            spaceView.SetActive(false);
            spaceScene.SetActive(false);
            bgImage.SetActive(true);
            menuBtnImages[1].sprite = btnInActive;
            menuBtnImages[0].sprite = btnInActive;
            menuBtnImages[3].sprite = btnActive;
            menuBtnImages[2].sprite = btnInActive;
            if (!Singletons.pl.data.tutorialSteps[(int)TutorialSteps.SHOP_SEEN])
            {
                Singletons.tut.ShopSeen();
            }
        }
    }

    public void ToggleSpace()
    {
        // Closing the space view also hides the space scene, restores the background image and
        // moves the camera back to (0, 0, -10).
        if (spaceView.activeSelf)
        {
            spaceView.SetActive(false);
            itemView.SetActive(true);
            spaceScene.SetActive(false);
            bgImage.SetActive(true);
            menuBtnImages[2].sprite = btnInActive;
            gameCam.transform.position = new Vector3(0, 0 , -10);
        }
        else
        {
            bonusView.SetActive(false);
            crewView.SetActive(false);
            itemView.SetActive(false);
            shopView.SetActive(false);
            spaceView.SetActive(true);
            spaceScene.SetActive(true);
            // The space scene replaces the background image while this view is open.
            bgImage.SetActive(false);
            menuBtnImages[1].sprite = btnInActive;
            menuBtnImages[0].sprite = btnInActive;
            menuBtnImages[3].sprite = btnInActive;
            menuBtnImages[2].sprite = btnActive;
            if (!Singletons.pl.data.tutorialSteps[(int)TutorialSteps.ERACHUN_SEEN])
            {
                Singletons.tut.ErachunSeen();
            }
        }
    }

    /// <summary>
    /// Seconds until the multiplier text is next rewritten.
    /// </summary>
    private float delay = 1f;
    
    // Update is called once per frame
    void Update()
    {
        delay -= Time.deltaTime;
        if (delay<=0)
        {
            // A zero multiplier shows no text rather than x0.
            if (Singletons.em.totalMultiplier == 0)
            {
                multiplierText.text = "";
            }
            else
            {
                multiplierText.text = "x" + Singletons.em.totalMultiplier;
            }
            delay = 1f;
        }
        
    }
}
