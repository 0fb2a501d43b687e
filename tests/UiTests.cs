/*
 * Checks the HUD text and number format, main-menu tab switching, the boss-rush button, pack and
 * ad-store panels by platform, the artifact button, the tower info menu and two UIManager helpers.
 * Tests set GameManager or UIManager fields directly, then call the matching update method or
 * click through Host.run. They then read back texts and active flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests {
    UIManager ui { get { return UIManager.Instance; } }

    [Fact]
    public void Hud_ShowsWaveHpAndShortenedNumbers() {
        TestScene.start();
        // The wave HP is shortened from 1,234,567 to 1.23M, while gold keeps every digit with
        // separators.
        GameManager.Instance.onWaveNum = 57;
        GameManager.Instance.baseEnemyHp = 1234567;
        GameManager.Instance.resGold = 1234567;
        ui.updateWavePanel();
        ui.updateResourcePanel();
        Assert.Equal("Wave 57", ui.waveNumText.text);
        Assert.Equal("1.23M HP", ui.waveHpText.text);
        Assert.Equal("1,234,567", ui.resGoldText.text);

        // The two HP reductions multiply: 0.9 x 0.9 of 1,234,567 is 999,999, which rounds up.
        GameManager.Instance.auraLvl2 = 5;
        GameManager.Instance.artLvl5 = 5;
        ui.updateWavePanel();
        // 999,999.27 is 999.99927K, which rounds to 1,000.00 at two decimals but stays in K
        // because it is below a million.
        Assert.Equal("1,000.00K HP", ui.waveHpText.text);
    }

    [Fact]
    public void ConvertNumberFormat_UsesSuffixesThenTwoLetters() {
        TestScene.start();
        // Numbers come in as strings. From 1e15 the suffixes run aa to az, one letter per factor
        // of 1,000, so az is 25 steps on at 1e90 and ba follows at 1e93.
        Assert.Equal("999", ui.convertNumberFormat("999"));
        Assert.Equal("1.50K", ui.convertNumberFormat("1500"));
        Assert.Equal("2.00T", ui.convertNumberFormat("2000000000000"));
        Assert.Equal("1.00aa", ui.convertNumberFormat("1" + new string('0', 15)));
        Assert.Equal("1.00az", ui.convertNumberFormat("1" + new string('0', 90)));
        Assert.Equal("1.00ba", ui.convertNumberFormat("1" + new string('0', 93)));
    }

    [Fact]
    public void MainMenu_HeaderAndTabSwitchersShowOnePanelEach() {
        TestScene.start();
        Host.run("click openMainMenu");
        // Header button 1 opens the menu on panel 1, Research, and only that panel of the six
        // shows.
        Host.run("click clickedMenuHeaderButton mainMenuButtons1");
        Assert.True(ui.mainMenu.activeSelf);
        Assert.Equal("Research", ui.mainMenuTitle.text);
        for (int i = 0; i < 6; i++) { Assert.Equal(i == 1, ui.mainMenuPanels[i].activeSelf); }

        // Each tab switcher shows only its chosen panel, and the chosen tree tab's text turns
        // green.
        ui.clickedResearchPanelButton(2);
        Assert.Equal(new[] { false, false, true }, new[] { ui.researchPanel.activeSelf, ui.runestonesPanel.activeSelf, ui.treePanel.activeSelf });
        Assert.Equal(UIManager.colorGreen, ui.treeButtonText.color);
        ui.clickedHeroPanelButton(1);
        Assert.Equal(new[] { false, true }, new[] { ui.heroUnlockPanel.activeSelf, ui.heroViewPanel.activeSelf });
        ui.clickedCollectionsPanelButton(0);
        Assert.Equal(new[] { true, false }, new[] { ui.artifactsPanel.activeSelf, ui.cardsPanel.activeSelf });
        ui.clickedChallengesPanelButton(1);
        Assert.Equal(new[] { false, true }, new[] { ui.achievementsPanel.activeSelf, ui.missionsPanel.activeSelf });
        ui.clickedSettingsPanelButton(1);
        Assert.Equal(new[] { false, true, false }, new[] { ui.settingsPanel.activeSelf, ui.faqPanel.activeSelf, ui.changeLogPanel.activeSelf });

        Host.run("click clickedExitButton mainMenu");
        Assert.False(ui.mainMenu.activeSelf);
        // The store button opens the menu on panel 5, and clickedOpenButton opens the panel it is
        // given.
        Host.run("click clickedIapAdStoreButton");
        Assert.True(ui.mainMenu.activeSelf);
        Assert.True(ui.mainMenuPanels[5].activeSelf);
        Assert.Equal("Store", ui.mainMenuTitle.text);
        Host.run("click clickedOpenButton dailyPlayPanel");
        Assert.True(ui.dailyPlayPanel.activeSelf);
    }

    [Fact]
    public void BossRush_NaReadyActiveAndPanelAfterTutorial() {
        TestScene.start();
        // Boss rush is capped at wave 65 and needs highest wave 100: 99 reads "N/A", 100 reads
        // "Ready!", and it reads "Active" while it runs.
        GameManager.Instance.maxBossRushWave = 65;
        GameManager.Instance.onWaveNum = 20;
        GameManager.Instance.statHighestWave = 99;
        ui.updateBossRushButton();
        Assert.Equal("N/A", ui.bossRushText.text);
        GameManager.Instance.statHighestWave = 100;
        ui.updateBossRushButton();
        Assert.Equal("Ready!", ui.bossRushText.text);
        ui.bossRushActive = true;
        ui.updateBossRushButton();
        Assert.Equal("Active", ui.bossRushText.text);
        // It ends on its own at the cap.
        GameManager.Instance.onWaveNum = 65;
        ui.updateBossRushButton();
        Assert.False(ui.bossRushActive);
        Assert.Equal("N/A", ui.bossRushText.text);

        // The panel opens only once the tutorial is over.
        Host.run("click clickedOpenBossRushPanel");
        Assert.False(ui.bossRushPanel.activeSelf);
        TestScene.endTutorial();
        Host.run("click clickedOpenBossRushPanel");
        Assert.True(ui.bossRushPanel.activeSelf);
    }

    [Fact]
    public void Packs_ShowHoursLeftAndIapAdPanelByPlatform() {
        TestScene.start();
        TestScene.endTutorial();
        // With 1 h 2 m played, the starter, pro and epic packs show 1h 58m, 6h 58m and 22h 58m
        // left. So they end at 3, 8 and 24 hours of play.
        GameManager.Instance.statTimePlayed = 3600 + 120;
        Host.run("click clickedPackButton 0");
        Assert.True(ui.packPanelStarter.activeSelf);
        Assert.Contains("1h 58m", ui.packStarterTimeText.text);
        Host.run("click clickedPackButton 1");
        Assert.False(ui.packPanelStarter.activeSelf);
        Assert.Contains("6h 58m", ui.packProTimeText.text);
        Host.run("click clickedPackButton 2");
        Assert.Contains("22h 58m", ui.packEpicTimeText.text);
        // On the Linux player the Kong button stays hidden and the ad store uses the mobile panel.
        Assert.False(ui.packEpicKongButton.activeSelf);

        Host.run("click clickedIapAdButton");
        Assert.True(ui.iapAdPanelMobile.activeSelf);
        Assert.False(ui.iapAdPanelKong.activeSelf);
    }

    [Fact]
    public void Packs_OnWebGlShowKongButtonsAndPanel() {
        // The WebGL player switches both to the Kong versions.
        TestScene.start(RuntimePlatform.WebGLPlayer);
        TestScene.endTutorial();
        Host.run("click clickedPackButton 1");
        Assert.True(ui.packProKongButton.activeSelf);
        Host.run("click clickedIapAdButton");
        Assert.True(ui.iapAdPanelKong.activeSelf);
        Assert.False(ui.iapAdPanelMobile.activeSelf);
    }

    [Fact]
    public void Artifacts_ButtonFromItsWaveNeverPast250() {
        TestScene.start();
        // The button appears once the highest wave reaches artNextLvl, 50 here. It never appears
        // while artNextLvl is above 250, even at wave 1000.
        GameManager.Instance.artNextLvl = 50;
        GameManager.Instance.statHighestWave = 49;
        ui.checkForNewArtifact();
        Assert.False(ui.artifactButton.activeSelf);
        GameManager.Instance.statHighestWave = 50;
        ui.checkForNewArtifact();
        Assert.True(ui.artifactButton.activeSelf);
        GameManager.Instance.artNextLvl = 251;
        GameManager.Instance.statHighestWave = 1000;
        ui.checkForNewArtifact();
        Assert.False(ui.artifactButton.activeSelf);
        // The panel opens from the click even while the button is hidden.
        Host.run("click clickedArtifactButton");
        Assert.True(ui.artifactPanel.activeSelf);
    }

    [Fact]
    public void TowerInfo_ShowsNameAndDps() {
        TestScene.start();
        Host.run("click heroPackInfoButton Archer");
        Assert.True(TowerManager.Instance.infoTowerMenu.activeSelf);
        TowerInfoMenu info = TowerManager.Instance.infoTowerMenu.GetComponent<TowerInfoMenu>();
        Assert.Equal("Archer", info.towerNameText.text);
        Assert.Equal("9 DPS", info.towerDpsText.text);
        // Host.show lists each text by field name, and the closed menu drops out of it.
        Assert.Contains("towerNameText: Archer\ntowerDpsText: 9 DPS\n", Host.show());

        // The ad damage boost doubles it and each ad milestone adds 10%.
        Host.run("click clickedExitButton infoTowerMenu");
        Assert.DoesNotContain("towerNameText", Host.show());
        // 60 s of ad damage boost and 5 milestones bring the Phoenix to 150 DPS.
        ui.videoAdDmgBoostTimer = 60;
        GameManager.Instance.adMilestones = 5;
        Host.run("click clickedTowerInfoButton Phoenix");
        Assert.Equal("Phoenix", info.towerNameText.text);
        Assert.Equal("150 DPS", info.towerDpsText.text);
    }

    [Fact]
    public void Helpers_UpdateButtonAndGetPoolObject() {
        TestScene.start();
        // updateButton sets the enabled flag and colours the Text on the button's first child.
        ui.updateButton(ui.skillButton1, false, UIManager.colorGreyDark);
        Assert.False(ui.skillButton1.enabled);
        Assert.Equal(UIManager.colorGreyDark, ui.skillButton1.transform.GetChild(0).gameObject.GetComponent<Text>().color);

        List<GameObject> pool = ui.particlesRainOfFire;
        // With entry 0 active, getPoolObject hands out entry 1, and with all entries active it
        // returns null.
        pool[0].SetActive(true);
        Assert.Same(pool[1], ui.getPoolObject(pool));
        pool.ForEach(p => p.SetActive(true));
        Assert.Null(ui.getPoolObject(pool));
    }
}
