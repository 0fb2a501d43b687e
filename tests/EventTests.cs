/*
 * Checks the tournament, bounty and challenge-map windows against the server file and the player's
 * progress. Each test restarts the scene with TestScene.start, which writes the given save and
 * server JSON into a fresh folder. The test then changes GameManager fields directly and clicks a
 * button again, so the window redraws from the new state. Clicks go either through Host.run
 * commands or straight to UIManager methods.
 */
using System;
using UnityEngine;
using Xunit;

public class EventTests {
    /// <summary>
    /// Both properties look up the singleton on every read, so after each TestScene.start they
    /// reach the managers of the new scene.
    /// </summary>
    UIManager ui { get { return UIManager.Instance; } }
    GameManager gm { get { return GameManager.Instance; } }
    /// <summary>
    /// Sets tournament phase 2 and a bounty on enemy 2 with 250,000 of 1,000,000 HP. The bounty
    /// test reads this back as a 0.25 slider and "250.00K / 1.00M HP".
    /// </summary>
    const string server = "{\"tournament\":2,\"bounty\":{\"enemy\":2,\"maxHp\":1000000,\"currHp\":250000}}";

    [Fact]
    public void Tournament_PanelByServerPhaseAndTimeToNextWindow() {
        TestScene.start(server: server);
        TestScene.endTutorial();
        Assert.True(LoginManager.Instance.isConnectedPlayfab);
        Assert.Equal(2, gm.tournStatus);
        Host.run("click clickedTournButton");
        Assert.True(ui.tournPanel.activeSelf);

        // Phase 4 counts down to Wednesday from Sunday to Tuesday, else to Sunday.
        ui.clickedExitButton(ui.tournPanel);
        gm.tournStatus = 4;
        // 14 December 2026 is a Monday, so from 10:00 to Wednesday 00:00 is 14 h plus one day,
        // shown as "1d 14h 0m".
        gm.currTime = new DateTime(2026, 12, 14, 10, 0, 0);
        ui.clickedTournButton();
        Assert.True(ui.tournNaConnectedPanel.activeSelf);
        Assert.False(ui.tournPanel.activeSelf);
        Assert.Equal("1d 14h 0m", ui.tournNaTimeText.text);
        // Thursday 06:30 is outside Sunday to Tuesday, so the count runs to Sunday 00:00: 17 h 30
        // m plus two days.
        gm.currTime = new DateTime(2026, 12, 17, 6, 30, 0);
        ui.clickedTournButton();
        Assert.Equal("2d 17h 30m", ui.tournNaTimeText.text);
    }

    [Fact]
    public void Tournament_NotSignedInOrNoTournament() {
        TestScene.start();
        TestScene.endTutorial();
        Assert.False(LoginManager.Instance.isConnectedPlayfab);
        Host.run("click clickedTournButton");
        Assert.True(ui.tournNaNotConnectedPanel.activeSelf);
        Assert.False(ui.tournNaConnectedPanel.activeSelf);

        // A server file with neither key leaves both statuses at 0, and then neither button opens
        // any panel.
        TestScene.start(server: "{}");
        TestScene.endTutorial();
        Assert.Equal(0, gm.tournStatus);
        Assert.Equal(0, gm.bountyStatus);
        Host.run("click clickedTournButton");
        Host.run("click clickedBountyButton");
        Assert.False(ui.tournNaPanel.activeSelf);
        Assert.False(ui.tournPanel.activeSelf);
        Assert.False(ui.bountyPanel.activeSelf);
    }

    [Fact]
    public void BountyWindow_WaveGateReadySpawnsAndBuying() {
        TestScene.start(server: server);
        // Without a save the highest wave is too low, so the wave gate shows instead of the ready
        // view.
        Host.run("click clickedBountyButton");
        Assert.True(ui.bountyNotHighEnoughWave.activeSelf);
        Assert.False(ui.bountyReadyToPlay.activeSelf);

        // Highest wave 450 passes the gate, while 1,249 gems is one short of the 1,250 spawn price
        // checked below.
        TestScene.start(save: "{\"statHighestWave\":450,\"resBps\":1300,\"resGems\":1249,\"bountySpawns\":1}", server: server);
        Host.run("click clickedBountyButton");
        Assert.True(ui.bountyReadyToPlay.activeSelf);
        Assert.Equal("Sand Wyrm", ui.bountyBossNameText.text);
        Assert.Equal("Moves faster below half HP.", ui.bountyBossSkillText.text);
        Assert.Equal(0.25f, ui.bountyBossSlider.value);
        Assert.Equal("250.00K / 1.00M HP", ui.bountyBossHpText.text);
        Assert.Equal("Spawns Remaining: 1", ui.spawnsRemText.text);
        Assert.False(ui.bountyReadyToPlayActiveCover.activeSelf);
        // Using the only spawn and reopening switches to the no-spawns view, where buying stays
        // disabled until gems reach the price.
        Host.run("click clickedBountySpawn");
        Host.run("click clickedBountyButton");
        Assert.True(ui.bountyReadyToPlaySpawnsRemNo.activeSelf);
        Assert.True(ui.bountyReadyToPlaySpawnCover.activeSelf);
        Assert.Equal("1.25K", ui.spawnsBuyText1.text);
        Assert.False(ui.spawnsBuyButton.enabled);

        gm.resGems = 1300;
        Host.run("click clickedBountyButton");
        Assert.True(ui.spawnsBuyButton.enabled);
        // Buying takes 1,250 from each of resBps and resGems, dropping both from 1,300 to 50, and
        // leaves three spawns.
        Host.run("click clickedBountyBuySpawns");
        Assert.Equal(3, gm.bountySpawns);
        Assert.Equal(50, gm.resBps);
        Assert.Equal(50, gm.resGems);
        Assert.True(ui.bountyReadyToPlaySpawnsRem.activeSelf);
        Assert.True(ui.bountyReadyToPlayActiveCover.activeSelf);
        Assert.Equal("Spawns Remaining: 3", ui.spawnsRemText.text);
    }

    [Fact]
    public void BountyWindow_NotSignedIn() {
        TestScene.start();
        Host.run("click clickedBountyButton");
        Assert.True(ui.bountyNotConnected.activeSelf);
        Assert.False(ui.bountyReadyToPlay.activeSelf);
    }

    [Fact]
    public void ChallengeMapWindow_ServerWaveAndDailyGates() {
        TestScene.start();
        TestScene.endTutorial();
        Host.run("click clickedOpenChallengeMapPanel");
        Assert.Equal("Not Connected to Server", ui.challengeMapPlayButtonText.text);
        Assert.False(ui.challengeMapPlayButton.enabled);

        TestScene.start(server: server);
        TestScene.endTutorial();
        // The play button needs wave 80: 79 shows the requirement and 80 unlocks it.
        gm.statHighestWave = 79;
        Host.run("click clickedOpenChallengeMapPanel");
        Assert.Equal("Wave 80 Req.", ui.challengeMapPlayButtonText.text);
        gm.statHighestWave = 80;
        gm.challengeMapKillRecord = 1234;
        Host.run("click clickedOpenChallengeMapPanel");
        Assert.Equal("Play!", ui.challengeMapPlayButtonText.text);
        Assert.True(ui.challengeMapPlayButton.enabled);
        // The record is printed with a thousands separator, so 1234 becomes 1,234.
        Assert.Equal("Most Kills in a  Round: 1,234", ui.challengeMapKillRecordText.text);
        // After one play, reopening shows the daily limit.
        Host.run("click clickedPlayChallengeMap");
        Host.run("click clickedOpenChallengeMapPanel");
        Assert.Equal("One Play Per Day", ui.challengeMapPlayButtonText.text);
    }
}
