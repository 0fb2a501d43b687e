/*
 * Checks the skill bar and the power spells: icons for equipped and empty slots, damage spells
 * against shields, armour, bosses and enemies outside the game area, freeze and aura timers, the
 * cooldown display and mission counts. A skill goes into slot N by writing its number to
 * useSkillNumN and its level to resLvlSkillN. It is then cast by clicking useSkill N or by calling
 * ui.useSkill. Damage is read as the drop from the HP that startWithEnemies gives every enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SkillTests {
    UIManager ui { get { return UIManager.Instance; } }
    GameManager gm { get { return GameManager.Instance; } }
    List<Enemy> enemies { get { return EnemyManager.Instance.listCurrEnemies; } }

    // A wave of live enemies on the path, each with the given HP.
    void startWithEnemies(double hp) {
        TestScene.start();
        TestScene.endTutorial();
        // Enemies are stopped before the 2.5 s wait, so the wave that appears can be compared by
        // index and position.
        TestScene.holdEnemies();
        Host.wait(2.5f);
        foreach (Enemy enemy in enemies) { enemy.currHp = hp; }
    }

    [Fact]
    public void SkillPanel_EquippedAndEmptySlots_EmptyOpensResearch() {
        TestScene.start();
        // Slot 1 holds skill 3, while slot 2 keeps 0, which shows sprite 0 with the equip text and
        // no grey fill.
        gm.useSkillNum1 = 3;
        ui.updateSkillPanel();
        Assert.Same(ui.listSkillSprites[3], ui.skillIcon1.sprite);
        Assert.False(ui.skillEquipText1.activeSelf);
        Assert.Same(ui.listSkillSprites[0], ui.skillIcon2.sprite);
        Assert.True(ui.skillEquipText2.activeSelf);
        Assert.False(ui.skillFillGrey2.gameObject.activeSelf);

        // An empty slot opens the research tab scrolled to 575 instead of casting, so no spell use
        // is counted.
        Host.run("click useSkill 2");
        Assert.True(ui.mainMenu.activeSelf);
        Assert.True(ui.mainMenuPanels[1].activeSelf);
        Assert.True(ui.researchPanel.activeSelf);
        Assert.Equal(575, ui.resMenuContent.anchoredPosition.y);
        Assert.Equal(0, gm.statPowerSpellsUsed);
    }

    [Fact]
    public void DamageSpells_RainOfFireDeathAwaitsAndRainOfFire2() {
        startWithEnemies(10000);
        Enemy shielded = enemies[0];
        // Shield type 2, its object and 500 armour must all be cleared, while the enemy outside
        // the game area must keep its 10,000 HP.
        shielded.shieldType = 2;
        shielded.shieldObject = new GameObject("shield").AddComponent<EnemyShield>();
        shielded.armorHp = 500;
        Enemy outside = enemies[1];
        outside.isInGameArea = false;
        gm.useSkillNum1 = 1;
        gm.resLvlSkill1 = 3;
        Host.run("click useSkill 1");
        // Level 3: 9 x 200, with the shield and armour taken off first.
        Assert.Equal(8200, shielded.currHp);
        Assert.Equal(0, shielded.shieldType);
        Assert.Equal(0, shielded.armorHp);
        Assert.False(shielded.shieldObject.gameObject.activeSelf);
        Assert.Equal(10000, outside.currHp);
        Assert.True(ui.particlesRainOfFire[0].activeSelf);
        Assert.Equal(1, gm.statPowerSpellsUsed);

        // Skill 3 at level 4 takes a share of current HP: 20% from the shielded enemy (8,200 to
        // 6,560) and 10% from the boss (8,200 to 7,380).
        gm.useSkillNum2 = 3;
        gm.resLvlSkill3 = 4;
        enemies[2].isBoss = true;
        Host.run("click useSkill 2");
        Assert.Equal(6560, shielded.currHp);
        Assert.Equal(7380, enemies[2].currHp);
        Assert.True(ui.particlesDeathAwaits[0].activeSelf);

        // Placed non-exotic towers' DPS: the Knight's 10, not the Phoenix's, times level 2.
        TowerManager.Instance.listTowers[0].onPlaceNum = 1;
        TowerManager.Instance.listTowers[3].onPlaceNum = 2;
        gm.useSkillNum3 = 6;
        gm.resLvlSkill6 = 2;
        Host.run("click useSkill 3");
        // The 20 damage takes the boss from 7,380 to 7,360. The active time and cooldown are
        // compared only to 1 and 0 decimals, so frame timing does not matter.
        Assert.Equal(7360, enemies[2].currHp);
        Assert.Equal(2, gm.skillActive6, 1);
        Assert.Equal(60, gm.skillCooldown6, 0);
    }

    [Fact]
    public void FreezeHoldsEnemiesAndAurasSetTheirTimes() {
        startWithEnemies(100);
        gm.useSkillNum1 = 5;
        gm.resLvlSkill5 = 5;
        Vector3 at = enemies[0].transform.position;
        // Freeze at level 5 lasts 4 s, so after 3.8 s the enemy has not moved.
        Host.run("click useSkill 1");
        Assert.Equal(4, gm.skillActive5, 1);
        Host.wait(3.8f);
        Assert.Equal(at, enemies[0].transform.position);
        // holdEnemies set the speed to 0, so the enemy needs speed again before its move at 4.3 s
        // can show that the freeze has ended.
        enemies[0].speed = 2;
        Host.wait(0.5f);
        Assert.NotEqual(at, enemies[0].transform.position);

        // Skills 2, 4, 7 and 8 each set 10 s active and a 60 s cooldown.
        foreach (int aura in new[] { 2, 4, 7, 8 }) {
            gm.useSkillNum2 = aura;
            ui.useSkill(2);
        }
        Assert.Equal(new float[] { 10, 10, 10, 10 }, new[] { gm.skillActive2, gm.skillActive4, gm.skillActive7, gm.skillActive8 });
        Assert.Equal(new float[] { 60, 60, 60, 60 }, new[] { gm.skillCooldown2, gm.skillCooldown4, gm.skillCooldown7, gm.skillCooldown8 });
    }

    [Fact]
    public void Cooldown_ButtonDisabledWithSecondsLeftThenFree() {
        // 1e9 HP keeps every enemy alive through the spell.
        startWithEnemies(1e9);
        gm.useSkillNum4 = 3;
        Host.run("click useSkill 4");
        Assert.False(ui.skillButton4.enabled);
        Assert.True(ui.skillFillYellow4.gameObject.activeSelf);
        Assert.Equal("60s", ui.skillTimeText4.text);
        // The 2 s active part is over after 2.1 s, and 60 less 2.1 leaves 57.9, shown as "58s".
        Host.wait(2.1f);
        Assert.False(ui.particlesDeathAwaits[0].activeSelf);
        Assert.False(ui.skillFillYellow4.gameObject.activeSelf);
        Assert.True(ui.skillFillGrey4.gameObject.activeSelf);
        Assert.Equal("58s", ui.skillTimeText4.text);
        // 60.1 s in all passes the 60 s cooldown.
        Host.wait(58);
        Assert.True(ui.skillButton4.enabled);
        Assert.False(ui.skillFillGrey4.gameObject.activeSelf);
        Assert.False(ui.skillTimeText4.gameObject.activeSelf);
    }

    [Fact]
    public void Missions_PowerSpellUsesCountToTheTarget() {
        startWithEnemies(1e9);
        gm.m7Num = 1;
        // With m8Target at 2, the first cast brings m8CurrVal to 1. The second cast reaches the
        // target and shows all three mission notices, while m7CurrVal stays at 0.
        gm.m8Num = 5;
        gm.m8Target = 2;
        gm.useSkillNum1 = 2;
        ui.useSkill(1);
        Assert.Equal(1, gm.m8CurrVal);
        Assert.False(ui.uiMissionNotif.activeSelf);
        ui.useSkill(1);
        Assert.Equal(0, gm.m7CurrVal);
        Assert.True(ui.uiMissionNotif.activeSelf);
        Assert.True(ui.menuMissionNotif.activeSelf);
        Assert.True(ui.innerMissionNotif.activeSelf);
    }
}
