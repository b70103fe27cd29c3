/*
 * Holds the loaded PlayerData and drives startup. Startup loads the save, keeps the larger premium
 * count of save and PlayerPrefs, rebuilds the dictionaries, sets up the other managers and credits
 * idle money. Once loading is done, it saves whenever the app pauses or changes focus, and it
 * schedules the mission-return notification.
 */
using UnityEngine;
using System;
using Assets.SimpleAndroidNotifications;

public class Player : MonoBehaviour {

    public PlayerData data;
    
    public Color[] currencyColors;
    public string[] currencyIcons;

    bool dataLoaded;

    private int currentPlanet;

	void Awake () {
        Singletons.pl = this;
	}
	
	void Start () {
        data = Singletons.dm.LoadGame();

        if (PlayerPrefs.GetInt("premium") > data.premium)
        {
            data.premium = PlayerPrefs.GetInt("premium");
        } else
        {
            PlayerPrefs.SetInt("premium", data.premium);
        }
        // Must come before the calls below, since they read data.CP, which this assigns.
        data.InitAllDictionaries();

        Singletons.im.LoadConfig(0);
        Singletons.im.Refresh();
        Singletons.cm.LoadConfig(0);
        Singletons.top.UpdateDisplay();
        CheckNotification();
        // CheckEvents does nothing until managerActive is set.
        Singletons.em.managerActive = true;
        Singletons.em.CheckEvents();

        dataLoaded = true;

        if (!data.tutorialSteps[0])
        {
            Singletons.tut.StartTutorial();
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (dataLoaded)
        {
            Singletons.dm.SaveGame();
        }
    }

    void OnApplicationFocus(bool focus)
    {
        if (dataLoaded)
        {
            Singletons.dm.SaveGame();
        }
    }

    public string GetCurrencyIcon()
    {
        return currencyIcons[currentPlanet];
    }

    public Color GetCurrencyColor()
    {
        return currencyColors[currentPlanet];
    }

    /// <summary>
    /// Cancels pending notifications and, if the mission is still underway, schedules one for a
    /// minute after attackTimeStamp.
    /// </summary>
    public void CheckNotification()
    {
        NotificationManager.CancelAll();
        if (data.attackTimeStamp > DateTime.Now.Ticks)
            NotificationManager.Send(
                    new System.TimeSpan(Singletons.pl.data.attackTimeStamp - DateTime.Now.Ticks) + new System.TimeSpan(0, 1, 0),
                    "Mission accomplished!",
                    "Your fleet has returned. Get your loot now!",
                    Singletons.pl.currencyColors[0],
                    NotificationIcon.Star
            );
    }
}
