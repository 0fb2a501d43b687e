/*
 * Holds the game's state in public fields and, each frame, advances the timers kept there and
 * updates the UI that shows them. DataManager writes the public fields to the save with
 * JsonUtility, so fields marked NonSerialized and the two private timers are not kept across a
 * load. Update counts real play seconds and calls checkTimes once a real minute. It also drives
 * the orc horde label, counts down the eight skills' active and cooldown seconds, redraws the four
 * skill slots, ends a temporary 2x speed, and last applies settings2xSpeed as Time.timeScale.
 * EnemyManager calls calcNewEnemyHp when a wave ends, to step baseEnemyHp to the next wave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's state, read and written by UIManager and the other managers. Its public fields are
/// the values the save keeps.
/// </summary>
public class GameManager : MonoBehaviour {
    public static GameManager Instance;

    [Header("Wave")]
    public int onWaveNum = 1;
    /// <summary>
    /// Spawned HP before the aura and artifact cuts in EnemyManager.spawnEnemy; it starts at 10,
    /// the value calcNewEnemyHp steps from, so wave 2 gets 12.
    /// </summary>
    public double baseEnemyHp = 10;
    /// <summary>
    /// Index into the five placement lists DataManager.loadData chooses from, 0 for Dungeon to 4
    /// for Desert.
    /// </summary>
    public int onMapNum;
    public int maxBossRushWave;
    public bool movedTower;

    [Header("Resources")]
    public int resGold;
    public int resGems;
    public int resBps;
    public int resOrbs;

    [Header("Stats")]
    public int statHighestWave = 1;
    /// <summary>
    /// Whole real seconds; Update moves them in from timePlayedCounter, and checkTimes compares
    /// them with the pack offer limits.
    /// </summary>
    public int statTimePlayed;
    public float statCurrRunTime;
    public int statPrestiges;
    public int statGoldEarned;
    public int statGemsEarned;
    public int statBpsEarned;
    public int statPowerSpellsUsed;
    public int statOrcHordeKills;
    public float statMoneySpent;

    [Header("Settings")]
    public bool settingsMusic = true;
    public bool settingsSounds = true;
    /// <summary>
    /// Copied into Time.timeScale at the end of every Update.
    /// </summary>
    public float settings2xSpeed = 1f;

    [Header("IAPs")]
    public bool iap2xGoldDrop;
    public bool iap2xGameSpeed;
    public bool iap2xAdRewards;
    public bool iapSkipAds;
    public bool iapOfflineGold;
    /// <summary>
    /// Real seconds left of a temporary 2x speed; 0 when none is running.
    /// </summary>
    public float iap2xSpeedTemp;

    [Header("Ads")]
    public int adsWatched;
    public int adMilestones;

    [Header("Times")]
    [NonSerialized]
    public DateTime currTime = DateTime.Now;
    /// <summary>
    /// Stored as DateTime text and parsed back with Convert.ToDateTime in checkTimes; it starts at
    /// the time the object was made, so daily play is due from the first check.
    /// </summary>
    public string dailyPlayNextTime = DateTime.Now.ToString();
    public int dailyPlayConsecDays = 1;

    [Header("Research")]
    public int resLvlSkill1 = 1;
    public int resLvlSkill3 = 1;
    public int resLvlSkill5 = 1;
    public int resLvlSkill6 = 1;
    /// <summary>
    /// Each level of auraLvl2 and of artLvl5 cuts a spawned enemy's HP by 2% in
    /// EnemyManager.spawnEnemy; e.g. 5 levels of each turn 10 into 10 × 0.9 × 0.9 = 8.1, rounded to
    /// 8.
    /// </summary>
    public int auraLvl2;
    public int auraLvl6;
    public int auraLvl12;
    public int artLvl5;
    public int artNextLvl = 25;

    [Header("Cards")]
    public int cardOfflineGold1;
    public int cardOfflineGold2;
    public int cardOfflineGold3;
    public int cardOfflineGold4;
    public int cardOfflineGold5;
    public int cardBossRushWave1;
    public int cardBossRushWave2;
    public int cardBossRushWave3;
    public int cardBossRushWave4;
    public int cardBossRushWave5;
    public int cardChallengeHp1;
    public int cardChallengeHp2;
    public int cardChallengeHp3;
    public int cardChallengeHp4;
    public int cardChallengeHp5;
    public int cardChallengeOrbs1;
    public int cardChallengeOrbs2;
    public int cardChallengeOrbs3;
    public int cardChallengeOrbs4;
    public int cardChallengeOrbs5;

    [Header("Skills")]
    public int useSkillNum1;
    public int useSkillNum2;
    public int useSkillNum3;
    public int useSkillNum4;
    /// <summary>
    /// Seconds left for skills 1 to 8; Update counts each down to 0, and the slot buttons read them
    /// by skill number.
    /// </summary>
    public float skillActive1;
    public float skillActive2;
    public float skillActive3;
    public float skillActive4;
    public float skillActive5;
    public float skillActive6;
    public float skillActive7;
    public float skillActive8;
    public float skillCooldown1;
    public float skillCooldown2;
    public float skillCooldown3;
    public float skillCooldown4;
    public float skillCooldown5;
    public float skillCooldown6;
    public float skillCooldown7;
    public float skillCooldown8;

    [Header("Missions")]
    // A mission's type (5: use power spells) and its count towards its target; type 0 is none.
    public int m7Num = 5;
    public int m8Num;
    public int m9Num;
    public int m7CurrVal;
    public int m8CurrVal;
    public int m9CurrVal;
    public int m7Target = 10;
    public int m8Target;
    public int m9Target;

    [Header("Events")]
    [NonSerialized]
    public int tournStatus;
    [NonSerialized]
    public int bountyStatus;
    public int bountyEnemy;
    public double bountyMaxHp;
    /// <summary>
    /// Written by Enemy.takeDamage on each hit to the bounty boss and read by Enemy.Start, so a
    /// boss that leaves and is spawned again keeps the HP it lost.
    /// </summary>
    public double bountyCurrHp;
    public int bountySpawns = 3;
    [NonSerialized]
    public bool bountyIsSpawned;
    public string challengeMapNextDate = DateTime.Now.ToString();
    public int challengeMapKillRecord;
    public int leadChalMapKills;
    /// <summary>
    /// While above 0, EnemyManager spawns an orc each second alongside the wave's enemies.
    /// </summary>
    public float orcHordeActiveTime;
    public float orcHordeNextTime;

    /// <summary>
    /// The fraction of a real second not yet added to statTimePlayed.
    /// </summary>
    float timePlayedCounter;
    /// <summary>
    /// Real seconds since Update last called checkTimes.
    /// </summary>
    float checkTimesTimer;

    //Awake
    void Awake() {
        //Set Instance
        Instance = this;
    }

    //Calc Enemy HP
    public double calcNewEnemyHp(double hp, int fromWave, int toWave) {
        // Steps the HP from one wave to another. Each wave i adds what doChallengeMap adds for
        // wave i, so calcNewEnemyHp(10, 1, w) is a new game's HP on wave w.
        for (int i = fromWave; i < toWave; ++i) {
            // Each factor grows in steps as i passes its period; all are 1 or more except x0, so
            // below wave 20 the product is 0 and the wave adds 2 × i.
            int x0 = i / 20;
            int x1 = 1 + (i / 50);
            int x2 = 1 + (i / 120);
            int x3 = 1 + 2 * (i / 250);
            int x4 = 1 + 2 * (i / 400);
            int x5 = 1 + 3 * (i / 750);
            int x6 = 1 + 3 * (i / 1000);
            int x7 = 1;
            // x7 to x10 jump from 1 to 2, 3, 4 and 5 at waves 2000, 3500, 5000 and 10000, then
            // climb by that much every 200, 150, 100 and 100 waves.
            if (i >= 2000) {
                x7 = 2 + 2 * ((i - 2000) / 200);
            }
            int x8 = 1;
            if (i >= 3500) {
                x8 = 3 + 3 * ((i - 3500) / 150);
            }
            int x9 = 1;
            if (i >= 5000) {
                x9 = 4 + 4 * ((i - 5000) / 100);
            }
            int x10 = 1;
            if (i >= 10000) {
                x10 = 5 + 5 * ((i - 10000) / 100);
            }
            // E.g. i = 100: x0 = 5, x1 = 3 and the rest are 1, so additive = 17 and the HP grows
            // by 1700; i = 1 from 10 gives 12.
            float additive = 2f + (float)x0 * x1 * x2 * x3 * x4 * x5 * x6 * x7 * x8 * x9 * x10;
            // Rounded for each wave, so the HP stays whole when it starts whole.
            hp += System.Math.Round(additive * i, 0);
        }
        return hp;
    }

    //Skill Times
    public float getMaxSkillActiveTime(int skillNum) {
        // The instant spells (1, 3, 6) show as active for 2 seconds, the auras (2, 4, 7, 8) last
        // 10, and the freeze as long as useSkillFreeze holds the enemies.
        if (skillNum == 5) {
            // Each research level past 1 adds a quarter second; e.g. level 5 gives 3 + 1 = 4
            // seconds, and a level below 1 is held at the base 3.
            float dur = (resLvlSkill5 - 1) * 0.25f;
            if (dur < 0) { dur = 0; }
            return 3 + dur;
        } else if (skillNum == 2 || skillNum == 4 || skillNum == 7 || skillNum == 8) {
            return 10;
        }
        return 2;
    }

    public float getMaxSkillCooldownTime(int skillNum) {
        // The same 60 seconds for every skill; updateSkillButton divides by it for the grey fill.
        return 60;
    }

    //Missions
    public void checkMissionCompletion() {
        // Only turns the three notices on, once any mission in use (type above 0) has reached its
        // target; nothing here hides them.
        if ((m7Num > 0 && m7CurrVal >= m7Target) || (m8Num > 0 && m8CurrVal >= m8Target) || (m9Num > 0 && m9CurrVal >= m9Target)) {
            UIManager.Instance.uiMissionNotif.SetActive(true);
            UIManager.Instance.menuMissionNotif.SetActive(true);
            UIManager.Instance.innerMissionNotif.SetActive(true);
        }
    }

    //Check Times
    public void checkTimes() {
        currTime = DateTime.Now;

        //Daily Play
        if (currTime >= Convert.ToDateTime(dailyPlayNextTime)) {
            // Shown once the stored next time has passed; this method never hides it again.
            UIManager.Instance.dailyPlayButton.SetActive(true);
        }

        //Packs
        // Each offer runs for the first 3, 8 or 24 hours of play, as clickedPackButton counts.
        UIManager.Instance.packStarterButton.SetActive(statTimePlayed < 60 * 60 * 3);
        // The limits are 10800, 28800 and 86400 seconds; e.g. at 5 hours played (18000) the
        // starter offer is hidden while pro and epic show.
        UIManager.Instance.packProButton.SetActive(statTimePlayed < 60 * 60 * 8);
        UIManager.Instance.packEpicButton.SetActive(statTimePlayed < 60 * 60 * 24);
    }

    //Update
    void Update() {
        currTime = DateTime.Now;

        //Time Played
        // Counted in real seconds, whatever the game speed.
        timePlayedCounter += Time.unscaledDeltaTime;
        // Only whole seconds move into statTimePlayed; e.g. a counter of 1.3 adds 1 and keeps 0.3
        // for the next frames.
        if (timePlayedCounter >= 1) {
            int secs = (int)timePlayedCounter;
            statTimePlayed += secs;
            timePlayedCounter -= secs;
        }

        //Check Times Once a Minute
        checkTimesTimer += Time.unscaledDeltaTime;
        // Reset to 0 rather than reduced, so the first call comes after a minute of real play, not
        // at start.
        if (checkTimesTimer >= 60) {
            checkTimesTimer = 0;
            checkTimes();
        }

        //Orc Horde
        UIManager ui = UIManager.Instance;
        // The wait until the next horde runs on scaled game time, so 2x speed halves it in real
        // seconds.
        if (orcHordeNextTime > 0) {
            orcHordeNextTime -= Time.deltaTime;
        }
        // An active horde shows its seconds left rounded up, e.g. 12.4 shows 13s; this branch
        // leaves the colours as they were.
        if (orcHordeActiveTime > 0) {
            orcHordeActiveTime -= Time.deltaTime;
            ui.orcHordeText.text = Math.Ceiling(orcHordeActiveTime) + "s";
        } else if (orcHordeNextTime > 0) {
            ui.orcHordeText.text = "N/A";
            ui.orcHordeText.color = UIManager.colorWhite;
            ui.orcHordeImage.color = UIManager.colorWhiteFaded;
        } else {
            // Neither timer is running, so the horde can start.
            ui.orcHordeText.text = "Ready!";
            ui.orcHordeText.color = UIManager.colorYellow;
            ui.orcHordeImage.color = UIManager.colorWhite;
        }

        //Skills
        skillActive1 = countDown(skillActive1);
        skillActive2 = countDown(skillActive2);
        skillActive3 = countDown(skillActive3);
        skillActive4 = countDown(skillActive4);
        skillActive5 = countDown(skillActive5);
        skillActive6 = countDown(skillActive6);
        skillActive7 = countDown(skillActive7);
        skillActive8 = countDown(skillActive8);
        skillCooldown1 = countDown(skillCooldown1);
        skillCooldown2 = countDown(skillCooldown2);
        skillCooldown3 = countDown(skillCooldown3);
        skillCooldown4 = countDown(skillCooldown4);
        skillCooldown5 = countDown(skillCooldown5);
        skillCooldown6 = countDown(skillCooldown6);
        skillCooldown7 = countDown(skillCooldown7);
        skillCooldown8 = countDown(skillCooldown8);
        // Rain of Fire (skills 1 and 6) and Death Awaits (skill 3) particles go out with the skill.
        if (skillActive1 <= 0 && skillActive6 <= 0) {
            hideAll(ui.particlesRainOfFire);
        }
        if (skillActive3 <= 0) {
            hideAll(ui.particlesDeathAwaits);
        }
        // Index 0 is filler, so each skill number from 1 to 8 indexes its own timer directly.
        float[] active = { 0, skillActive1, skillActive2, skillActive3, skillActive4, skillActive5, skillActive6, skillActive7, skillActive8 };
        float[] cooldown = { 0, skillCooldown1, skillCooldown2, skillCooldown3, skillCooldown4, skillCooldown5, skillCooldown6, skillCooldown7, skillCooldown8 };
        updateSkillButton(useSkillNum1, active, cooldown, ui.skillButton1, ui.skillFillYellow1, ui.skillFillGrey1, ui.skillTimeText1);
        updateSkillButton(useSkillNum2, active, cooldown, ui.skillButton2, ui.skillFillYellow2, ui.skillFillGrey2, ui.skillTimeText2);
        updateSkillButton(useSkillNum3, active, cooldown, ui.skillButton3, ui.skillFillYellow3, ui.skillFillGrey3, ui.skillTimeText3);
        updateSkillButton(useSkillNum4, active, cooldown, ui.skillButton4, ui.skillFillYellow4, ui.skillFillGrey4, ui.skillTimeText4);

        //Temporary 2x Speed
        if (iap2xSpeedTemp > 0) {
            // Counted in unscaled time, so the 2x speed it grants does not make it run out twice
            // as fast.
            iap2xSpeedTemp -= Time.unscaledDeltaTime;
            if (iap2xSpeedTemp <= 0) {
                iap2xSpeedTemp = 0;
                // Back to 1, or to 2 with the bought perk.
                settings2xSpeed = iap2xGameSpeed ? 2f : 1f;
                UIManager.Instance.videoAdSpeedIcon.SetActive(false);
            }
        }
        // Applied every frame, so any other change to Time.timeScale lasts only until this line
        // runs again.
        Time.timeScale = settings2xSpeed;
    }

    //Count Down a Timer to 0
    float countDown(float timer) {
        // Never returns below 0: e.g. 0.02 seconds left with a 0.033-second frame gives 0.
        return timer > 0 ? Math.Max(0, timer - Time.deltaTime) : 0;
    }

    void hideAll(List<GameObject> objects) {
        for (int i = 0; i < objects.Count; i++) {
            objects[i].SetActive(false);
        }
    }

    //Skill Slot Button
    void updateSkillButton(int skillNum, float[] active, float[] cooldown, Button button, Image fillYellow, Image fillGrey, Text timeText) {
        // An empty slot is left to updateSkillPanel's equip prompt.
        if (skillNum == 0) { return; }
        // Disabled until the cooldown ends, with its seconds left: a yellow fill while the skill is
        // active, then a grey one.
        bool coolingDown = cooldown[skillNum] > 0;
        // enabled turns off the Button component itself, so the slot cannot be clicked while
        // cooling down.
        button.enabled = !coolingDown;
        fillYellow.gameObject.SetActive(coolingDown && active[skillNum] > 0);
        fillGrey.gameObject.SetActive(coolingDown && active[skillNum] <= 0);
        timeText.gameObject.SetActive(coolingDown);
        // Fills are set even while hidden; e.g. 5 of 10 active seconds gives 0.5 yellow, and 45 of
        // 60 cooldown seconds gives 0.75 grey.
        fillYellow.fillAmount = active[skillNum] / getMaxSkillActiveTime(skillNum);
        fillGrey.fillAmount = cooldown[skillNum] / getMaxSkillCooldownTime(skillNum);
        // Rounded up, so 44.2 seconds left shows 45s.
        timeText.text = Math.Ceiling(cooldown[skillNum]) + "s";
    }

    //Bounty Boss
    public string getBountyName() {
        // bountyEnemy must be a valid index into listBountyBosses, 0 to 2 in the built scene from
        // Ogre Chief to Sand Wyrm; the name returned is the template object's name.
        return EnemyManager.Instance.listBountyBosses[bountyEnemy].name;
    }

    public string getBountySkillText() {
        // Uses the same index as getBountyName; the text comes from that Enemy's skillText.
        return EnemyManager.Instance.listBountyBosses[bountyEnemy].skillText;
    }
}
