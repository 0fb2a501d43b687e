/*
 * Checks start-up from a new game and from saves, the tutorial steps, the mute button, offline
 * gold, the daily-play reward, play-time counting, and saving on quit and on the back key. Every
 * test starts the scene through TestScene.start, which returns the folder holding save.json. A
 * test can then check that the file was written, or read it back into a new start. The save helper
 * stamps each save with how long ago it was made, which sets the offline time.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests {
    UIManager ui { get { return UIManager.Instance; } }

    /// <summary>
    /// Appends saveTime, set to now less hoursOld in the current culture's date format, to the
    /// given fields. For example, 0.01 h is 36 s and 2 h is 120 minutes of offline time.
    /// </summary>
    static string save(string fields, double hoursOld) {
        return "{" + fields + ",\"saveTime\":\"" + DateTime.Now.AddHours(-hoursOld).ToString() + "\"}";
    }

    [Fact]
    public void Start_NewGame_StartsTutorialWithEventIconsHidden() {
        // A new game opens on tutorial step 1 with the bounty icon and offline gold hidden, at
        // wave 1 with 10 HP.
        TestScene.start();
        Assert.True(SceneLoadManager.Instance.gameIsLoaded);
        Assert.False(ui.loadingScreen.activeSelf);
        Assert.True(ui.tut1Panel.activeSelf);
        Assert.False(ui.bountyImage.gameObject.activeSelf);
        Assert.False(ui.offGoldNoIap.activeSelf);
        Assert.Equal("Wave 1", ui.waveNumText.text);
        Assert.Equal("10 HP", ui.waveHpText.text);
        Assert.True(SoundManager.Instance.audioSource.enabled);
    }

    [Fact]
    public void Start_FromSave_ShowsItsWaveGoldTowersAndOfflineGold() {
        // onTutNum 99 skips the tutorial, onMapNum 2 shows only that map, and settingsMusic false
        // turns the music source off.
        TestScene.start(save: save("\"onWaveNum\":57,\"resGold\":1234,\"statHighestWave\":60,\"onTutNum\":99,\"onMapNum\":2,\"towerPlaces\":[0,2,0,0],\"settingsMusic\":false", 2));
        Assert.Equal("Wave 57", ui.waveNumText.text);
        Assert.Equal("1,234", ui.resGoldText.text);
        Assert.True(ui.bountyImage.gameObject.activeSelf);
        Assert.False(ui.tut1Panel.activeSelf);
        Assert.False(MusicManager.Instance.audioSource.enabled);
        Assert.True(ui.listMaps[2].activeSelf);
        Assert.False(ui.listMaps[0].activeSelf);

        // Map 2 uses the temple placements. The 2 at index 1 of towerPlaces puts the Archer on
        // placement 1, which gets the unlocked-range material, while empty placement 0 gets the
        // inactive one.
        TowerPlacement placement = TowerManager.Instance.listPlacementsTemple[1];
        Assert.Same(TowerManager.Instance.listTowerPlacements, TowerManager.Instance.listPlacementsTemple);
        Assert.Equal("Archer", placement.thisTower.name);
        Assert.Same(ui.matPlacementUnlockedRange, placement.GetComponent<Renderer>().material);
        Assert.Same(ui.matPlacementUnlockedInactive, TowerManager.Instance.listPlacementsTemple[0].GetComponent<Renderer>().material);
        Assert.Equal(1, TowerManager.Instance.numActiveTowers);

        // Two hours away at 15 gold a minute.
        Assert.True(ui.offGoldNoIap.activeSelf);
        // 120 minutes at 15 gold is 1,800, printed as 1.80K.
        Assert.Equal("0d 2h 0m", ui.offGoldNoIapTimeText.text);
        Assert.Equal("+1.80K Gold", ui.offGoldNoIapGoldText.text);
    }

    [Fact]
    public void Start_RecentSave_OffersNoOfflineGold() {
        // 36 s away is too little for the offline gold panel.
        TestScene.start(save: save("\"onTutNum\":99", 0.01));
        Assert.False(ui.offGoldNoIap.activeSelf);
    }

    [Fact]
    public void Tutorial_StepsToTheEndShowEventIconsAndSave() {
        string dir = TestScene.start();
        // Opening the menu on step 1 moves the tutorial to step 2.
        Host.run("click openMainMenu");
        Assert.Equal(2, DataManager.Instance.onTutNum);
        Assert.True(ui.tut2Panel.activeSelf);
        Assert.False(ui.tut1Panel.activeSelf);
        Host.run("click clickedExitButton mainMenu");
        Host.run("click tutContinueButton");
        // Step 3 keeps the menu shut.
        Host.run("click openMainMenu");
        Assert.False(ui.mainMenu.activeSelf);
        // Seven more continues, for steps 4 to 10, end the tutorial at 99.
        for (int step = 4; step <= 10; step++) { Host.run("click tutContinueButton"); }
        Assert.Equal(99, DataManager.Instance.onTutNum);
        Assert.False(ui.tutBg.activeSelf);
        Assert.True(ui.bossRushImage.gameObject.activeSelf);

        GameManager.Instance.resGems = 77;
        DataManager.Instance.saveData(true);
        Assert.True(File.Exists(Path.Combine(dir, "save.json")));
        // Host.start keeps the same persistentDataPath, so the restart loads the save.json just
        // written.
        Host.start();
        Assert.Equal(99, DataManager.Instance.onTutNum);
        Assert.Equal(77, GameManager.Instance.resGems);
        Assert.False(ui.tut1Panel.activeSelf);
    }

    [Fact]
    public void Tutorial_MuteTogglesMusicAndSoundsTogether() {
        TestScene.start();
        // One mute button turns music and sound off together, and the next click turns them back
        // on, with the sprite to match.
        Host.run("click tutMuteButton");
        Assert.False(GameManager.Instance.settingsMusic);
        Assert.False(GameManager.Instance.settingsSounds);
        Assert.False(MusicManager.Instance.audioSource.enabled);
        Assert.False(SoundManager.Instance.audioSource.enabled);
        Assert.Same(ui.soundOffSprite, ui.soundImage.sprite);
        Host.run("click tutMuteButton");
        Assert.True(GameManager.Instance.settingsSounds);
        Assert.True(MusicManager.Instance.audioSource.enabled);
        Assert.Same(ui.soundOnSprite, ui.soundImage.sprite);
    }

    [Fact]
    public void OfflineGold_TiersCapAndCollectOnce() {
        TestScene.start();
        GameManager.Instance.statHighestWave = 100;
        ui.doOfflineGold(300 * 60);
        // 20 gold a minute, capped at 240 minutes without the perk; the 60 missed minutes are named.
        Assert.Equal(4800, ui.saveOfflineGoldAmt);
        Assert.Contains("+1.20K</color> gold", ui.offGoldNoIapDescText.text);
        GameManager.Instance.statHighestWave = 2500;
        // Wave 2500 pays 1,000 gold a minute, so 10 minutes make 10,000.
        ui.doOfflineGold(10 * 60);
        Assert.Equal(250 * 2 * 2 * 10, ui.saveOfflineGoldAmt);
        GameManager.Instance.statHighestWave = 49;
        GameManager.Instance.cardOfflineGold1 = 1;
        // 659 s count as 10 whole minutes. At wave 49 with cardOfflineGold1 at 1, that gives 100
        // gold, or 10 a minute.
        ui.doOfflineGold(10 * 60 + 59);
        Assert.Equal(100, ui.saveOfflineGoldAmt);

        // With iapOfflineGold set, 300 minutes give 3,000 gold, and the panel for buyers replaces
        // the other.
        GameManager.Instance.iapOfflineGold = true;
        GameManager.Instance.cardOfflineGold1 = 0;
        ui.doOfflineGold(300 * 60);
        Assert.Equal(3000, ui.saveOfflineGoldAmt);
        Assert.True(ui.offGoldYesIap.activeSelf);
        Assert.False(ui.offGoldNoIap.activeSelf);

        // Collecting adds the 3,000 to empty gold and closes the panel.
        Host.run("click clickedOfflineCollectButton");
        Assert.Equal(3000, GameManager.Instance.resGold);
        Assert.Equal("3,000", ui.resGoldText.text);
        Assert.False(ui.offGoldYesIap.activeSelf);
    }

    [Fact]
    public void DailyPlay_ButtonStreakAndCollect() {
        TestScene.start();
        Assert.True(ui.dailyPlayButton.activeSelf);
        // A streak of 4 collects 1,000 gold and 40 gems and raises the streak to 5. It also hides
        // the button and sets the next time to tomorrow's midnight.
        GameManager.Instance.dailyPlayConsecDays = 4;
        Host.run("click clickedDailyPlayButton");
        Assert.Equal("Consecutive days played: 4", ui.dailyPlayConsecDaysText.text);
        Host.run("click clickedDailyPlayCollect");
        Assert.Equal(1000, GameManager.Instance.resGold);
        Assert.Equal(40, GameManager.Instance.resGems);
        Assert.Equal(5, GameManager.Instance.dailyPlayConsecDays);
        Assert.False(ui.dailyPlayButton.activeSelf);
        Assert.Equal(DateTime.Now.AddDays(1).Date, Convert.ToDateTime(GameManager.Instance.dailyPlayNextTime));
        GameManager.Instance.checkTimes();
        Assert.False(ui.dailyPlayButton.activeSelf);

        // A missed day starts the streak again.
        GameManager.Instance.dailyPlayNextTime = DateTime.Now.AddDays(-2).Date.ToString();
        GameManager.Instance.checkTimes();
        Assert.True(ui.dailyPlayButton.activeSelf);
        Host.run("click clickedDailyPlayButton");
        // After the missed day the streak is back at 1 and the reward is 250 gold.
        Assert.Equal(1, GameManager.Instance.dailyPlayConsecDays);
        Assert.Equal("+250 Gold", ui.dailyPlayGoldText.text);
    }

    [Fact]
    public void TimePlayed_CountsWholeSecondsAndHidesPacksWhenOffersEnd() {
        TestScene.start();
        // The count starts two seconds short of three hours. After 2.5 s it is exactly three
        // hours, so only whole seconds are added.
        GameManager.Instance.statTimePlayed = 60 * 60 * 3 - 2;
        Host.wait(2.5f);
        Assert.Equal(60 * 60 * 3, GameManager.Instance.statTimePlayed);
        // A minute later the starter pack button is gone while the pro pack's remains.
        Host.wait(60);
        Assert.False(ui.packStarterButton.activeSelf);
        Assert.True(ui.packProButton.activeSelf);
    }

    [Fact]
    public void Quit_SavesTheProgressForTheNextStart() {
        // Starts from a two-hour-old save at wave 1000. The 9.5 s wait comes before the spell and
        // the daily reward change gold, and the restarted game shows wave 1001.
        string dir = TestScene.start(save: save("\"onWaveNum\":1000,\"onTutNum\":99,\"useSkillNum1\":1,\"resLvlSkill1\":3", 2));
        Host.run("click clickedOfflineCollectButton");
        Host.wait(9.5f);
        Host.run("click useSkill 1");
        Host.wait(1);
        Host.run("click clickedDailyPlayButton");
        Host.run("click clickedDailyPlayCollect");
        int gold = GameManager.Instance.resGold;
        // Quitting writes save.json, and the next start reads that text into a new folder. It must
        // show the same wave and gold, and because the save is fresh, neither the daily button nor
        // offline gold.
        Application.Quit();

        TestScene.start(save: File.ReadAllText(Path.Combine(dir, "save.json")));
        Assert.Equal("Wave 1001", ui.waveNumText.text);
        Assert.Equal(gold, GameManager.Instance.resGold);
        Assert.False(ui.dailyPlayButton.activeSelf);
        Assert.False(ui.offGoldNoIap.activeSelf);
    }

    [Fact]
    public void PauseAndBackKey_MenuPausesAndEscapeClosesThenQuitsAndSaves() {
        // On Android the first Escape closes the menu and unpauses a moment later. The second
        // Escape quits and writes the save.
        string dir = TestScene.start(RuntimePlatform.Android);
        Host.run("click openMainMenu");
        Assert.True(ui.gameIsPaused);
        Host.run("key Escape");
        Assert.False(ui.mainMenu.activeSelf);
        Host.run("wait 0.1");
        Assert.False(ui.gameIsPaused);
        Assert.False(Application.hasQuit);
        Host.run("key Escape");
        Assert.True(Application.hasQuit);
        Assert.True(File.Exists(Path.Combine(dir, "save.json")));
    }
}
