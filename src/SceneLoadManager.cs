using System;
using UnityEngine;

/// <summary>
/// Starts the game: loads the save, refreshes the HUD, starts the tutorial or offers offline gold,
/// hides the loading screen and sets gameIsLoaded, which UIManager.Update waits for.
/// </summary>
public class SceneLoadManager : MonoBehaviour {
    public static SceneLoadManager Instance;

    public bool gameIsLoaded;

    //Awake
    void Awake() {
        //Set Instance
        Instance = this;
    }

    //Start
    void Start() {
        //Load
        bool hasSave = DataManager.Instance.loadData();
        UIManager ui = UIManager.Instance;
        ui.listMaps[GameManager.Instance.onMapNum].SetActive(true);

        //HUD
        ui.updateWavePanel();
        ui.updateResourcePanel();
        ui.updateSkillPanel();
        ui.updateBossRushButton();
        ui.checkForNewArtifact();
        GameManager.Instance.checkTimes();

        //Tutorial
        // The event icons stay hidden until the tutorial ends.
        if (DataManager.Instance.onTutNum < 99) {
            ui.doTutorial();
        } else {
            ui.bountyImage.gameObject.SetActive(true);
            ui.tournamentImage.gameObject.SetActive(true);
            ui.challengeMapImage.gameObject.SetActive(true);
            ui.epicBossImage.gameObject.SetActive(true);
            ui.orcHordeImage.gameObject.SetActive(true);
            ui.bossRushImage.gameObject.SetActive(true);
        }

        //Offline Gold
        // Offered when the player was away a minute or more since the last save.
        if (hasSave) {
            int seconds = (int)(GameManager.Instance.currTime - Convert.ToDateTime(DataManager.Instance.saveTime)).TotalSeconds;
            if (seconds >= 60) {
                ui.doOfflineGold(seconds);
            }
        }

        ui.loadingScreen.SetActive(false);
        gameIsLoaded = true;
    }
}
