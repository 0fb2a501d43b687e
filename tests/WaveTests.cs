/*
 * Tests that drive a game scene from code and check the wave, defeat, time warp, prestige, bounty
 * boss, challenge map and orc horde rules. Each test starts a scene with TestScene.start, advances
 * simulated time with Host.wait, and fires UI handlers with "click" commands through Host.run. It
 * then asserts on state held by the GameManager, UIManager, EnemyManager and TowerManager
 * singletons. Fields set before a wait or click act as the setup for what follows.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class WaveTests {
    /// <summary>
    /// Each access reads Instance anew rather than keeping a reference, so these properties also
    /// reach the managers in use after a second TestScene.start within one test.
    /// </summary>
    UIManager ui { get { return UIManager.Instance; } }
    GameManager gm { get { return GameManager.Instance; } }
    /// <summary>
    /// This is the manager's live list, so enemies that spawn, die or leave change it between
    /// assertions.
    /// </summary>
    List<Enemy> enemies { get { return EnemyManager.Instance.listCurrEnemies; } }

    /// <summary>
    /// Walks backwards because a lethal hit takes the enemy out of the list (the tests assert it is
    /// empty afterwards), and counting down keeps the remaining indices valid. 1e12 damage is far
    /// above any hp set in these tests.
    /// </summary>
    void killAll() {
        for (int i = enemies.Count - 1; i >= 0; i--) { enemies[i].takeDamage(1e12, false, null, false, false); }
    }

    [Fact]
    public void Waves_TenComeWithTheShownHpDieAndTheNextWaveFollows() {
        TestScene.start();
        TestScene.endTutorial();
        gm.baseEnemyHp = 100;
        gm.auraLvl2 = 5;
        gm.artNextLvl = 2;
        // Refreshes the panel after the fields are set, so the shown text is built from base hp
        // 100 with these levels.
        ui.updateWavePanel();
        Host.wait(1.5f);
        Assert.Equal(2, enemies.Count);
        Assert.Equal(90, enemies[1].currHp);
        Assert.Equal("90 HP", ui.waveHpText.text);
        // At 9.7 s in total, all ten have spawned. The last one is still near the start at x < 2,
        // while the first has moved on along the path.
        Host.wait(8.2f);
        Assert.Equal(10, enemies.Count);
        Assert.True(enemies[9].transform.position.x < 2);
        Assert.True(enemies[0].transform.position.x > 15 || enemies[0].transform.position.z > 0);

        // Armour takes the damage first.
        enemies[1].armorHp = 50;
        // Worked numbers: the 50 armour absorbs 50 of the 60, and the remaining 10 lowers hp from
        // 90 to 80.
        enemies[1].takeDamage(60, false, null, false, false);
        Assert.Equal(0, enemies[1].armorHp);
        Assert.Equal(80, enemies[1].currHp);
        killAll();
        Assert.Empty(enemies);
        // A short wait is enough for the cleared wave to advance the counter, the record and base
        // hp (100 to 102) and to spawn the first enemy of wave 2.
        Host.wait(0.1f);
        Assert.Equal(2, gm.onWaveNum);
        Assert.Equal(2, gm.statHighestWave);
        Assert.Equal(102, gm.baseEnemyHp);
        Assert.Equal("Wave 2", ui.waveNumText.text);
        // artNextLvl was set to 2, and reaching wave 2 shows the artifact button.
        Assert.True(ui.artifactButton.activeSelf);
        Assert.Single(enemies);
    }

    [Fact]
    public void Waves_LeakOpensTheDefeatPanelAndPauses() {
        TestScene.start();
        // The tutorial is not ended here, so a leak opens the new-player defeat panel rather than
        // the regular one.
        gm.onWaveNum = 3;
        Host.wait(10.5f);
        Assert.True(ui.defeatNewPlayerPanel.activeSelf);
        Assert.Equal("Wave 3", ui.defeatNewPlayerWaveText.text);
        Assert.True(ui.gameIsPaused);
        Vector3 at = enemies[1].transform.position;
        // The unchanged position after a further second shows that the pause also stops enemy
        // movement.
        Host.wait(1);
        Assert.Equal(at, enemies[1].transform.position);

        // The second start runs with the tutorial ended, and the same leak now opens the regular
        // defeat panel.
        TestScene.start();
        TestScene.endTutorial();
        Host.wait(10.5f);
        Assert.True(ui.defeatPanel.activeSelf);
        Assert.False(ui.defeatNewPlayerPanel.activeSelf);
    }

    [Fact]
    public void CalcNewEnemyHp_StepsAsTheChallengeMapSums() {
        TestScene.start();
        Assert.Equal(10, gm.calcNewEnemyHp(10, 1, 1));
        // Arguments are start hp, start wave and target wave: one step from wave 1 to 2 takes 10
        // to 12.
        Assert.Equal(12, gm.calcNewEnemyHp(10, 1, 2));
        foreach (int wave in new[] { 41, 1201, 2601, 3800 }) {
            // doChallengeMap bases its wave on statHighestWave/2 + 1; for example, wave 41 sets
            // the record to 80, and 80/2 + 1 = 41. The second assert checks that stepping from
            // wave 20's hp gives the same result as stepping from wave 1.
            gm.statHighestWave = (wave - 1) * 2;
            ui.doChallengeMap();
            Assert.Equal(EnemyManager.Instance.challengeEnemyHp, gm.calcNewEnemyHp(10, 1, wave));
            Assert.Equal(gm.calcNewEnemyHp(10, 1, wave), gm.calcNewEnemyHp(gm.calcNewEnemyHp(10, 1, 20), 20, wave));
        }
    }

    [Fact]
    public void RestartWave_ClearsEnemiesAndTheSameWaveComesAgain() {
        TestScene.start();
        gm.onWaveNum = 7;
        Host.wait(10.5f);
        Host.run("click clickedRestartWaveNewPlayer");
        Assert.False(ui.defeatNewPlayerPanel.activeSelf);
        // The restarted wave is the same wave 7; after 2.5 s three of its enemies have spawned,
        // and the newest is still near the start.
        Host.wait(2.5f);
        Assert.Equal(3, enemies.Count);
        Assert.Equal(7, gm.onWaveNum);
        Assert.True(enemies[2].transform.position.x < 2);
    }

    [Fact]
    public void TimeWarp_HalvesTheWaveAfterTheAdAndSaves() {
        string dir = TestScene.start();
        TestScene.endTutorial();
        gm.onWaveNum = 57;
        gm.statHighestWave = 200;
        ui.defeatPanel.SetActive(true);
        // The defeat panel closes and the white overlay covers the ad and warp until the 5 s wait
        // ends.
        Host.run("click clickedTimeWarpButton");
        Assert.False(ui.defeatPanel.activeSelf);
        Assert.True(ui.prestigeWhiteBg.gameObject.activeSelf);
        Host.wait(5);
        // Worked numbers: wave 57 halves to 29, and base hp is recomputed from wave 1 rather than
        // kept.
        Assert.Equal(29, gm.onWaveNum);
        Assert.Equal(gm.calcNewEnemyHp(10, 1, 29), gm.baseEnemyHp);
        Assert.Equal(25, gm.maxBossRushWave);
        Assert.Equal("N/A", ui.bossRushText.text);
        Assert.False(ui.prestigeWhiteBg.gameObject.activeSelf);
        // The save is written to the directory returned by start, so the halved wave is already on
        // disk.
        Assert.Contains("\"onWaveNum\":29", File.ReadAllText(Path.Combine(dir, "save.json")));
        Host.wait(0.5f);
        Assert.Single(enemies);
        Assert.Equal(gm.baseEnemyHp, enemies[0].currHp);
    }

    [Fact]
    public void TimeWarp_OnWebGlTakesGems() {
        TestScene.start(RuntimePlatform.WebGLPlayer);
        gm.onWaveNum = 57;
        gm.resGems = 100;
        Host.run("click clickedTimeWarpButton");
        // On WebGL the warp charges gems straight away: 100 drops to 92.
        Assert.Equal(92, gm.resGems);
        Host.wait(5);
        Assert.Equal(29, gm.onWaveNum);
    }

    [Fact]
    public void Prestige_NextMapWithTowersKeptOrParked() {
        TestScene.start();
        TowerManager tm = TowerManager.Instance;
        Tower archer = tm.listTowers[1];
        archer.onPlaceNum = 2;
        tm.listTowerPlacements[1].thisTower = archer;
        tm.numActiveTowers = 1;
        gm.onWaveNum = 40;
        // The argument chooses whether towers are kept. With true, the archer moves onto the
        // matching placement of the next map, the islands, and the dungeon placement is emptied.
        Host.run("click buttonDefeatRestart true");
        Host.wait(5);
        Assert.Equal(1, gm.onMapNum);
        Assert.True(ui.listMaps[1].activeSelf);
        Assert.False(ui.listMaps[0].activeSelf);
        Assert.Same(tm.listPlacementsIslands, tm.listTowerPlacements);
        Assert.Same(archer, tm.listPlacementsIslands[1].thisTower);
        Assert.Null(tm.listPlacementsDungeon[1].thisTower);
        Assert.Equal(tm.listPlacementsIslands[1].transform.position, archer.transform.position);
        Assert.Equal(1, gm.onWaveNum);
        Assert.Equal(10, gm.baseEnemyHp);
        Assert.Equal(1, gm.statPrestiges);
        Assert.Equal(20, gm.maxBossRushWave);

        // With false, the next map (the temple) starts without towers: the archer is parked at y
        // 65 with onPlaceNum 0, and the active count drops to zero.
        Host.run("click buttonDefeatRestart false");
        Host.wait(5);
        Assert.Same(tm.listPlacementsTemple, tm.listTowerPlacements);
        Assert.Equal(0, archer.onPlaceNum);
        Assert.Equal(65, archer.transform.position.y);
        Assert.Equal(0, tm.numActiveTowers);
        Assert.Equal(2, gm.statPrestiges);
    }

    [Fact]
    public void BountyBoss_WaitsThenWalksWithServerHpAndLeaves() {
        TestScene.start();
        TestScene.holdEnemies();
        gm.bountyEnemy = 1;
        gm.bountyCurrHp = 500;
        Host.run("click clickedBountySpawn");
        Assert.Equal(2, gm.bountySpawns);
        Assert.True(gm.bountyIsSpawned);
        Assert.True(ui.bountyBossIncomingPanel.activeSelf);
        Enemy boss = enemies.Find(e => e.isBountyBoss);
        Assert.Equal("Bone Dragon", boss.name);
        Assert.Equal(500, boss.currHp);
        // The boss holds at x 0 for about 2.8 s after spawning and then starts walking.
        Host.wait(2.8f);
        Assert.Equal(0, boss.transform.position.x);
        Host.wait(1);
        Assert.True(boss.transform.position.x > 0);
        boss.takeDamage(100, false, null, false, false);
        // Damage to the boss is mirrored into gm.bountyCurrHp: 500 - 100 = 400.
        Assert.Equal(400, gm.bountyCurrHp);
        Host.wait(20);
        // After leaving, the boss does not open a defeat panel, and its remaining hp is kept for
        // the next spawn.
        Assert.False(gm.bountyIsSpawned);
        Assert.DoesNotContain(boss, enemies);
        Assert.False(ui.defeatNewPlayerPanel.activeSelf);
        Assert.Equal(400, gm.bountyCurrHp);

        Host.run("click clickedBountySpawn");
        boss = enemies.Find(e => e.isBountyBoss);
        Host.wait(0.1f);
        boss.takeDamage(1000, false, null, false, false);
        Assert.False(gm.bountyIsSpawned);
        // 1000 damage against 400 hp would go below zero, but the stored hp stops at 0 and the
        // boss is marked as no longer spawned.
        Assert.Equal(0, gm.bountyCurrHp);
    }

    [Fact]
    public void BountyBoss_ClearedAfterALeakFreesTheSpawn() {
        TestScene.start(save: "{\"onTutNum\":99,\"statHighestWave\":450,\"bountySpawns\":2}", server: "{\"bounty\":{\"enemy\":0,\"maxHp\":1000,\"currHp\":1000}}");
        Host.run("click clickedBountySpawn");
        // With speed 0 the boss cannot leak, so the loop waits for ordinary enemies to leak and
        // open the defeat panel while the boss is still present.
        enemies.Find(e => e.isBountyBoss).speed = 0;
        while (!ui.defeatPanel.activeSelf) { Host.wait(1); }
        // Continuing removes the boss, and the bounty panel then offers a spawn again without the
        // active cover.
        Host.run("click buttonDefeatContinue");
        Host.wait(5);
        Assert.DoesNotContain(enemies, e => e.isBountyBoss);
        Host.run("click clickedBountyButton");
        Assert.True(ui.bountyReadyToPlay.activeSelf);
        Assert.False(ui.bountyReadyToPlayActiveCover.activeSelf);
        Host.run("click clickedBountySpawn");
        Assert.Contains(enemies, e => e.isBountyBoss);
    }

    [Fact]
    public void ChallengeMap_PlayKillsLeakAndBackToTheMainMap() {
        TestScene.start();
        TestScene.endTutorial();
        TowerManager tm = TowerManager.Instance;
        Tower knight = tm.listTowers[0];
        knight.onPlaceNum = 3;
        tm.listTowerPlacements[2].thisTower = knight;
        gm.statHighestWave = 200;
        gm.onWaveNum = 12;
        Host.run("click clickedPlayChallengeMap");
        Host.wait(5);
        Assert.True(ui.isPlayingChallengeMap);
        Assert.True(ui.mapChallenge.activeSelf);
        Assert.False(ui.listMaps[0].activeSelf);
        Assert.Same(tm.listPlacementsChallenge, tm.listTowerPlacements);
        // The knight is parked at y 65 on the challenge map but keeps onPlaceNum 3, which lets it
        // return to placement index 2 afterwards.
        Assert.Equal(65, knight.transform.position.y);
        Assert.Equal(3, knight.onPlaceNum);
        // A tower built on the challenge map counts there; back on the main map only the knight does.
        tm.numActiveTowers = 1;
        Assert.Equal(gm.calcNewEnemyHp(10, 1, 101), EnemyManager.Instance.challengeEnemyHp);
        Assert.True(ui.challengeMapStartButton.activeSelf);
        Host.wait(2);
        // Until the start button is clicked, no enemies spawn on the challenge map.
        Assert.Empty(enemies);

        Host.run("click clickedChallengeMapStartButton");
        Host.wait(2);
        Assert.Equal(2, EnemyManager.Instance.challengeMapEnemyCount);
        Assert.Equal(EnemyManager.Instance.challengeEnemyHp, enemies[0].currHp);
        enemies[1].takeDamage(1e12, false, null, false, false);
        // On the challenge map the wave text counts kills instead of showing the wave.
        Assert.Equal("1 Kills", ui.waveNumText.text);
        Host.wait(10);
        Assert.True(ui.challengeMapDefeatPanel.activeSelf);
        Assert.False(ui.isPlayingChallengeMap);
        Assert.Equal(1, gm.resOrbs);
        Assert.Equal(1, gm.challengeMapKillRecord);
        // Waiting 3 s more adds no further orbs and does not open the main defeat panel.
        Host.wait(3);
        Assert.Equal(1, gm.resOrbs);
        Assert.False(ui.defeatPanel.activeSelf);

        Host.run("click clickedContinueChallengeMap");
        Host.wait(5);
        Assert.False(ui.mapChallenge.activeSelf);
        Assert.True(ui.listMaps[0].activeSelf);
        Assert.Same(knight, tm.listPlacementsDungeon[2].thisTower);
        Assert.Equal(1, tm.numActiveTowers);
        Host.wait(0.5f);
        Assert.Single(enemies);
        // The main map resumes at the wave it was on before the challenge, wave 12.
        Assert.Equal(12, gm.onWaveNum);
        Assert.Equal("Wave 12", ui.waveNumText.text);
    }

    [Fact]
    public void OrcHorde_PanelStatesOrcsComeAndCooldown() {
        TestScene.start();
        TestScene.endTutorial();
        TestScene.holdEnemies();
        gm.auraLvl12 = 10;
        Host.run("click clickedOpenOrcHordePanel");
        Assert.Equal("Spawn Horde!", ui.orcHordePlayButtonText.text);
        Assert.True(ui.orcHordePlayButton.enabled);
        Host.run("click clickedPlayOrcHordeButton");
        Assert.True(ui.orcHordeIncomingPanel.activeSelf);
        Host.wait(2.5f);
        Assert.Equal(2, EnemyManager.Instance.orcsInPlay);
        // After 2.5 s two orcs are in play and the timer reads 28s. Each orc kill lowers
        // orcsInPlay and raises statOrcHordeKills.
        Assert.Equal("28s", ui.orcHordeText.text);
        enemies.Find(e => e.isOrc).takeDamage(1e12, false, null, false, false);
        Assert.Equal(1, EnemyManager.Instance.orcsInPlay);
        Assert.Equal(1, gm.statOrcHordeKills);
        Host.run("click clickedOpenOrcHordePanel");
        Assert.Equal("Active", ui.orcHordePlayButtonText.text);
        Assert.Equal("Orc Horde Kills: 1", ui.orcHordeKillsText.text);

        Host.wait(30);
        int orcs = EnemyManager.Instance.orcsInPlay;
        // Once the horde has ended, no more orcs spawn and the timer shows N/A. The reopened panel
        // disables the button and shows the cooldown.
        Assert.InRange(orcs, 27, 29);
        Host.wait(3);
        Assert.Equal(orcs, EnemyManager.Instance.orcsInPlay);
        Assert.Equal("N/A", ui.orcHordeText.text);
        Host.run("click clickedOpenOrcHordePanel");
        Assert.False(ui.orcHordePlayButton.enabled);
        Assert.StartsWith("Wait... 15m 2", ui.orcHordePlayButtonText.text);
    }
}
