/*
 * Drives the on-screen game layer: HUD text, menu tabs, skill buttons, reward panels (video ads,
 * daily play, offline gold, bounty, packs), tutorial steps and the fade-covered transitions
 * between runs and the challenge map. Button handlers start a transition by setting a flag and
 * fading prestigeWhiteBg in; Update waits 5 seconds and then calls the matching do-method
 * (doPrestige, doContinue, doChallengeMap, reallyEndChallengeMap), which swaps maps, resets towers
 * and enemies and saves. Nearly all state lives on the GameManager, EnemyManager, TowerManager and
 * DataManager singletons, which these methods read and write directly. Rewards are derived from
 * statHighestWave, purchase flags and card levels. convertNumberFormat turns long digit strings
 * into short K/M/B/T labels for display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
/// Singleton MonoBehaviour: Awake stores the component in Instance, and other scripts, as well as
/// this class itself (see clickedPlayOrcHordeButton), reach it through UIManager.Instance.
/// </summary>
public class UIManager : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake with no check for an existing instance, so the last component to awake is
    /// the one every caller sees; code running before any Awake reads null.
    /// </summary>
    public static UIManager Instance;

    //Advertising
    string gameId = "YOUR_UNITY_ADS_GAME_ID";
    /// <summary>
    /// Seconds left until the video ad button appears. Update counts it down only after the
    /// tutorial is done and statTimePlayed is at least 300, and clickedVideoAdButton restarts it at
    /// 180 or 300 seconds.
    /// </summary>
    [Header("Video Ads")]
    public float videoAdTimer = 120;

    //Colors
    public static Color colorGreenDark = new Color(0.3137255f, 0.4509804f, 0.0000000f); //Green Dark
    public static Color colorGreenDarkFaded = new Color(0.3137255f, 0.4509804f, 0.0000000f, 0.4901961f); //Green Dark Faded
    public static Color colorGreen = new Color(0.0000000f, 1.0000000f, 0.0000000f); //Green
    public static Color colorYellow = new Color(1.0000000f, 1.0000000f, 0.0000000f); //Yellow
    public static Color colorGreyLight = new Color(0.7843137f, 0.7843137f, 0.7843137f); //Grey Light
    public static Color colorGreyDark = new Color(0.6862745f, 0.6862745f, 0.6862745f); //Grey Dark
    public static Color colorCyan = new Color(0.0000000f, 1.0000000f, 1.0000000f); //Cyan
    public static Color colorPuke = new Color(0.4901961f, 1.0000000f, 0.6862745f); //Puke
    public static Color colorWhite = new Color(1.0000000f, 1.0000000f, 1.0000000f); //White
    public static Color colorWhiteFaded = new Color(1.0000000f, 1.0000000f, 1.0000000f, 0.4901961f); //White Faded
    public static Color colorGreyFaded = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.4901961f); //Grey Faded
    public static Color colorGreyDarkFaded = new Color(0.6862745f, 0.6862745f, 0.6862745f, 0.4901961f); //Grey Dark Faded
    public static Color colorGreyVeryDark = new Color(0.3921569f, 0.3921569f, 0.3921569f); //Grey Very Dark
    public static Color colorGreyVeryDarkFaded = new Color(0.3921569f, 0.3921569f, 0.3921569f, 0.4901961f); //Grey Very Dark Faded
    public static Color colorBlack = new Color(0.0000000f, 0.0000000f, 0.0000000f); //Black
    public static Color colorBlackFaded = new Color(0.0000000f, 0.0000000f, 0.0000000f, 0.4901961f); //Black Faded
    /// <summary>
    /// Rarity colors. Common has the same values as colorWhite and Mythic the same as colorYellow,
    /// so a rarity is not always distinguishable from those colors by value alone.
    /// </summary>
    public static Color colorCommon = new Color(1.0000000f, 1.0000000f, 1.0000000f); //Common
    public static Color colorUncommon = new Color(0.2941176f, 0.7254902f, 0.2941176f); //Uncommon
    public static Color colorRare = new Color(0.6274510f, 0.8823529f, 1.0000000f); //Rare
    public static Color colorUltra = new Color(0.2941176f, 0.7647059f, 1.0000000f); //Ultra
    public static Color colorLegendary = new Color(0.2941176f, 0.4901961f, 0.7843137f); //Legendary
    public static Color colorMythic = new Color(1.0000000f, 1.0000000f, 0.0000000f); //Mythic
    public static Color colorCelestial = new Color(1.0000000f, 0.0000000f, 0.0000000f); //Celestial
    public static Color colorExotic = new Color(0.6862745f, 0.3921569f, 0.1960784f); //Exotic

    /// <summary>
    /// Recomputed at the end of the panel checks in every Update after loading, so a value written
    /// here from elsewhere lasts only until the next frame.
    /// </summary>
    [Header("General")] 
    public bool gameIsPaused;
    public GameObject loadingScreen;
    /// <summary>
    /// While this panel is active, Update keeps gameIsPaused true.
    /// </summary>
    public GameObject forceUpdatePanel;
    public GameObject hardModePanel;
    public GameObject chalModePanel;

    [Header("Maps")]
    public List<GameObject> listMaps;
    /// <summary>
    /// Shown in place of the current listMaps entry while the challenge map is played. onMapNum is
    /// left unchanged, so reallyEndChallengeMap can restore the normal map.
    /// </summary>
    public GameObject mapChallenge;

    [Header("Prestige")]
    public Image prestigeWhiteBg;
    /// <summary>
    /// Each transition pairs a flag with a timer. The handler sets the flag, Update adds deltaTime
    /// while the flag is set, and at 5 seconds the timer goes back to 0 and the do-method clears
    /// the flag.
    /// </summary>
    bool isPrestiging;
    float prestigeTimer;
    bool isContinuing;
    float continueTimer;
    public GameObject mainCamera;
    /// <summary>
    /// Chosen by buttonDefeatRestart and read later by doPrestige to decide whether placed towers
    /// move to the next map or are all removed.
    /// </summary>
    bool keepTowers;

    /// <summary>
    /// Challenge map lifecycle: isLoadingChallengeMap covers the entry fade, isPlayingChallengeMap
    /// holds during the run, challengeMapReadyToSpawn turns on when the start button is clicked,
    /// and isEndingChallengeMap covers the exit fade. updateWavePanel shows kills instead of the
    /// wave number while either of the first two is set.
    /// </summary>
    public bool isLoadingChallengeMap;
    float loadChallengeMapTimer;
    public bool isPlayingChallengeMap;
    public bool challengeMapReadyToSpawn;
    public bool isEndingChallengeMap;
    float endChallengeMapTimer;

    [Header("Player Panel")]
    public Text waveNumText;
    public Text waveHpText;

    [Header("Resource Panel")]
    public Text resGoldText;
    public Text resGemsText;
    public Text resBpsText;

    [Header("Offline Gold")]
    public GameObject offGoldNoIap;
    public Text offGoldNoIapTimeText;
    public Text offGoldNoIapGoldText;
    public Text offGoldNoIapDescText;
    public GameObject offGoldNoIapKongButton;
    public GameObject offGoldYesIap;
    public Text offGoldYesIapTimeText;
    public Text offGoldYesIapGoldText;
    /// <summary>
    /// Filled by doOfflineGold and paid out by clickedOfflineCollectButton. saveOfflineTimeAmt is
    /// the raw number of seconds away, and saveOfflineGoldAmt is already capped and multiplied.
    /// </summary>
    public int saveOfflineTimeAmt;
    public int saveOfflineGoldAmt;

    /// <summary>
    /// Set while an ad is playing or being offered after a defeat. Update treats it as a pause
    /// reason, and each ad callback and continue path sets it back to false.
    /// </summary>
    public bool isWatchingAd;
    public GameObject videoAdButton;
    public GameObject videoAdPanel;
    public GameObject videoAdExitButton;
    public Text videoAdDesc;
    public Image videoAdIcon1;
    public Image videoAdIcon2;
    public Image videoAdIcon3;
    public Image videoAdIcon4;
    public Text videoAdRewardText;
    /// <summary>
    /// videoAdRewardNum selects the reward: 0 damage boost, 1 gold boost, 2 gold, 3 blueprints, 4
    /// gems, 5 game speed. videoAdRewardAmt is either a number of seconds (0, 1, 5) or a resource
    /// count (2, 3, 4), as set in clickedVideoAdButton.
    /// </summary>
    public int videoAdRewardNum;
    public int videoAdRewardAmt;
    public Text videoAdTotalBonusText;
    public GameObject videoAdWatchButton;
    public GameObject videoAdCollectButton;
    /// <summary>
    /// Seconds left on the ad boosts. Collecting a reward adds to them, so rewards stack, and
    /// Update counts them down and hides the matching icon at zero.
    /// </summary>
    public float videoAdDmgBoostTimer;
    public float videoAdGoldBoostTimer;
    public GameObject videoAdDmgIcon;
    public GameObject videoAdGoldIcon;
    public GameObject videoAdSpeedIcon;

    /// <summary>
    /// Progress display for the five-ad milestone: adMilestoneNo shows a count and a slider, and
    /// adMilestoneYes replaces it when a fifth ad is reached.
    /// </summary>
    public GameObject adMilestoneNo;
    public Text adMilestoneNoProgressText;
    public Slider adMilestoneNoSlider;
    public GameObject adMilestoneYes;

    [Header("Daily Play")]
    public GameObject dailyPlayButton;
    public GameObject dailyPlayPanel;
    public Text dailyPlayConsecDaysText;
    public Text dailyPlayGoldText;
    public Text dailyPlayBpText;
    public Text dailyPlayGemText;

    [Header("Sprites")]
    public Sprite dmgSprite;
    public Sprite goldSprite;
    public Sprite bpSprite;
    public Sprite gemSprite;
    public Sprite speedSprite;
    public Sprite starSpriteYellow;
    public Sprite starSpriteGrey;

    [Header("Hero Panel")]
    public GameObject heroUnlockPanel;
    public GameObject heroViewPanel;
    public GameObject heroButtonSelectBg;
    public GameObject heroButtonUnlock;
    public GameObject heroButtonView;
    public Text heroButtonUnlockText;
    public Text heroButtonViewText;

    [Header("Research Panel")]
    public GameObject researchPanel;
    public GameObject runestonesPanel;
    public GameObject treePanel;
    public GameObject researchSelectBg;
    public GameObject researchButton;
    public GameObject runestonesButton;
    public GameObject treeButton;
    public Text researchButtonText;
    public Text runestonesButtonText;
    public Text treeButtonText;

    [Header("Collections Panel")]
    public GameObject artifactsPanel;
    public GameObject cardsPanel;
    public GameObject collectionsSelectBg;
    public GameObject artifactsButton;
    public GameObject cardsButton;
    public Text artifactsButtonText;
    public Text cardsButtonText;

    [Header("Challenges Panel")]
    public GameObject achievementsPanel;
    public GameObject missionsPanel;
    public GameObject challengesButtonSelectBg;
    public GameObject achievementsButton;
    public GameObject missionsButton;
    public Text achievementsButtonText;
    public Text missionsButtonText;

    [Header("Settings Panel")]
    public GameObject settingsPanel;
    public GameObject faqPanel;
    public GameObject changeLogPanel;
    public GameObject settingsButtonSelectBg;
    public GameObject settingsButton;
    public GameObject faqButton;
    public GameObject changeLogButton;
    public Text settingsButtonText;
    public Text faqButtonText;
    public Text changeLogButtonText;

    [Header("Artifacts")]
    public GameObject artifactButton;
    public GameObject artifactPanel;

    [Header("Minigames")] 
    public GameObject epicBossPanel;
    public Image epicBossImage;
    public Image epicBossImage1;
    public Text epicBossText;

    public Image tournamentImage;
    public Text tournamentText;
    public GameObject tournamentNotif;
    public GameObject tournPanel;
    public GameObject tournNaPanel;
    public GameObject tournNaConnectedPanel;
    public GameObject tournNaNotConnectedPanel;
    public Text tournNaTimeText;
    public GameObject tournBoostPanel;
    public GameObject tournBoostBuyButtonKong;

    public GameObject orcHordePanel;
    public Text orcHordeKillsText;
    public Image orcHordeImage;
    public Text orcHordeText;
    public Button orcHordePlayButton;
    public Text orcHordePlayButtonText;

    public GameObject wave50MilestonePanel;

    public GameObject bossRushPanel;
    public Image bossRushImage;
    public Image bossRushImage1;
    public Text bossRushText;
    /// <summary>
    /// updateBossRushButton uses this to choose between Active and Ready/N/A. Prestige, continue,
    /// and both challenge map transitions clear it.
    /// </summary>
    public bool bossRushActive;
    public GameObject challengeMapPanel;
    public Image challengeMapImage;
    public Image challengeMapImage1;
    public Image challengeMapImage2;
    public Text challengeMapText;
    public Text challengeMapKillRecordText;
    public Button challengeMapPlayButton;
    public Text challengeMapPlayButtonText;
    public GameObject challengeMapStartButton;
    public GameObject challengeMapDefeatPanel;
    public Text challengeMapDefeatPanelKillsText;
    public Text challengeMapDefeatPanelRecordKillsText;
    public Text challengeMapDefeatPanelRewardText;

    [Header("Bounty Boss")]
    public Image bountyImage;
    public Image bountyImage1;
    public Text bountyText;
    public GameObject bountyNotif;
    public GameObject bountyPanel;
    public GameObject bountyNotHighEnoughWave;
    public GameObject bountyReadyToPlay;
    public Text bountyBossNameText;
    public Text bountyBossSkillText;
    public Slider bountyBossSlider;
    public Text bountyBossHpText;
    public GameObject bountyReadyToPlaySpawnsRem;
    public Text spawnsRemText;
    public GameObject bountyReadyToPlaySpawnsRemNo;
    public Button spawnsBuyButton;
    public Text spawnsBuyText1;
    public Text spawnsBuyText2;
    public GameObject bountyReadyToPlaySpawnCover;
    public GameObject bountyReadyToPlayActiveCover;
    public GameObject bountyNotConnected;
    /// <summary>
    /// Costs worked out when clickedBountyButton shows the no-spawns view and charged by
    /// clickedBountyBuySpawns. The buy method uses whatever was cached the last time the panel was
    /// opened.
    /// </summary>
    int bountySpawnBpCost;
    int bountySpawnGemCost;

    [Header("IAP Packs")]
    public GameObject packStarterButton;
    public GameObject packProButton;
    public GameObject packEpicButton;
    public GameObject packPanelMain;
    public GameObject packPanelStarter;
    public GameObject packPanelPro;
    public GameObject packPanelEpic;
    public Text packStarterTimeText;
    public Text packProTimeText;
    public Text packEpicTimeText;
    public GameObject packStarterKongButton;
    public GameObject packProKongButton;
    public GameObject packEpicKongButton;
    public GameObject iapAdButton;
    public GameObject iapAdPanel;
    public GameObject iapAdPanelMobile;
    public GameObject iapAdPanelKong;

    [Header("Skill Buttons")]
    public Image skillIcon1;
    public Image skillIcon2;
    public Image skillIcon3;
    public Image skillIcon4;
    public Button skillButton1;
    public Button skillButton2;
    public Button skillButton3;
    public Button skillButton4;
    public Image skillFillYellow1;
    public Image skillFillYellow2;
    public Image skillFillYellow3;
    public Image skillFillYellow4;
    public Image skillFillGrey1;
    public Image skillFillGrey2;
    public Image skillFillGrey3;
    public Image skillFillGrey4;
    public Text skillTimeText1;
    public Text skillTimeText2;
    public Text skillTimeText3;
    public Text skillTimeText4;
    public GameObject skillEquipText1;
    public GameObject skillEquipText2;
    public GameObject skillEquipText3;
    public GameObject skillEquipText4;
    /// <summary>
    /// Indexed by the equipped skill number, where index 0 is the empty-slot sprite, so the list
    /// needs an entry for every skill number from 0 to 8.
    /// </summary>
    public List<Sprite> listSkillSprites;

    public GameObject resMainButton;
    public RectTransform resMenuContent;

    [Header("Notif Icons")]
    public GameObject uiMissionNotif;
    public GameObject menuMissionNotif;
    public GameObject innerAchieveNotif;
    public GameObject innerMissionNotif;

    [Header("IAPs")]
    public GameObject iapBlackBg;
    public GameObject iapPurchasing;
    public GameObject iapFailed;
    public GameObject iapSuccessful;
    public Button giftButton;

    [Header("Main Menu")]
    public GameObject mainMenu;
    public Image mainMenuIcon;
    public Text mainMenuTitle;
    public GameObject mainMenuButtonSelectedBg;
    /// <summary>
    /// Four parallel lists kept in the same order: button i opens panel i, with icon i and title i.
    /// clickedIapAdStoreButton also relies on index 5 being the store.
    /// </summary>
    public List<GameObject> mainMenuButtons;
    public List<GameObject> mainMenuPanels;
    public List<Sprite> mainMenuIcons;
    public List<string> mainMenuTitles;

    [Header("Text Panels")]
    public GameObject bountyBossIncomingPanel;
    public GameObject epicBossIncomingPanel;
    public GameObject bossIncomingPanel;
    public GameObject miniBossIncomingPanel;
    public GameObject highestWavePanel;
    public Text highestWavePanelText;
    public GameObject orcHordeIncomingPanel;

    [Header("Defeat Panel")]
    public GameObject defeatNewPlayerPanel;
    public Text defeatNewPlayerWaveText;
    public GameObject defeatPanel;

    [Header("Language Panel")]
    public GameObject languagePanel;
    public List<Text> listLanguageButtonTexts;

    [Header("Parents")]
    public GameObject combatUiParent;
    public GameObject combatObjectsParent;

    [Header("Text Object Pools")]
    public List<Text> dmgTextPool;

    [Header("Loot Objects")]
    public List<GoldDrop> goldDropPool;
    public GoldDrop chestDropSmall;
    public GoldDrop chestDropMedium;
    public GoldDrop chestDropBig;
    public GoldDrop chestDropHuge;

    [Header("Particles")]
    public GameObject particlesBuiltTower;
    public List<GameObject> particlesLevelUp;
    public GameObject particlesTeleportEnemyAwayEnd;
    public List<ParticleSystem> bloodPool;
    public List<ParticleSystem> meleeCritPool;
    public List<ParticleSystem> rangeCritPool;
    public List<ParticleSystem> mageCritPool;
    public List<StatusEffectFollower> frostPool;
    public List<StatusEffectFollower> poisonPool;
    public List<StatusEffectFollower> bleedPool;
    public List<StunEffectFollower> stunPool;
    public List<StatusEffectFollower> freezePool;
    public List<ParticleSystem> goldDropParticlesPool;
    public ParticleSystem goldDropBossParticles;
    public ParticleSystem goldDropChestParticles;
    public List<GoldLustMark> goldLustMarkPool;

    public List<GameObject> useSpellParticlesPool;
    public List<GameObject> enemySkillHealPool;
    public List<GameObject> enemySkillTelePool;

    public List<GameObject> particlesPowerShot;
    public List<GameObject> particlesFireExplosion;
    public List<GameObject> particlesExplosiveShot;
    public List<GameObject> particlesPierceShot;
    public List<GameObject> particlesLightning;
    public List<GameObject> particlesRainOfFire;
    public List<GameObject> particlesDeathAwaits;
    public GameObject exoticSkillMelee;
    public GameObject exoticSkillRange;
    public GameObject exoticSkillMage;
    public GameObject spDropPuff;
    public GameObject spDropGlow;

    [Header("Enemies")]
    public List<EnemyHpBar> enemyHpBarPool;
    public EnemyHpBar enemyHpBarBoss;
    public EnemyHpBar enemyHpBarEpicBoss;
    public EnemyHpBar enemyHpBarBountyBoss;
    public List<EnemyUiFollower> enemyUiFollowerPool;
    public GameObject enemyFocusArrow;
    public List<EnemyHpBar> orcHordeHpBarPool;
    public List<EnemyShield> enemyMeleeShieldPool;
    public List<EnemyShield> enemyRangeShieldPool;
    public List<EnemyShield> enemyMageShieldPool;

    [Header("Materials")]
    public Material matPlacementLocked;
    public Material matPlacementUnlockedInactive;
    public Material matPlacementUnlockedMelee;
    public Material matPlacementUnlockedRange;
    public Material matPlacementUnlockedMage;

    [Header("Tutorial")] 
    public GameObject tutBg;
    public GameObject tutParentForMovingThings;
    public Image soundImage;
    public Sprite soundOnSprite;
    public Sprite soundOffSprite;

    public GameObject tut1Panel;
    public GameObject tut1ArrowToMainMenu;
    public Transform tut1MainMenuButton;
    public Transform tut1MainMenuButtonParent;

    public GameObject tut2Panel;
    public GameObject tut2CellBg;
    public Transform tut2UnlockCell;
    public Transform tut2UnlockCellParent;

    public GameObject tut25Panel;
    public Transform tut25SummaryPanel;
    public Transform tut25DetailsPanel;
    public Transform tut25Parent;
    public GameObject tut25NewTowersPanel;

    public GameObject tut3Panel;
    public GameObject tut3PlacementGlow;

    public GameObject tut4Panel;
    public GameObject tut4CellBg;
    public Transform tut4HeroCell;
    public Transform tut4HeroCellParent;

    public GameObject tut5Panel;
    public Transform tut5UpgradePanel;
    public Transform tut5UpgradePanelParent;

    public GameObject tut6Panel;

    public GameObject tut7Panel;

    public GameObject tut8Panel;

    public GameObject tut9Panel;

    //Leaderboards
    [Header("Leaderboards")]
    public float updateLeaderboardTimer = 60;
    public float updateTournLeaderboardTimer = 30;

    //Awake
    void Awake() {
        //Set Instance
        Instance = this;
    }

    //Start
    void Start() {
        // Initializes Unity Ads once. The later Advertisement.IsReady and Show calls need this to
        // have run.
        if (!Advertisement.isInitialized) { Advertisement.Initialize(gameId); }

        // On WebGL builds the daily play button is moved to its anchor's origin.
        if (Application.platform == RuntimePlatform.WebGLPlayer) { dailyPlayButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0); }
    }

    //Update Wave Text
    public void updateWavePanel() {
        // Normal play shows the wave number and the current wave HP. The challenge branch shows
        // the kill count and the challenge enemy HP, but both apply the same reductions.
        if (!isPlayingChallengeMap && !isLoadingChallengeMap) {
            waveNumText.text = "Wave " + GameManager.Instance.onWaveNum;
            double enemyHp = GameManager.Instance.baseEnemyHp;
            // Each aura level and artifact level takes 2% off, and the two factors multiply. For
            // example, base 1000 with auraLvl2 5 and artLvl5 5 gives 1000 × 0.9 × 0.9 = 810, shown
            // as "810 HP".
            enemyHp *= (1 - GameManager.Instance.auraLvl2 * 0.02f);
            enemyHp *= (1 - GameManager.Instance.artLvl5 * 0.02f);
            // Rounded before ToString("0") because convertNumberFormat works on the digit count of
            // a whole-number string.
            enemyHp = System.Math.Round(enemyHp, 0);
            waveHpText.text = convertNumberFormat(enemyHp.ToString("0")) + " HP";
        } else {
            waveNumText.text = EnemyManager.Instance.challengeKills.ToString("n0") + " Kills";
            double enemyHp = EnemyManager.Instance.challengeEnemyHp;
            enemyHp *= (1 - GameManager.Instance.auraLvl2 * 0.02f);
            enemyHp *= (1 - GameManager.Instance.artLvl5 * 0.02f);
            enemyHp = System.Math.Round(enemyHp, 0);
            waveHpText.text = convertNumberFormat(enemyHp.ToString("0")) + " HP";
        }
    }

    //P: Update Resource Panel
    public void updateResourcePanel() {
        // "n0" adds thousands separators for the current culture without shortening the number,
        // unlike convertNumberFormat.
        resGoldText.text = GameManager.Instance.resGold.ToString("n0");
        resGemsText.text = GameManager.Instance.resGems.ToString("n0");
        resBpsText.text = GameManager.Instance.resBps.ToString("n0");
    }

    //P: Boss Rush
    public void updateBossRushButton() {
        // maxBossRushWave is set on prestige or continue. Once the current wave reaches it, an
        // active rush ends here.
        int maxWave = GameManager.Instance.maxBossRushWave;
        if (bossRushActive && GameManager.Instance.onWaveNum >= maxWave) {
            bossRushActive = false;
        }
        if (!bossRushActive) {
            // N/A is shown both below highest wave 100 and when the current wave is already at or
            // past the cap. Ready needs a highest wave of 100 or more and a current wave below the
            // cap.
            if (GameManager.Instance.statHighestWave < 100) {
                bossRushText.text = "N/A";
                bossRushText.color = colorWhite;
                bossRushImage.color = colorWhiteFaded;
                bossRushImage1.color = colorWhiteFaded;
            } else if (GameManager.Instance.onWaveNum >= maxWave) {
                bossRushText.text = "N/A";
                bossRushText.color = colorWhite;
                bossRushImage.color = colorWhiteFaded;
                bossRushImage1.color = colorWhiteFaded;
            } else {
                bossRushText.text = "Ready!";
                bossRushText.color = colorYellow;
                bossRushImage.color = colorWhite;
                bossRushImage1.color = colorWhite;
            }
        } else {
            bossRushText.text = "Active";
            bossRushText.color = colorGreen;
            bossRushImage.color = colorWhite;
            bossRushImage1.color = colorWhite;
        }
    }

    //Defeat Panel - Restart Wave
    public void clickedRestartWaveNewPlayer() {
        // New-player defeat path: clears the board and asks for a new wave without changing
        // onWaveNum, map or towers.
        isWatchingAd = false;
        SoundManager.Instance.playPrestige();
        defeatNewPlayerPanel.SetActive(false);
        // The loop runs from the end so removing entry i leaves the lower indices still to visit
        // unchanged. Each GameObject is destroyed after its entry has left listCurrEnemies.
        for (int i = EnemyManager.Instance.listCurrEnemies.Count - 1; i >= 0; --i) {
            var currObj = EnemyManager.Instance.listCurrEnemies[i];
            var currGameObject = currObj.gameObject;
            EnemyManager.Instance.listCurrEnemies.Remove(currObj);
            Destroy(currGameObject);
        }
        GameManager.Instance.orcHordeActiveTime = 0;
        EnemyManager.Instance.orcsInPlay = 0;
        EnemyManager.Instance.needNewWave = true;
    }

    //Defeat Panel - Time Warp
    public void clickedTimeWarpButton() {
        // On non-WebGL platforms a ready rewarded ad is shown unless ads are skipped, and the
        // continue runs from HandleShowResult2. If no ad is ready, or ads are skipped, the
        // continue runs at once.
        if (Application.platform != RuntimePlatform.WebGLPlayer) {
            isWatchingAd = true;
            if (Advertisement.IsReady("rewardedVideo") && !GameManager.Instance.iapSkipAds) {
                var options = new ShowOptions { resultCallback = HandleShowResult2 };
                Advertisement.Show("rewardedVideo", options);
            } else {
                buttonDefeatContinue();
            }
        } else {
            int onWave = GameManager.Instance.onWaveNum;
            // WebGL charges gems instead of showing an ad: half the wave (integer division), by
            // tens, times 4, with a minimum of 4. For example, wave 95 gives waveWaste 47, then 47
            // / 10 = 4, so 16 gems; wave 30 gives 15, then 1, so the minimum of 4.
            int waveWaste = onWave / 2;
            int waveTeleport = onWave - waveWaste;
            int gemCost = waveWaste / 10 * 4;
            if (gemCost < 4) {
                gemCost = 4;
            }
            GameManager.Instance.resGems -= gemCost;
            updateResourcePanel();
            buttonDefeatContinue();
        }
    }

    /// <summary>
    /// Callback for the defeat ad. It logs an ad_watched event with AppsFlyer and continues without
    /// looking at the ShowResult value.
    /// </summary>
    void HandleShowResult2(ShowResult result) {
        Dictionary<string, string> inappAttributes = new Dictionary<string, string>();
        inappAttributes.Add("ad_provider", "UnityAds");
        AppsFlyer.trackRichEvent("ad_watched", inappAttributes);
        buttonDefeatContinue();
    }

    //P: Restart Menu - Admit Defeat
    public void buttonDefeatContinue() {
        // Starts the continue transition: the fade begins and Update calls doContinue 5 seconds
        // later. Input stays blocked meanwhile because isContinuing is a pause reason.
        isWatchingAd = false;
        SoundManager.Instance.playPrestige();
        defeatPanel.SetActive(false);
        prestigeWhiteBg.gameObject.SetActive(true);
        prestigeWhiteBg.canvasRenderer.SetAlpha(0);
        prestigeWhiteBg.CrossFadeAlpha(1, 4, false);
        isContinuing = true;
    }

    //->
    public int getMaxBossRushWave() {
        // Boss rush cap: half the current wave times 1 + 2% per auraLvl6 + 1–5% per card level,
        // truncated and then rounded down to a multiple of 5. For example, wave 137 with auraLvl6
        // 3 gives 68.5 × 1.06 = 72.61, then 72, then 70. Callers must run it before onWaveNum
        // changes.
        float num = GameManager.Instance.onWaveNum * 0.5f;
        float mult = 1;
        mult += GameManager.Instance.auraLvl6 * 0.02f;
        mult += GameManager.Instance.cardBossRushWave1 * 0.01f;
        mult += GameManager.Instance.cardBossRushWave2 * 0.02f;
        mult += GameManager.Instance.cardBossRushWave3 * 0.03f;
        mult += GameManager.Instance.cardBossRushWave4 * 0.04f;
        mult += GameManager.Instance.cardBossRushWave5 * 0.05f;
        num *= mult;
        int _num = (int)num;
        int mod5 = _num % 5;
        _num -= mod5;
        return _num;
    }

    //P: Restart Menu - Continue
    public void doContinue() {
        // Continue after defeat: the player goes back to wave − wave/2, which rounds the kept half
        // up. For example, wave 137 gives waveWaste 68 and waveTeleport 69.
        bossRushActive = false;
        // Computed from the wave at defeat, before onWaveNum is lowered below.
        GameManager.Instance.maxBossRushWave = getMaxBossRushWave();
        int waveWaste = GameManager.Instance.onWaveNum / 2;
        int waveTeleport = GameManager.Instance.onWaveNum - waveWaste;
        for (int i = EnemyManager.Instance.listCurrEnemies.Count - 1; i >= 0; --i) {
            var currObj = EnemyManager.Instance.listCurrEnemies[i];
            var currGameObject = currObj.gameObject;
            EnemyManager.Instance.listCurrEnemies.Remove(currObj);
            Destroy(currGameObject);
        }
        // Enemy HP is recomputed for the target wave before onWaveNum is updated, and
        // updateWavePanel then shows both.
        GameManager.Instance.baseEnemyHp = GameManager.Instance.calcNewEnemyHp(10, 1, waveTeleport);
        GameManager.Instance.onWaveNum = waveTeleport;
        updateWavePanel();
        GameManager.Instance.orcHordeActiveTime = 0;
        EnemyManager.Instance.orcsInPlay = 0;
        EnemyManager.Instance.needNewWave = true;
        // Has to run after onWaveNum changes, because Ready or N/A depends on the new wave
        // compared with the new cap.
        updateBossRushButton();

        isContinuing = false;
        prestigeWhiteBg.gameObject.SetActive(false);

        // Saves with the new wave already set, so a reload resumes at the continued wave.
        DataManager.Instance.saveData(true);
    }

    //P: Restart Menu - Restart
    public void buttonDefeatRestart(bool _keepTowers) {
        // Starts the prestige transition. The keepTowers choice is stored now because doPrestige
        // runs 5 seconds later from Update.
        SoundManager.Instance.playPrestige();
        keepTowers = _keepTowers;
        defeatPanel.SetActive(false);
        prestigeWhiteBg.gameObject.SetActive(true);
        prestigeWhiteBg.canvasRenderer.SetAlpha(0);
        prestigeWhiteBg.CrossFadeAlpha(1, 4, false);
        isPrestiging = true;
    }

    //->
    public void doPrestige() {
        //Destroy Enemies
        for (int i = EnemyManager.Instance.listCurrEnemies.Count - 1; i >= 0; --i) {
            var currObj = EnemyManager.Instance.listCurrEnemies[i];
            var currGameObject = currObj.gameObject;
            EnemyManager.Instance.listCurrEnemies.Remove(currObj);
            Destroy(currGameObject);
        }

        //Reset Wave
        bossRushActive = false;
        // Must come before onWaveNum is set to 1, since getMaxBossRushWave is based on the current
        // wave.
        GameManager.Instance.maxBossRushWave = getMaxBossRushWave();
        GameManager.Instance.baseEnemyHp = 10;
        GameManager.Instance.onWaveNum = 1;

        //Close Tower Menus
        TowerManager.Instance.upgradeTowerMenu.SetActive(false);
        TowerManager.Instance.activePlacement = null;
        TowerManager.Instance.activeTower = null;

        //Disable Range Circle
        TowerManager.Instance.updateRangeCircle();

        //Add to Prestige Stat
        GameManager.Instance.statPrestiges++;
        GameManager.Instance.statCurrRunTime = 0;

        //Reset Towers
        for (int i = 0; i < TowerManager.Instance.listTowerPlacements.Count; i++) {
            TowerManager.Instance.listTowerPlacements[i].thisTower = null;
            TowerManager.Instance.listTowerPlacements[i].updatePlacementObject();
        }

        //Move Camera
        listMaps[GameManager.Instance.onMapNum].SetActive(false);
        GameManager.Instance.onMapNum++;
        if (GameManager.Instance.onMapNum >= listMaps.Count) {
            GameManager.Instance.onMapNum = 0;
        }
        listMaps[GameManager.Instance.onMapNum].SetActive(true);

        // Each index from 0 to 4 pairs a placement list with a fixed camera position. The
        // placement list must be swapped before towers are re-seated, since the seating uses it.
        if (GameManager.Instance.onMapNum == 0) {
            TowerManager.Instance.listTowerPlacements = TowerManager.Instance.listPlacementsDungeon;
            mainCamera.transform.position = new Vector3(0, 20, 3);
        } else if (GameManager.Instance.onMapNum == 1) {
            TowerManager.Instance.listTowerPlacements = TowerManager.Instance.listPlacementsIslands;
            mainCamera.transform.position = new Vector3(-9, 20, 3);
        } else if (GameManager.Instance.onMapNum == 2) {
            TowerManager.Instance.listTowerPlacements = TowerManager.Instance.listPlacementsTemple;
            mainCamera.transform.position = new Vector3(-5, 20, 3);
        } else if (GameManager.Instance.onMapNum == 3) {
            TowerManager.Instance.listTowerPlacements = TowerManager.Instance.listPlacementsUndead;
            mainCamera.transform.position = new Vector3(-1, 20, 4);
        } else if (GameManager.Instance.onMapNum == 4) {
            TowerManager.Instance.listTowerPlacements = TowerManager.Instance.listPlacementsDesert;
            mainCamera.transform.position = new Vector3(-4, 20, -2);
        }

        // Removing towers: every placement is emptied, each tower gets onPlaceNum 0 (not placed)
        // and is parked at (0, 65, 0), and the active count goes to zero.
        if (!keepTowers) {
            for (int i = 0; i < TowerManager.Instance.listTowerPlacements.Count; i++) {
                TowerManager.Instance.listTowerPlacements[i].thisTower = null;
                TowerManager.Instance.listTowerPlacements[i].updatePlacementObject();
            }
            for (int i = 0; i < TowerManager.Instance.listTowers.Count; ++i) {
                TowerManager.Instance.listTowers[i].onPlaceNum = 0;
                TowerManager.Instance.listTowers[i].transform.position = new Vector3(0, 65, 0);
            }
            TowerManager.Instance.numActiveTowers = 0;
        } else {
            // Keeping towers: onPlaceNum is a 1-based slot number, so a tower with onPlaceNum 3
            // moves to listTowerPlacements[2] on the new map. A tower whose slot number exceeds
            // the new list's size would index out of range.
            for (int i = 0; i < TowerManager.Instance.listTowers.Count; ++i) {
                Tower currTower = TowerManager.Instance.listTowers[i];
                if (currTower.onPlaceNum > 0) {
                    currTower.transform.position = TowerManager.Instance.listTowerPlacements[(currTower.onPlaceNum - 1)].gameObject.transform.position;
                    TowerManager.Instance.listTowerPlacements[(currTower.onPlaceNum - 1)].thisTower = currTower;
                    TowerManager.Instance.listTowerPlacements[(currTower.onPlaceNum - 1)].updatePlacementObject();
                }
            }
        }

        //Update
        updateWavePanel();
        GameManager.Instance.orcHordeActiveTime = 0;
        EnemyManager.Instance.orcsInPlay = 0;
        updateBossRushButton();

        isPrestiging = false;
        prestigeWhiteBg.gameObject.SetActive(false);

        // needNewWave is set last, just before saving, so the next wave is requested only once the
        // board is fully rebuilt.
        EnemyManager.Instance.needNewWave = true;
        DataManager.Instance.saveData(true);
    }

    //Menu Button - Open Main Menu
    public void openMainMenu() {
        // At tutorial step 3 the menu cannot open, which keeps the player on the map to build a
        // tower. At step 1, opening the menu advances the tutorial to step 2.
        if (DataManager.Instance.onTutNum == 3) { return; }
        mainMenu.SetActive(true);
        if (DataManager.Instance.onTutNum == 1) {
            DataManager.Instance.onTutNum = 2;
            doTutorial();
        }
    }

    //P: Main Menu - Main Buttons
    public void clickedMenuHeaderButton(GameObject thisButton) {
        // Activates the panel whose button matches and deactivates all the others. If thisButton
        // is not in mainMenuButtons, every panel closes and the icon and title stay as they were.
        for (int i = 0; i < mainMenuButtons.Count; i++) {
            if (mainMenuButtons[i] == thisButton) {
                //Open Panel
                mainMenuPanels[i].SetActive(true);

                //Update Button BG
                mainMenuButtonSelectedBg.transform.position = thisButton.transform.position;

                //Update Icons and Titles
                mainMenuIcon.sprite = mainMenuIcons[i];
                mainMenuTitle.text = mainMenuTitles[i];

            } else {
                //Close Panel
                mainMenuPanels[i].SetActive(false);
            }
        }
    }

    //P: Main Menu - Hero Panel Unlock/View Buttons
    public void clickedHeroPanelButton(int _buttonNum) {
        // 0 selects the unlock tab and any other value the view tab. The highlight moves to the
        // button's local position, 2 units higher, and the selected label turns green.
        if (_buttonNum == 0) {
            heroButtonSelectBg.transform.localPosition = new Vector2(heroButtonUnlock.transform.localPosition.x, (heroButtonUnlock.transform.localPosition.y + 2));
            heroButtonUnlockText.color = colorGreen;
            heroButtonViewText.color = colorWhite;
            heroUnlockPanel.SetActive(true);
            heroViewPanel.SetActive(false);
        } else {
            heroButtonSelectBg.transform.localPosition = new Vector2((heroButtonView.transform.localPosition.x), (heroButtonView.transform.localPosition.y + 2));
            heroButtonUnlockText.color = colorWhite;
            heroButtonViewText.color = colorGreen;
            heroUnlockPanel.SetActive(false);
            heroViewPanel.SetActive(true);
        }
    }

    //P: Main Menu - Research Panel Research/Runestones/Tree Buttons
    public void clickedResearchPanelButton(int _buttonNum) {
        // Three-way tab switch: 0 is research, 1 is runestones, and any other value is tree. Only
        // one panel stays active.
        if (_buttonNum == 0) {
            researchSelectBg.transform.localPosition = new Vector2(researchButton.transform.localPosition.x, (researchButton.transform.localPosition.y + 2));
            researchButtonText.color = colorGreen;
            runestonesButtonText.color = colorWhite;
            treeButtonText.color = colorWhite;
            researchPanel.SetActive(true);
            runestonesPanel.SetActive(false);
            treePanel.SetActive(false);
        } else if (_buttonNum == 1) {
            researchSelectBg.transform.localPosition = new Vector2(runestonesButton.transform.localPosition.x, (runestonesButton.transform.localPosition.y + 2));
            researchButtonText.color = colorWhite;
            runestonesButtonText.color = colorGreen;
            treeButtonText.color = colorWhite;
            researchPanel.SetActive(false);
            runestonesPanel.SetActive(true);
            treePanel.SetActive(false);
        } else {
            researchSelectBg.transform.localPosition = new Vector2(treeButton.transform.localPosition.x, (treeButton.transform.localPosition.y + 2));
            researchButtonText.color = colorWhite;
            runestonesButtonText.color = colorWhite;
            treeButtonText.color = colorGreen;
            researchPanel.SetActive(false);
            runestonesPanel.SetActive(false);
            treePanel.SetActive(true);
        }
    }

    //P: Main Menu - Collection Panel Artifact/Cards Buttons
    public void clickedCollectionsPanelButton(int _buttonNum) {
        // Two-way tab switch: 0 is artifacts, and any other value is cards.
        if (_buttonNum == 0) {
            collectionsSelectBg.transform.localPosition = new Vector2(artifactsButton.transform.localPosition.x, (artifactsButton.transform.localPosition.y + 2));
            artifactsButtonText.color = colorGreen;
            cardsButtonText.color = colorWhite;
            artifactsPanel.SetActive(true);
            cardsPanel.SetActive(false);
        } else {
            collectionsSelectBg.transform.localPosition = new Vector2(cardsButton.transform.localPosition.x, (cardsButton.transform.localPosition.y + 2));
            artifactsButtonText.color = colorWhite;
            cardsButtonText.color = colorGreen;
            artifactsPanel.SetActive(false);
            cardsPanel.SetActive(true);
        }
    }

    //P: Main Menu - Challenges Panel Achieve/Missions Buttons
    public void clickedChallengesPanelButton(int _buttonNum) {
        // Two-way tab switch: 0 is achievements, and any other value is missions.
        if (_buttonNum == 0) {
            challengesButtonSelectBg.transform.localPosition = new Vector2(achievementsButton.transform.localPosition.x, (achievementsButton.transform.localPosition.y + 2));
            achievementsButtonText.color = colorGreen;
            missionsButtonText.color = colorWhite;
            achievementsPanel.SetActive(true);
            missionsPanel.SetActive(false);
        } else {
            challengesButtonSelectBg.transform.localPosition = new Vector2(missionsButton.transform.localPosition.x, (missionsButton.transform.localPosition.y + 2));
            achievementsButtonText.color = colorWhite;
            missionsButtonText.color = colorGreen;
            achievementsPanel.SetActive(false);
            missionsPanel.SetActive(true);
        }
    }

    //P: Main Menu - Settings Panel Buttons
    public void clickedSettingsPanelButton(int _buttonNum) {
        // Three-way tab switch: 0 is settings, 1 is FAQ, and any other value is the change log.
        if (_buttonNum == 0) {
            settingsButtonSelectBg.transform.localPosition = new Vector2(settingsButton.transform.localPosition.x, (settingsButton.transform.localPosition.y + 2));
            settingsButtonText.color = colorGreen;
            faqButtonText.color = colorWhite;
            changeLogButtonText.color = colorWhite;
            settingsPanel.SetActive(true);
            faqPanel.SetActive(false);
            changeLogPanel.SetActive(false);
        } else if (_buttonNum == 1) {
            settingsButtonSelectBg.transform.localPosition = new Vector2(faqButton.transform.localPosition.x, (faqButton.transform.localPosition.y + 2));
            settingsButtonText.color = colorWhite;
            faqButtonText.color = colorGreen;
            changeLogButtonText.color = colorWhite;
            settingsPanel.SetActive(false);
            faqPanel.SetActive(true);
            changeLogPanel.SetActive(false);
        } else {
            settingsButtonSelectBg.transform.localPosition = new Vector2(changeLogButton.transform.localPosition.x, (changeLogButton.transform.localPosition.y + 2));
            settingsButtonText.color = colorWhite;
            faqButtonText.color = colorWhite;
            changeLogButtonText.color = colorGreen;
            settingsPanel.SetActive(false);
            faqPanel.SetActive(false);
            changeLogPanel.SetActive(true);
        }
    }

    //P: Update Skill Buttons
    public void updateSkillPanel() {
        // For each of the four slots, the equipped skill number picks its sprite. An empty slot
        // (0) is enabled, dimmed and shows the equip prompt with its cooldown visuals hidden, so
        // clicking it leads to useSkill's research shortcut. A filled slot only gets a white icon,
        // and its cooldown visuals are left as they are.
        int useSkillNum1 = GameManager.Instance.useSkillNum1;
        skillIcon1.sprite = listSkillSprites[useSkillNum1];
        if (useSkillNum1 > 0) {
            skillIcon1.color = colorWhite;
            skillEquipText1.SetActive(false);
        } else {
            skillButton1.enabled = true;
            skillIcon1.color = colorGreyVeryDarkFaded;
            skillEquipText1.SetActive(true);
            skillTimeText1.gameObject.SetActive(false);
            skillFillGrey1.gameObject.SetActive(false);
            skillFillYellow1.gameObject.SetActive(false);
        }

        int useSkillNum2 = GameManager.Instance.useSkillNum2;
        skillIcon2.sprite = listSkillSprites[useSkillNum2];
        if (useSkillNum2 > 0) {
            skillIcon2.color = colorWhite;
            skillEquipText2.SetActive(false);
        } else {
            skillButton2.enabled = true;
            skillIcon2.color = colorGreyVeryDarkFaded;
            skillEquipText2.SetActive(true);
            skillTimeText2.gameObject.SetActive(false);
            skillFillGrey2.gameObject.SetActive(false);
            skillFillYellow2.gameObject.SetActive(false);
        }

        int useSkillNum3 = GameManager.Instance.useSkillNum3;
        skillIcon3.sprite = listSkillSprites[useSkillNum3];
        if (useSkillNum3 > 0) {
            skillIcon3.color = colorWhite;
            skillEquipText3.SetActive(false);
        } else {
            skillButton3.enabled = true;
            skillIcon3.color = colorGreyVeryDarkFaded;
            skillEquipText3.SetActive(true);
            skillTimeText3.gameObject.SetActive(false);
            skillFillGrey3.gameObject.SetActive(false);
            skillFillYellow3.gameObject.SetActive(false);
        }

        int useSkillNum4 = GameManager.Instance.useSkillNum4;
        skillIcon4.sprite = listSkillSprites[useSkillNum4];
        if (useSkillNum4 > 0) {
            skillIcon4.color = colorWhite;
            skillEquipText4.SetActive(false);
        } else {
            skillButton4.enabled = true;
            skillIcon4.color = colorGreyVeryDarkFaded;
            skillEquipText4.SetActive(true);
            skillTimeText4.gameObject.SetActive(false);
            skillFillGrey4.gameObject.SetActive(false);
            skillFillYellow4.gameObject.SetActive(false);
        }
    }

    //P: Use Skill
    public void useSkill(int skillNum) {
        //Get Skill Num
        int sNum = 0;
        if (skillNum == 1) {
            sNum = GameManager.Instance.useSkillNum1;
        } else if (skillNum == 2) {
            sNum = GameManager.Instance.useSkillNum2;
        } else if (skillNum == 3) {
            sNum = GameManager.Instance.useSkillNum3;
        } else if (skillNum == 4) {
            sNum = GameManager.Instance.useSkillNum4;
        }

        //Open Player Research Panel
        if (sNum == 0) {
            //Main Menu
            openMainMenu();
            // Empty slot: opens the menu, switches to the research header and tab, and scrolls the
            // research list to y 575. openMainMenu returns early at tutorial step 3, but these
            // three calls still run.
            clickedMenuHeaderButton(resMainButton);
            clickedResearchPanelButton(0);
            resMenuContent.anchoredPosition = new Vector2(resMenuContent.anchoredPosition.x, 575);
            return;
        }

        //Use Skill
        if (sNum == 1) {
            useSkillRainOfFire();
        } else if (sNum == 2) {
            useSkillPowerAura();
        } else if (sNum == 3) {
            useSkillDeathAwaits();
        } else if (sNum == 4) {
            useSkillFrenzyAura();
        } else if (sNum == 5) {
            useSkillFreeze();
        } else if (sNum == 6) {
            useSkillRainOfFire2();
        } else if (sNum == 7) {
            useSkillProsper();
        } else if (sNum == 8) {
            useSkillDeadlyStrikes();
        }

        //Mission Check
        if (GameManager.Instance.m7Num == 5) {
            GameManager.Instance.m7CurrVal++;
        } else if (GameManager.Instance.m8Num == 5) {
            GameManager.Instance.m8CurrVal++;
        } else if (GameManager.Instance.m9Num == 5) {
            GameManager.Instance.m9CurrVal++;
        }

        GameManager.Instance.statPowerSpellsUsed++;
        GameManager.Instance.checkMissionCompletion();
    }

    //P: Use Skill 1
    public void useSkillRainOfFire() {
        // Rain of fire: sets the active and cooldown timers, plays the particles, and hits every
        // enemy in the game area for a level-based amount. At level L the damage is L × L × (150 +
        // (L − 1) × 25). For example, level 3 gives 9 × 200 = 1800, and level 1 gives 150.
        SoundManager.Instance.playRainOfFire();
        GameManager.Instance.skillActive1 = GameManager.Instance.getMaxSkillActiveTime(1);
        GameManager.Instance.skillCooldown1 = GameManager.Instance.getMaxSkillCooldownTime(1);

        //Effect
        for (int i = 0; i < particlesRainOfFire.Count; i++) {
            particlesRainOfFire[i].SetActive(true);
        }

        int resLvlSkill1 = GameManager.Instance.resLvlSkill1;
        int skillLvlBump = (resLvlSkill1 - 1) * 25;
        double dmg = resLvlSkill1 * resLvlSkill1 * (150 + skillLvlBump);
        // Walking backward keeps the remaining indices valid if takeDamage takes a killed enemy
        // out of listCurrEnemies.
        for (int i = EnemyManager.Instance.listCurrEnemies.Count - 1; i >= 0; i--) {
            Enemy enemy = EnemyManager.Instance.listCurrEnemies[i];
            if (enemy.isInGameArea) {
                // The shield is reset and the armor zeroed before damage is dealt, so the full
                // amount goes to HP. Rain of fire 2 strips them the same way.
                if (enemy.shieldType > 0) {
                    enemy.shieldObject.initObject();
                    enemy.shieldType = 0;
                }
                if (enemy.armorHp > 0) {
                    enemy.armorHp = 0;
                }
                enemy.takeDamage(dmg, false, null, false, true);
            }
        }
    }

    //P: Use Skill 2
    public void useSkillPowerAura() {
        // Only starts the timers. The boost itself depends on other code reading skillActive2, as
        // does each timer-only skill below.
        SoundManager.Instance.playPowerAura();
        GameManager.Instance.skillActive2 = GameManager.Instance.getMaxSkillActiveTime(2);
        GameManager.Instance.skillCooldown2 = GameManager.Instance.getMaxSkillCooldownTime(2);
    }

    //P: Use Skill 3
    public void useSkillDeathAwaits() {
        SoundManager.Instance.playDeathAwaits();
        GameManager.Instance.skillActive3 = GameManager.Instance.getMaxSkillActiveTime(3);
        GameManager.Instance.skillCooldown3 = GameManager.Instance.getMaxSkillCooldownTime(3);

        //Effect
        for (int i = 0; i < particlesDeathAwaits.Count; i++) {
            particlesDeathAwaits[i].SetActive(true);
        }

        for (int i = EnemyManager.Instance.listCurrEnemies.Count - 1; i >= 0; i--) {
            if (EnemyManager.Instance.listCurrEnemies[i].isInGameArea) {
                Enemy enemy = EnemyManager.Instance.listCurrEnemies[i];
                // Death awaits takes 5% per skill level of each enemy's current HP, halved for
                // mini-bosses, bosses, chest mimics, epic and bounty bosses. For example, level 4
                // is 20%, so an enemy at 50,000 HP takes 10,000, and a boss at the same HP takes
                // 5,000.
                float percent = GameManager.Instance.resLvlSkill3 * 5;
                if (enemy.isMiniBoss || enemy.isBoss || enemy.isChestMimic || enemy.isEpicBoss || enemy.isBountyBoss) {
                    percent *= 0.5f;
                }
                double dmg = percent * 0.01f;
                dmg *= enemy.currHp;
                dmg = System.Math.Round(dmg, 0);
                enemy.takeDamage(dmg, false, null, false, true);
            }
        }
    }

    //P: Use Skill 4
    public void useSkillFrenzyAura() {
        SoundManager.Instance.playFrenzyAura();
        GameManager.Instance.skillActive4 = GameManager.Instance.getMaxSkillActiveTime(4);
        GameManager.Instance.skillCooldown4 = GameManager.Instance.getMaxSkillCooldownTime(4);
    }

    //P: Use Skill 5
    public void useSkillFreeze() {
        SoundManager.Instance.playFreeze();
        GameManager.Instance.skillActive5 = GameManager.Instance.getMaxSkillActiveTime(5);
        GameManager.Instance.skillCooldown5 = GameManager.Instance.getMaxSkillCooldownTime(5);

        // Freeze lasts 3 seconds plus 0.25 per level above 1. Level 5 gives 4 seconds. At level 0
        // the extra would be −0.25, so it is clamped to 0 and the freeze lasts 3 seconds.
        float dur = GameManager.Instance.resLvlSkill5 - 1;
        dur *= 0.25f;
        if (dur < 0) { dur = 0; }

        float durA = 3 + dur;
        // Runs forward, unlike the damage skills, because applyFreeze is not expected to remove
        // list entries.
        for (int i = 0; i < EnemyManager.Instance.listCurrEnemies.Count; i++) {
            if (EnemyManager.Instance.listCurrEnemies[i].isInGameArea) {
                EnemyManager.Instance.listCurrEnemies[i].applyFreeze(durA);
            }
        }
    }

    //P: Use Skill 6
    public void useSkillRainOfFire2() {
        SoundManager.Instance.playRainOfFire();
        GameManager.Instance.skillActive6 = GameManager.Instance.getMaxSkillActiveTime(6);
        GameManager.Instance.skillCooldown6 = GameManager.Instance.getMaxSkillCooldownTime(6);

        //Effect
        for (int i = 0; i < particlesRainOfFire.Count; i++) {
            particlesRainOfFire[i].SetActive(true);
        }

        // Rain of fire 2 deals the summed DPS of placed non-exotic towers times the skill level.
        // For example, towers at 400 and 600 DPS with level 3 deal 3000 to each enemy in the game
        // area.
        double dps = 0;
        for (int i = 0; i < TowerManager.Instance.listTowers.Count; i++) {
            Tower currTower = TowerManager.Instance.listTowers[i];
            if (currTower.onPlaceNum > 0 && !currTower.subClass.isExoticTower) {
                dps += currTower.getDps(true, false, false);
            }
        }
        dps *= GameManager.Instance.resLvlSkill6;

        for (int i = EnemyManager.Instance.listCurrEnemies.Count - 1; i >= 0; i--) {
            Enemy enemy = EnemyManager.Instance.listCurrEnemies[i];
            if (enemy.isInGameArea) {
                if (enemy.shieldType > 0) {
                    enemy.shieldObject.initObject();
                    enemy.shieldType = 0;
                }
                if (enemy.armorHp > 0) {
                    enemy.armorHp = 0;
                }
                enemy.takeDamage(dps, false, null, false, true);
            }
        }
    }

    //P: Use Skill 7
    public void useSkillProsper() {
        // Prosper has no effect of its own here, only timers, and it plays the frenzy aura sound.
        // Deadly strikes below plays the power aura sound.
        SoundManager.Instance.playFrenzyAura();
        GameManager.Instance.skillActive7 = GameManager.Instance.getMaxSkillActiveTime(7);
        GameManager.Instance.skillCooldown7 = GameManager.Instance.getMaxSkillCooldownTime(7);
    }

    //P: Use Skill 8
    public void useSkillDeadlyStrikes() {
        SoundManager.Instance.playPowerAura();
        GameManager.Instance.skillActive8 = GameManager.Instance.getMaxSkillActiveTime(8);
        GameManager.Instance.skillCooldown8 = GameManager.Instance.getMaxSkillCooldownTime(8);
    }

    //P: Sales - Pack Info Button
    public void heroPackInfoButton(Tower _thisTower) {
        // The tower is assigned before the info menu is activated, so the menu has its tower by
        // the time it shows. clickedTowerInfoButton does the same.
        TowerManager.Instance.infoTowerMenu.GetComponent<TowerInfoMenu>().thisTower = _thisTower;
        TowerManager.Instance.infoTowerMenu.SetActive(true);
    }

    //P: Offline Gold
    public void doOfflineGold(int _seconds) {
        // Offline gold: a per-minute rate from the highest-wave tier, doubled for each of 2x gold,
        // 2x speed, highest wave 600+ and highest wave 2500+, scaled by offline-gold cards, then
        // multiplied by the minutes away. Without the offline perk the minutes are capped at 240.
        // For example, 10,000 s is 166 minutes; at highest wave 620 the rate is 50, doubled to
        // 100, doubled again by 2x gold to 200, so 33,200 gold.
        saveOfflineTimeAmt = _seconds;
        int minutes = _seconds / 60;
        int goldPerMin = 0;
        int highWave = GameManager.Instance.statHighestWave;
        if (highWave >= 2500) {
            goldPerMin = 250;
        } else if (highWave >= 2000) {
            goldPerMin = 200;
        } else if (highWave >= 1500) {
            goldPerMin = 150;
        } else if (highWave >= 1000) {
            goldPerMin = 100;
        } else if (highWave >= 750) {
            goldPerMin = 75;
        } else if (highWave >= 500) {
            goldPerMin = 50;
        } else if (highWave >= 300) {
            goldPerMin = 40;
        } else if (highWave >= 150) {
            goldPerMin = 30;
        } else if (highWave >= 100) {
            goldPerMin = 20;
        } else if (highWave >= 50) {
            goldPerMin = 15;
        } else {
            goldPerMin = 10;
        }

        // These doublings stack with the tier table, so highest wave 2500 or more already has a
        // base of 250 and then doubles twice from waves alone.
        if (GameManager.Instance.iap2xGoldDrop) { goldPerMin *= 2; }
        if (GameManager.Instance.iap2xGameSpeed) { goldPerMin *= 2; }
        if (GameManager.Instance.statHighestWave >= 600) { goldPerMin *= 2; }
        if (GameManager.Instance.statHighestWave >= 2500) { goldPerMin *= 2; }

        float goldMult = 1;
        goldMult += GameManager.Instance.cardOfflineGold1 * 0.05f;
        goldMult += GameManager.Instance.cardOfflineGold2 * 0.10f;
        goldMult += GameManager.Instance.cardOfflineGold3 * 0.15f;
        goldMult += GameManager.Instance.cardOfflineGold4 * 0.20f;
        goldMult += GameManager.Instance.cardOfflineGold5 * 0.25f;
        // Card bonuses add to a single multiplier, and the rate is truncated to whole gold. For
        // example, a rate of 100 with cardOfflineGold2 at 1 gives 1.10, so 110.
        float fGoldPerMin = goldPerMin * goldMult;
        goldPerMin = (int)fGoldPerMin;

        // Only the gold is capped. The time text below uses the full seconds away.
        int maxMinutes = minutes;
        if (!GameManager.Instance.iapOfflineGold) {
            if (minutes > 240) {
                maxMinutes = 240;
            }
        }

        // The time is shown as days, hours and minutes of the full absence. Seconds left over
        // after the last whole minute are ignored both here and in the gold.
        System.TimeSpan t = System.TimeSpan.FromSeconds(saveOfflineTimeAmt);
        offGoldNoIapTimeText.text = string.Format("{0:D1}d {1:D1}h {2:D1}m", t.Days, t.Hours, t.Minutes);
        offGoldYesIapTimeText.text = offGoldNoIapTimeText.text;

        saveOfflineGoldAmt = goldPerMin * maxMinutes;
        offGoldNoIapGoldText.text = "+" + convertNumberFormat(saveOfflineGoldAmt.ToString("0")) + " Gold";
        offGoldYesIapGoldText.text = offGoldNoIapGoldText.text;

        // The lost amount is the minutes past 240 times the final rate. The text is set even when
        // the perk is owned, but only the no-perk panel shows it.
        if (minutes > 240) {
            int amountLost = minutes - 240;
            int goldLost = amountLost * goldPerMin;
            offGoldNoIapDescText.text = "* Without the Offline Gold Perk, you are limited to collecting a maximum of 4 hours worth of offline progress, and are missing out on an extra <color=blue>+" + convertNumberFormat(goldLost.ToString("0")) + "</color> gold!";
        } else {
            offGoldNoIapDescText.text = "* Without the Offline Gold Perk, you are limited to collecting a maximum of 4 hours worth of offline progress.";
        }

        // WebGL adds the purchase button to the no-perk panel.
        if (Application.platform == RuntimePlatform.WebGLPlayer) {
            offGoldNoIapKongButton.SetActive(true);
        }
        // Exactly one of the two panels is shown, depending on whether the offline perk is owned.
        if (!GameManager.Instance.iapOfflineGold) {
            offGoldNoIap.SetActive(true);
            offGoldYesIap.SetActive(false);
        } else {
            offGoldNoIap.SetActive(false);
            offGoldYesIap.SetActive(true);
        }
    }

    //Offline - Collect Button
    public void clickedOfflineCollectButton() {
        // Pays the amount worked out in doOfflineGold into both the balance and the lifetime
        // statistic, then hides both panels.
        GameManager.Instance.resGold += saveOfflineGoldAmt;
        updateResourcePanel();
        GameManager.Instance.statGoldEarned += saveOfflineGoldAmt;
        offGoldNoIap.SetActive(false);
        offGoldYesIap.SetActive(false);
    }

    //P: Open Video Ad Panel
    public void clickedVideoAdButton() {
        // Opening the offer rolls a reward and restarts the countdown to the next offer. Players
        // who have spent 10 or more, or who skip ads, wait 300 seconds instead of 180.
        if (DataManager.Instance.onTutNum == 3) { return; }
        videoAdButton.SetActive(false);
        videoAdPanel.SetActive(true);

        //Set Next Ad Time
        if (GameManager.Instance.statMoneySpent >= 10 || GameManager.Instance.iapSkipAds) {
            videoAdTimer = 300;
        } else {
            videoAdTimer = 180;
        }

        //Randomize Reward
        int maxRewards = 5;
        if (!GameManager.Instance.iap2xGameSpeed) {
            maxRewards = 6;
        }
        videoAdRewardNum = UnityEngine.Random.Range(0, maxRewards);

        Sprite rewardSprite = null;
        string rewardString = string.Empty;
        if (videoAdRewardNum == 0) {
            rewardSprite = dmgSprite;
            videoAdRewardAmt = 120;
            if (GameManager.Instance.iap2xAdRewards) {
                videoAdRewardAmt *= 2;
            }
            rewardString = "2x damage\nfor " + videoAdRewardAmt + " seconds";
        } else if (videoAdRewardNum == 1) {
            rewardSprite = goldSprite;
            videoAdRewardAmt = 120;
            if (GameManager.Instance.iap2xAdRewards) {
                videoAdRewardAmt *= 2;
            }
            rewardString = "2x gold drop\nfor " + videoAdRewardAmt + " seconds";
        } else if (videoAdRewardNum == 2) {
            rewardSprite = goldSprite;
            // Gold reward: highest wave × 4, clamped to between 250 and 5000, then doubled for
            // each owned bonus and wave threshold. For example, wave 700 gives 2800, which becomes
            // 5600 with 2x ad rewards and 11,200 once past 500.
            videoAdRewardAmt = GameManager.Instance.statHighestWave * 4;
            if (videoAdRewardAmt < 250) {
                videoAdRewardAmt = 250;
            }
            else if (videoAdRewardAmt > 5000) {
                videoAdRewardAmt = 5000;
            }
            if (GameManager.Instance.iap2xAdRewards) {
                videoAdRewardAmt *= 2;
            }
            if (GameManager.Instance.iap2xGoldDrop) {
                videoAdRewardAmt *= 2;
            }
            if (GameManager.Instance.iap2xGameSpeed) {
                videoAdRewardAmt *= 2;
            }
            if (GameManager.Instance.statHighestWave >= 500) {
                videoAdRewardAmt *= 2;
            }
            if (GameManager.Instance.statHighestWave >= 1000) {
                videoAdRewardAmt *= 2;
            }
            if (GameManager.Instance.statHighestWave >= 2500) {
                videoAdRewardAmt *= 2;
            }
            rewardString = "+" + convertNumberFormat(videoAdRewardAmt.ToString("0")) + " gold";
        } else if (videoAdRewardNum == 3) {
            rewardSprite = bpSprite;
            // Blueprint reward: base 10, doubled for each owned bonus and for waves 500+ and
            // 1000+, then tripled at 2500+. For example, 2x ad rewards with highest wave 1200
            // gives 10 × 2 × 2 × 2 = 80.
            videoAdRewardAmt = 10;
            if (GameManager.Instance.iap2xAdRewards) {
                videoAdRewardAmt *= 2;
            }
            if (GameManager.Instance.iap2xGameSpeed) {
                videoAdRewardAmt *= 2;
            }
            if (GameManager.Instance.statHighestWave >= 500) {
                videoAdRewardAmt *= 2;
            }
            if (GameManager.Instance.statHighestWave >= 1000) {
                videoAdRewardAmt *= 2;
            }
            if (GameManager.Instance.statHighestWave >= 2500) {
                videoAdRewardAmt *= 3;
            }
            rewardString = "+" + videoAdRewardAmt + " blueprints";
        } else if (videoAdRewardNum == 4) {
            // Gems use the same table as blueprints.
            rewardSprite = gemSprite;
            videoAdRewardAmt = 10;
            if (GameManager.Instance.iap2xAdRewards) {
                videoAdRewardAmt *= 2;
            }
            if (GameManager.Instance.iap2xGameSpeed) {
                videoAdRewardAmt *= 2;
            }
            if (GameManager.Instance.statHighestWave >= 500) {
                videoAdRewardAmt *= 2;
            }
            if (GameManager.Instance.statHighestWave >= 1000) {
                videoAdRewardAmt *= 2;
            }
            if (GameManager.Instance.statHighestWave >= 2500) {
                videoAdRewardAmt *= 3;
            }
            rewardString = "+" + videoAdRewardAmt + " gems";
        } else if (videoAdRewardNum == 5) {
            rewardSprite = speedSprite;
            videoAdRewardAmt = 120;
            if (GameManager.Instance.iap2xAdRewards) {
                videoAdRewardAmt *= 2;
            }
            rewardString = "2x game speed\nfor " + videoAdRewardAmt + " seconds";
        }
        videoAdIcon1.sprite = rewardSprite;
        videoAdIcon2.sprite = rewardSprite;
        videoAdIcon3.sprite = rewardSprite;
        videoAdIcon4.sprite = rewardSprite;
        videoAdRewardText.text = rewardString;

        //Update Panel
        if (!GameManager.Instance.iapSkipAds) {
            videoAdExitButton.SetActive(true);
            videoAdDesc.text = "Watch a short 15-30 second video ad for this awesome reward?";
            videoAdWatchButton.SetActive(true);
            videoAdCollectButton.SetActive(false);

            //Ad Milestone
            int adCheck = GameManager.Instance.adsWatched % 5;
            adMilestoneNo.SetActive(true);
            adMilestoneYes.SetActive(false);
            adMilestoneNoProgressText.text = adCheck + " / 5 ads";
            adMilestoneNoSlider.value = adCheck / 5f;
        } else {
            videoAdExitButton.SetActive(false);
            videoAdDesc.text = "Enjoy your reward!";
            videoAdWatchButton.SetActive(false);
            videoAdCollectButton.SetActive(true);

            //Ad Milestone
            GameManager.Instance.adsWatched++;
            int adCheck = GameManager.Instance.adsWatched % 5;
            if (adCheck == 0) {
                GameManager.Instance.adMilestones++;
                adMilestoneNo.SetActive(false);
                adMilestoneYes.SetActive(true);
            } else {
                adMilestoneNo.SetActive(true);
                adMilestoneYes.SetActive(false);
                adMilestoneNoProgressText.text = adCheck + " / 5 ads";
                adMilestoneNoSlider.value = adCheck / 5f;
            }
        }
        // Each milestone is shown as +10% damage, so 3 milestones read "+30% Dmg".
        int totalBonus = GameManager.Instance.adMilestones * 10;
        videoAdTotalBonusText.text = "Current Total Bonus: <color=blue>+" + totalBonus.ToString("n0") + "% Dmg</color>";
    }

    //Video Ad - Watch Ad Button
    public void clickedWatchAdButton() {
        // Pauses the game while the ad plays. If no ad is ready, nothing happens.
        if (Advertisement.IsReady("rewardedVideo")) {
            isWatchingAd = true;
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    //P: Handle Ad Callback
    void HandleShowResult(ShowResult result) {
        Dictionary<string, string> inappAttributes = new Dictionary<string, string>();
        inappAttributes.Add("ad_provider", "UnityAds");
        AppsFlyer.trackRichEvent("ad_watched", inappAttributes);
        isWatchingAd = false;
        if (result != ShowResult.Finished) {
            return;
        }
        videoAdExitButton.SetActive(false);
        videoAdDesc.text = "Enjoy your reward!";
        videoAdWatchButton.SetActive(false);
        videoAdCollectButton.SetActive(true);

        //Ad Milestone
        GameManager.Instance.adsWatched++;
        int adCheck = GameManager.Instance.adsWatched % 5;
        if (adCheck == 0) {
            GameManager.Instance.adMilestones++;
            adMilestoneNo.SetActive(false);
            adMilestoneYes.SetActive(true);
        } else {
            adMilestoneNo.SetActive(true);
            adMilestoneYes.SetActive(false);
            adMilestoneNoProgressText.text = adCheck + " / 5 ads";
            adMilestoneNoSlider.value = adCheck / 5f;
        }

        int totalBonus = GameManager.Instance.adMilestones * 10;
        videoAdTotalBonusText.text = "Current Total Bonus: <color=blue>+" + totalBonus.ToString("n0") + "% Dmg</color>";
    }

    //Video Ad - Collect Reward Button
    public void clickedCollectVideoAdButton() {
        //Hide Ad Panel
        videoAdPanel.SetActive(false);
        SoundManager.Instance.playReward();

        if (videoAdRewardNum == 0) {
            //Dmg Boost
            videoAdDmgBoostTimer += videoAdRewardAmt;
            // Boost icons stack downward from y −120, 80 units for each pack or promotion button
            // and each other boost icon already showing. For example, with a pack button and the
            // gold icon visible, the damage icon goes to −280.
            float topPos = -120;
            if (packStarterButton.activeSelf || packProButton.activeSelf || packEpicButton.activeSelf || iapAdButton.activeSelf) {
                topPos -= 80;
            }
            if (videoAdGoldIcon.activeSelf) {
                topPos -= 80;
            }
            if (videoAdSpeedIcon.activeSelf) {
                topPos -= 80;
            }
            videoAdDmgIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-5, topPos);
            videoAdDmgIcon.SetActive(true);
        } else if (videoAdRewardNum == 1) {
            //Gold Boost
            videoAdGoldBoostTimer += videoAdRewardAmt;
            float topPos = -120;
            if (packStarterButton.activeSelf || packProButton.activeSelf || packEpicButton.activeSelf || iapAdButton.activeSelf) {
                topPos -= 80;
            }
            if (videoAdDmgIcon.activeSelf) {
                topPos -= 80;
            }
            if (videoAdSpeedIcon.activeSelf) {
                topPos -= 80;
            }
            videoAdGoldIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-5, topPos);
            videoAdGoldIcon.SetActive(true);
        } else if (videoAdRewardNum == 2) {
            //Gold
            GameManager.Instance.resGold += videoAdRewardAmt;
            GameManager.Instance.statGoldEarned += videoAdRewardAmt;
        } else if (videoAdRewardNum == 3) {
            //BPs
            GameManager.Instance.resBps += videoAdRewardAmt;
            GameManager.Instance.statBpsEarned += videoAdRewardAmt;
        } else if (videoAdRewardNum == 4) {
            //Gems
            GameManager.Instance.resGems += videoAdRewardAmt;
            GameManager.Instance.statGemsEarned += videoAdRewardAmt;
        } else if (videoAdRewardNum == 5) {
            //Game Speed
            GameManager.Instance.iap2xSpeedTemp += videoAdRewardAmt;
            // The speed reward adds its seconds to iap2xSpeedTemp and sets the speed setting to 2.
            // Its icon sits at x 0, while the other boost icons sit at x −5.
            GameManager.Instance.settings2xSpeed = 2f;
            float topPos = -120;
            if (packStarterButton.activeSelf || packProButton.activeSelf || packEpicButton.activeSelf || iapAdButton.activeSelf) {
                topPos -= 80;
            }
            if (videoAdDmgIcon.activeSelf) {
                topPos -= 80;
            }
            if (videoAdGoldIcon.activeSelf) {
                topPos -= 80;
            }
            videoAdSpeedIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, topPos);
            videoAdSpeedIcon.SetActive(true);
        }
        // Runs for every reward type, including the boosts, which change no balance.
        updateResourcePanel();
    }

    //Daily Play - Open Button
    public void clickedDailyPlayButton() {
        // Unavailable at tutorial step 3. The streak resets to 1 when at least one whole day has
        // passed since the saved next-claim time. For example, a next time of midnight on day 2
        // and a current time of day 3 at 10:00 is 1 day 10 hours, so the streak resets; day 2 at
        // 23:00 is 0 days, so it is kept.
        if (DataManager.Instance.onTutNum == 3) { return; }
        dailyPlayPanel.SetActive(true);

        DateTime nextDay = Convert.ToDateTime(GameManager.Instance.dailyPlayNextTime);
        int diff = (GameManager.Instance.currTime - nextDay).Days;
        if (diff > 0) {
            GameManager.Instance.dailyPlayConsecDays = 1;
        }

        dailyPlayConsecDaysText.text = "Consecutive days played: " + (GameManager.Instance.dailyPlayConsecDays);

        //IAP Multiplier
        int mult1 = GameManager.Instance.dailyPlayConsecDays;
        if (mult1 > 10) {
            mult1 = 10;
        }

        int mult2 = 1;
        int mult3 = 1;
        if (GameManager.Instance.iap2xGameSpeed) { mult2 *= 2; mult3 *= 2; }
        if (GameManager.Instance.iap2xGoldDrop) { mult2 *= 2; }

        if (GameManager.Instance.statHighestWave >= 500) { mult2 *= 2; mult3 *= 2; }
        if (GameManager.Instance.statHighestWave >= 1000) { mult2 *= 3; mult3 *= 2; }
        if (GameManager.Instance.statHighestWave >= 2500) { mult2 *= 3; mult3 *= 2; }
        if (GameManager.Instance.statHighestWave >= 3500) { mult2 *= 3; mult3 *= 2; }

        dailyPlayGoldText.text = "+" + convertNumberFormat((250 * mult1 * mult2).ToString("0")) + " Gold";
        dailyPlayBpText.text = "+" + (10 * mult1 * mult3).ToString("n0") + " Blueprints";
        dailyPlayGemText.text = "+" + (10 * mult1 * mult3).ToString("n0") + " Gems";
    }

    //Daily Play - Collect Button
    public void clickedDailyPlayCollect() {
        // The next claim time becomes midnight of the following day. The reward uses the same
        // multiplier table as clickedDailyPlayButton, so the two must be changed together, and the
        // streak reset there has to have run first.
        GameManager.Instance.dailyPlayNextTime = GameManager.Instance.currTime.AddDays(1).Date.ToString();
        SoundManager.Instance.playReward();
        dailyPlayButton.SetActive(false);
        dailyPlayPanel.SetActive(false);

        //IAP Multiplier
        int mult1 = GameManager.Instance.dailyPlayConsecDays;
        if (mult1 > 10) {
            mult1 = 10;
        }

        int mult2 = 1;
        int mult3 = 1;
        if (GameManager.Instance.iap2xGameSpeed) { mult2 *= 2; mult3 *= 2; }
        if (GameManager.Instance.iap2xGoldDrop) { mult2 *= 2; }

        if (GameManager.Instance.statHighestWave >= 500) { mult2 *= 2; mult3 *= 2; }
        if (GameManager.Instance.statHighestWave >= 1000) { mult2 *= 3; mult3 *= 2; }
        if (GameManager.Instance.statHighestWave >= 2500) { mult2 *= 3; mult3 *= 2; }
        if (GameManager.Instance.statHighestWave >= 3500) { mult2 *= 3; mult3 *= 2; }
        GameManager.Instance.resGold += (250 * mult1 * mult2);
        GameManager.Instance.resBps += (10 * mult1 * mult3);
        GameManager.Instance.resGems += (10 * mult1 * mult3);
        updateResourcePanel();
        // The streak rises after paying, so today's reward uses the streak as it was before the
        // claim.
        GameManager.Instance.dailyPlayConsecDays++;
    }

    //P: Tournament - Open Window
    public void clickedTournButton() {
        // Locked until the tutorial is finished (99). All tournament sub-panels are hidden first,
        // then the status chooses which to show: 0 shows nothing, 1–3 the main panel, 4 the
        // countdown, 5 the not-signed-in view.
        if (DataManager.Instance.onTutNum < 99) { return; }
        tournPanel.SetActive(false);
        tournNaPanel.SetActive(false);
        tournNaConnectedPanel.SetActive(false);
        tournNaNotConnectedPanel.SetActive(false);
        if (GameManager.Instance.tournStatus == 0) {
            //Unavailable
            return;
        } else if (GameManager.Instance.tournStatus == 1) {
            //Registration
            tournPanel.SetActive(true);
        } else if (GameManager.Instance.tournStatus == 2) {
            //Gameplay
            tournPanel.SetActive(true);
        } else if (GameManager.Instance.tournStatus == 3) {
            //Gameplay Done
            tournPanel.SetActive(true);
        } else if (GameManager.Instance.tournStatus == 4) {
            //Not Available
            tournNaPanel.SetActive(true);
            tournNaConnectedPanel.SetActive(true);
            int secs = 0;
            int daysToAdd = 0;
            //Only looking for Wednesday ~ Sunday
            if (((int)GameManager.Instance.currTime.DayOfWeek) < 3) {
                daysToAdd = 3 - ((int)GameManager.Instance.currTime.DayOfWeek);
            } else if (((int)GameManager.Instance.currTime.DayOfWeek) < 7) {
                daysToAdd = 7 - ((int)GameManager.Instance.currTime.DayOfWeek);
            }
            DateTime tomorrow = GameManager.Instance.currTime.AddDays(daysToAdd).Date;
            // The target is midnight (.Date) of the chosen day, so the countdown ends at the start
            // of that day.
            secs = (int)(tomorrow - GameManager.Instance.currTime).TotalSeconds;
            System.TimeSpan t = System.TimeSpan.FromSeconds(secs);
            tournNaTimeText.text = string.Format("{0:D1}d {1:D1}h {2:D1}m", t.Days, t.Hours, t.Minutes);
        } else if (GameManager.Instance.tournStatus == 5) {
            //Not Signed In
            tournNaPanel.SetActive(true);
            tournNaNotConnectedPanel.SetActive(true);
        }
    }

    //P: Bounty Boss - Open Window
    public void clickedBountyButton() {
        // Status 0 does nothing. Any other status opens the panel with every section hidden, then
        // 1, 3 and 4 each reveal theirs, so other values show an empty panel.
        if (GameManager.Instance.bountyStatus == 0) {
            //Unavailable
            return;
        } else {
            bountyPanel.SetActive(true);
            bountyNotHighEnoughWave.SetActive(false);
            bountyReadyToPlay.SetActive(false);
            bountyReadyToPlaySpawnsRem.SetActive(false);
            bountyReadyToPlaySpawnsRemNo.SetActive(false);
            bountyReadyToPlaySpawnCover.SetActive(false);
            bountyReadyToPlayActiveCover.SetActive(false);
            bountyNotConnected.SetActive(false);
            if (GameManager.Instance.bountyStatus == 1) {
                //Unavailable - Not High Enough Wave
                bountyNotHighEnoughWave.SetActive(true);
            } else if (GameManager.Instance.bountyStatus == 3) {
                //Ready to Play
                bountyReadyToPlay.SetActive(true);
                bountyBossNameText.text = GameManager.Instance.getBountyName();
                bountyBossSkillText.text = GameManager.Instance.getBountySkillText();
                double currHp = GameManager.Instance.bountyCurrHp;
                double maxHp = GameManager.Instance.bountyMaxHp;
                // The slider shows the remaining fraction of the bounty boss's HP, using the
                // shared GameManager values.
                bountyBossSlider.value = (float)(currHp / maxHp);
                bountyBossHpText.text = convertNumberFormat(currHp.ToString("0")) + " / " + convertNumberFormat(maxHp.ToString("0")) + " HP";
                // With spawns left, the count is shown, and a cover is added while a bounty boss
                // is already spawned. With none left, a purchase offer is shown.
                if (GameManager.Instance.bountySpawns > 0) {
                    bountyReadyToPlaySpawnsRem.SetActive(true);
                    spawnsRemText.text = "Spawns Remaining: " + GameManager.Instance.bountySpawns;
                    if (GameManager.Instance.bountyIsSpawned) {
                        bountyReadyToPlayActiveCover.SetActive(true);
                    }
                } else {
                    bountyReadyToPlaySpawnsRemNo.SetActive(true);
                    bountyReadyToPlaySpawnCover.SetActive(true);
                    // The blueprint and gem prices are equal: (highest wave − 400) × 25. For
                    // example, wave 600 costs 5000 of each. The buy button is disabled and greyed
                    // if either balance is short.
                    bountySpawnBpCost = (GameManager.Instance.statHighestWave - 400) * 25;
                    bountySpawnGemCost = (GameManager.Instance.statHighestWave - 400) * 25;
                    spawnsBuyText1.text = convertNumberFormat(bountySpawnBpCost.ToString("0"));
                    spawnsBuyText2.text = convertNumberFormat(bountySpawnGemCost.ToString("0"));
                    if (GameManager.Instance.resBps < bountySpawnBpCost || GameManager.Instance.resGems < bountySpawnGemCost) {
                        spawnsBuyButton.enabled = false;
                        spawnsBuyText1.color = colorGreyDark;
                        spawnsBuyText2.color = colorGreyDark;
                    } else {
                        spawnsBuyButton.enabled = true;
                        spawnsBuyText1.color = colorGreen;
                        spawnsBuyText2.color = colorGreen;
                    }
                }
            } else if (GameManager.Instance.bountyStatus == 4) {
                //Unavailable - Not Connected
                bountyNotConnected.SetActive(true);
            }
        }
    }
    //P: Bounty Boss - Spawn Boss
    public void clickedBountySpawn() {
        // Uses one spawn, marks the boss as present, creates the selected bounty boss at the first
        // path point with a 3-second wait before it moves, adds it to the enemy list, shows the
        // incoming banner, and saves.
        bountyPanel.SetActive(false);
        GameManager.Instance.bountySpawns--;
        GameManager.Instance.bountyIsSpawned = true;
        Enemy newEnemy = Instantiate(EnemyManager.Instance.listBountyBosses[GameManager.Instance.bountyEnemy], EnemyManager.Instance.listUsePath[0].position, Quaternion.identity);
        newEnemy.waitToMoveTimer = 3f;
        EnemyManager.Instance.listCurrEnemies.Add(newEnemy);
        bountyBossIncomingPanel.SetActive(true);

        DataManager.Instance.saveData(false);
    }
    //P: Bounty Boss - Buy Spawns
    public void clickedBountyBuySpawns() {
        // Adds 3 spawns and charges the costs cached when the panel was last opened, then rebuilds
        // the panel by calling clickedBountyButton again.
        GameManager.Instance.bountySpawns += 3;
        GameManager.Instance.resBps -= bountySpawnBpCost;
        GameManager.Instance.resGems -= bountySpawnGemCost;
        updateResourcePanel();
        clickedBountyButton();
    }

    //P: Open Tower Info Menu from Sales Tab Panel
    public void clickedTowerInfoButton(Tower thisTower) {
        TowerManager.Instance.infoTowerMenu.GetComponent<TowerInfoMenu>().thisTower = thisTower;
        TowerManager.Instance.infoTowerMenu.SetActive(true);
    }

    //P: Pack Button - Open Panel
    public void clickedPackButton(int _packNum) {
        // Locked until the tutorial is finished. Each pack's countdown is its window minus
        // statTimePlayed: 3, 8 or 24 hours. For example, the starter pack at 4000 s played shows
        // 10,800 − 4000 = 6800 s, which is "1h 53m".
        if (DataManager.Instance.onTutNum < 99) { return; }
        packPanelMain.SetActive(true);
        if (_packNum == 0) {
            packPanelStarter.SetActive(true);
            packPanelPro.SetActive(false);
            packPanelEpic.SetActive(false);
            int secs = 60 * 60 * 3 - GameManager.Instance.statTimePlayed;
            TimeSpan t = TimeSpan.FromSeconds(secs);
            packStarterTimeText.text = String.Format("Only <color=blue>{0:D1}h {1:D1}m</color> remaining", t.Hours, t.Minutes);
        } else if (_packNum == 1) {
            packPanelStarter.SetActive(false);
            packPanelPro.SetActive(true);
            packPanelEpic.SetActive(false);
            int secs = 60 * 60 * 8 - GameManager.Instance.statTimePlayed;
            TimeSpan t = TimeSpan.FromSeconds(secs);
            packProTimeText.text = String.Format("Only <color=blue>{0:D1}h {1:D1}m</color> remaining", t.Hours, t.Minutes);
        } else {
            packPanelStarter.SetActive(false);
            packPanelPro.SetActive(false);
            packPanelEpic.SetActive(true);
            int secs = 60 * 60 * 24 - GameManager.Instance.statTimePlayed;
            TimeSpan t = TimeSpan.FromSeconds(secs);
            packEpicTimeText.text = String.Format("Only <color=blue>{0:D1}h {1:D1}m</color> remaining", t.Hours, t.Minutes);
        }

        // WebGL enables the purchase button on all three pack panels.
        if (Application.platform == RuntimePlatform.WebGLPlayer) {
            packStarterKongButton.SetActive(true);
            packProKongButton.SetActive(true);
            packEpicKongButton.SetActive(true);
        }
    }

    //P: Iap Ad Button - Open Panel
    public void clickedIapAdButton() {
        // Hides the promotion button and shows the panel variant for the platform: WebGL gets its
        // own, and everything else gets the mobile one.
        iapAdButton.SetActive(false);
        iapAdPanel.SetActive(true);

        if (Application.platform != RuntimePlatform.WebGLPlayer) {
            iapAdPanelMobile.SetActive(true);
            iapAdPanelKong.SetActive(false);
        } else {
            iapAdPanelKong.SetActive(true);
            iapAdPanelMobile.SetActive(false);
        }
    }

    //P: Iap Ad Panel - Button To Store
    public void clickedIapAdStoreButton() {
        // Opens the menu directly on header button 5, so mainMenuButtons must have at least six
        // entries.
        iapAdPanel.SetActive(false);
        mainMenu.SetActive(true);
        clickedMenuHeaderButton(mainMenuButtons[5]);
    }

    //P: Challenge Map - Open Window
    public void clickedOpenChallengeMapPanel() {
        // Locked until the tutorial is finished. Play is enabled only when connected, with highest
        // wave 80 or more, and once the current date has reached the saved next-play date. Each
        // failing check sets its own greyed label.
        if (DataManager.Instance.onTutNum < 99) { return; }
        challengeMapKillRecordText.text = "Most Kills in a  Round: " + GameManager.Instance.challengeMapKillRecord.ToString("n0");
        if (LoginManager.Instance.isConnectedPlayfab) {
            if (GameManager.Instance.statHighestWave >= 80) {
                DateTime nextDay = Convert.ToDateTime(GameManager.Instance.challengeMapNextDate);
                if (GameManager.Instance.currTime.Date >= nextDay.Date) {
                    challengeMapPlayButton.enabled = true;
                    challengeMapPlayButtonText.text = "Play!";
                    challengeMapPlayButtonText.color = colorGreen;
                } else {
                    challengeMapPlayButton.enabled = false;
                    challengeMapPlayButtonText.text = "One Play Per Day";
                    challengeMapPlayButtonText.color = colorGreyDark;
                }
            } else {
                challengeMapPlayButton.enabled = false;
                challengeMapPlayButtonText.text = "Wave 80 Req.";
                challengeMapPlayButtonText.color = colorGreyDark;
            }
        } else {
            challengeMapPlayButton.enabled = false;
            challengeMapPlayButtonText.text = "Not Connected to Server";
            challengeMapPlayButtonText.color = colorGreyDark;
        }
        challengeMapPanel.SetActive(true);
    }

    //P: Challenge Map - Play Button
    public void clickedPlayChallengeMap() {
        // Starting the challenge: the next play date becomes midnight tomorrow, skill timers and
        // the first three slots' cooldown visuals are cleared, and the fade begins. doChallengeMap
        // then runs 5 seconds later from Update.
        challengeMapPanel.SetActive(false);
        GameManager.Instance.challengeMapNextDate = GameManager.Instance.currTime.AddDays(1).Date.ToString();

        //Check Ad Timers
        GameManager.Instance.checkTimes();
        GameManager.Instance.movedTower = false;

        //Reset Skills
        skillFillYellow1.gameObject.SetActive(false);
        skillFillGrey1.gameObject.SetActive(false);
        skillTimeText1.gameObject.SetActive(false);
        skillButton1.enabled = true;
        skillFillYellow2.gameObject.SetActive(false);
        skillFillGrey2.gameObject.SetActive(false);
        skillTimeText2.gameObject.SetActive(false);
        skillButton2.enabled = true;
        skillFillYellow3.gameObject.SetActive(false);
        skillFillGrey3.gameObject.SetActive(false);
        skillTimeText3.gameObject.SetActive(false);
        skillButton3.enabled = true;
        GameManager.Instance.skillActive1 = 0;
        GameManager.Instance.skillCooldown1 = 0;
        GameManager.Instance.skillActive2 = 0;
        GameManager.Instance.skillCooldown2 = 0;
        GameManager.Instance.skillActive3 = 0;
        GameManager.Instance.skillCooldown3 = 0;
        GameManager.Instance.skillActive4 = 0;
        GameManager.Instance.skillCooldown4 = 0;
        GameManager.Instance.skillActive5 = 0;
        GameManager.Instance.skillCooldown5 = 0;
        GameManager.Instance.skillActive6 = 0;
        GameManager.Instance.skillCooldown6 = 0;
        GameManager.Instance.skillActive7 = 0;
        GameManager.Instance.skillCooldown7 = 0;
        GameManager.Instance.skillActive8 = 0;
        GameManager.Instance.skillCooldown8 = 0;

        //Red Panel
        SoundManager.Instance.playPrestige();
        prestigeWhiteBg.gameObject.SetActive(true);
        prestigeWhiteBg.canvasRenderer.SetAlpha(0);
        prestigeWhiteBg.CrossFadeAlpha(1, 4, false);
        isLoadingChallengeMap = true;

        //Destroy Enemies
        for (int i = EnemyManager.Instance.listCurrEnemies.Count - 1; i >= 0; --i) {
            var currObj = EnemyManager.Instance.listCurrEnemies[i];
            currObj.makeGoIdle();
        }
    }
    //->
    public void doChallengeMap() {
        //Start the Map!!

        //Reset Tracker
        EnemyManager.Instance.challengeKills = 0;

        //Wave Stuff
        EnemyManager.Instance.needNewWave = false;

        //Screen Stuff
        isLoadingChallengeMap = false;
        isPlayingChallengeMap = true;

        //Destroy Enemies
        for (int i = EnemyManager.Instance.listCurrEnemies.Count - 1; i >= 0; --i) {
            var currObj = EnemyManager.Instance.listCurrEnemies[i];
            var currGameObject = currObj.gameObject;
            EnemyManager.Instance.listCurrEnemies.Remove(currObj);
            Destroy(currGameObject);
        }

        // Challenge enemy HP starts at 10 and adds round(additive × i) for every wave i up to half
        // the highest wave, where additive is 2 plus a product of step factors that grow with i.
        // Below wave 20, x0 is 0, so each wave adds 2i. For example, highest wave 40 gives 20
        // waves: 380 for waves 1–19, plus 3 × 20 = 60 at wave 20, for 450.
        int recordWave = GameManager.Instance.statHighestWave / 2;
        double enemyHp = 10;
        for (int i = 1; i <= recordWave; ++i) {
            int x0 = i / 20;
            int x1 = 1 + (i / 50);
            int x2 = 1 + (i / 120);
            int x3 = 1 + 2 * (i / 250);
            int x4 = 1 + 2 * (i / 400);
            int x5 = 1 + 3 * (i / 750);
            int x6 = 1 + 3 * (i / 1000);
            int x7 = 1;
            if (i >= 2000) {
                int j = i - 2000;
                x7 = 2 + 2 * (j / 200);
            }
            int x8 = 1;
            if (i >= 3500) {
                int j = i - 3500;
                x8 = 3 + 3 * (j / 150);
            }
            int x9 = 1;
            if (i >= 5000) {
                int j = i - 5000;
                x9 = 4 + 4 * (j / 100);
            }
            int x10 = 1;
            if (i >= 10000) {
                int j = i - 10000;
                x10 = 5 + 5 * (j / 100);
            }

            // The cast makes the factor product compute in float rather than int.
            float additive = 2f + (float)x0 * x1 * x2 * x3 * x4 * x5 * x6 * x7 * x8 * x9 * x10;

            double thisWaveHp = additive * i;
            thisWaveHp = System.Math.Round(thisWaveHp, 0);
            enemyHp += thisWaveHp;
        }
        // Card levels subtract 1–5% each from the HP multiplier, and the result is rounded once
        // after scaling.
        float hpMult = 1f;
        hpMult -= GameManager.Instance.cardChallengeHp1 * 0.01f;
        hpMult -= GameManager.Instance.cardChallengeHp2 * 0.02f;
        hpMult -= GameManager.Instance.cardChallengeHp3 * 0.03f;
        hpMult -= GameManager.Instance.cardChallengeHp4 * 0.04f;
        hpMult -= GameManager.Instance.cardChallengeHp5 * 0.05f;
        enemyHp *= hpMult;
        enemyHp = System.Math.Round(enemyHp, 0);
        EnemyManager.Instance.challengeEnemyHp = enemyHp;

        bossRushActive = false;

        //Setup Tower Placement
        TowerManager.Instance.upgradeTowerMenu.SetActive(false);
        TowerManager.Instance.activePlacement = null;
        TowerManager.Instance.activeTower = null;

        //Disable Range Circle
        TowerManager.Instance.updateRangeCircle();

        // onMapNum is not changed, so reallyEndChallengeMap can reopen the same normal map
        // afterward.
        listMaps[GameManager.Instance.onMapNum].SetActive(false);
        mapChallenge.SetActive(true);
        TowerManager.Instance.listTowerPlacements = TowerManager.Instance.listPlacementsChallenge;
        mainCamera.transform.position = new Vector3(1, 20, 0);

        //Reset Towers
        for (int i = 0; i < TowerManager.Instance.listTowerPlacements.Count; i++) {
            TowerManager.Instance.listTowerPlacements[i].thisTower = null;
            TowerManager.Instance.listTowerPlacements[i].updatePlacementObject();
        }
        // Only onPlaceNumChallenge is cleared, so each tower keeps its normal-map slot in
        // onPlaceNum for the return trip.
        for (int i = 0; i < TowerManager.Instance.listTowers.Count; ++i) {
            TowerManager.Instance.listTowers[i].onPlaceNumChallenge = 0;
            TowerManager.Instance.listTowers[i].transform.position = new Vector3(0, 65, 0);
        }
        TowerManager.Instance.numActiveTowers = 0;

        //Update
        updateWavePanel();
        GameManager.Instance.orcHordeActiveTime = 0;
        EnemyManager.Instance.orcsInPlay = 0;

        // The minigame icons are hidden for the run and shown again by reallyEndChallengeMap.
        EnemyManager.Instance.challengeMapEnemyCount = 0;
        bountyImage.gameObject.SetActive(false);
        tournamentImage.gameObject.SetActive(false);
        challengeMapImage.gameObject.SetActive(false);
        epicBossImage.gameObject.SetActive(false);
        orcHordeImage.gameObject.SetActive(false);
        bossRushImage.gameObject.SetActive(false);

        // Spawning waits for the start button, and saving happens now, with the challenge state
        // already set.
        challengeMapStartButton.SetActive(true);
        //Screen Stuff
        prestigeWhiteBg.gameObject.SetActive(false);
        DataManager.Instance.saveData(true);
    }

    //Challenge Map - Start Playing Button
    public void clickedChallengeMapStartButton() {
        // Lets challenge spawning begin and hides the button so it works only once per run.
        challengeMapReadyToSpawn = true;
        challengeMapStartButton.SetActive(false);
    }

    //P: Challenge Map - End Map - 
    public void endChallengeMap() {
        // Ends the run and awards orbs: kill i is worth 1 + i/50 (integer division). For example,
        // 120 kills give 49 × 1 + 50 × 2 + 21 × 3 = 212, before card bonuses of 1–5% per level,
        // and the result is truncated.
        isPlayingChallengeMap = false;
        challengeMapReadyToSpawn = false;

        int orbs = 0;
        for (int i = 1; i <= EnemyManager.Instance.challengeKills; i++) {
            orbs += 1 + (i / 50);
        }
        float orbMult = 1f;
        orbMult += GameManager.Instance.cardChallengeOrbs1 * 0.01f;
        orbMult += GameManager.Instance.cardChallengeOrbs2 * 0.02f;
        orbMult += GameManager.Instance.cardChallengeOrbs3 * 0.03f;
        orbMult += GameManager.Instance.cardChallengeOrbs4 * 0.04f;
        orbMult += GameManager.Instance.cardChallengeOrbs5 * 0.05f;
        float fOrbs = orbs * orbMult;
        orbs = (int)fOrbs;
        GameManager.Instance.resOrbs += orbs;

        // The leaderboard value is this run's kills, while the record only changes when it is
        // beaten.
        GameManager.Instance.leadChalMapKills = EnemyManager.Instance.challengeKills;

        if (EnemyManager.Instance.challengeKills > GameManager.Instance.challengeMapKillRecord) {
            GameManager.Instance.challengeMapKillRecord = EnemyManager.Instance.challengeKills;
        }

        challengeMapDefeatPanelKillsText.text = "" + EnemyManager.Instance.challengeKills.ToString("n0");
        challengeMapDefeatPanelRecordKillsText.text = "(Record is " + GameManager.Instance.challengeMapKillRecord.ToString("n0") + " kills)";
        challengeMapDefeatPanelRewardText.text = "+" + orbs.ToString("n0");
        challengeMapDefeatPanel.SetActive(true);
        DataManager.Instance.saveData(true);
    }

    //P: Challenge Map Defeat Panel - Continue
    public void clickedContinueChallengeMap() {
        // Starts the exit fade. reallyEndChallengeMap runs from Update 5 seconds later.
        challengeMapDefeatPanel.SetActive(false);
        SoundManager.Instance.playPrestige();
        prestigeWhiteBg.gameObject.SetActive(true);
        prestigeWhiteBg.canvasRenderer.SetAlpha(0);
        prestigeWhiteBg.CrossFadeAlpha(1, 4, false);
        isEndingChallengeMap = true;
    }
    //->
    public void reallyEndChallengeMap() {
        //Destroy Enemies
        for (int i = EnemyManager.Instance.listCurrEnemies.Count - 1; i >= 0; --i) {
            var currObj = EnemyManager.Instance.listCurrEnemies[i];
            var currGameObject = currObj.gameObject;
            EnemyManager.Instance.listCurrEnemies.Remove(currObj);
            Destroy(currGameObject);
        }

        //Reset Wave
        bossRushActive = false;

        //Reset Skills
        skillFillYellow1.gameObject.SetActive(false);
        skillFillGrey1.gameObject.SetActive(false);
        skillTimeText1.gameObject.SetActive(false);
        skillButton1.enabled = true;
        skillFillYellow2.gameObject.SetActive(false);
        skillFillGrey2.gameObject.SetActive(false);
        skillTimeText2.gameObject.SetActive(false);
        skillButton2.enabled = true;
        skillFillYellow3.gameObject.SetActive(false);
        skillFillGrey3.gameObject.SetActive(false);
        skillTimeText3.gameObject.SetActive(false);
        skillButton3.enabled = true;
        GameManager.Instance.skillActive1 = 0;
        GameManager.Instance.skillCooldown1 = 0;
        GameManager.Instance.skillActive2 = 0;
        GameManager.Instance.skillCooldown2 = 0;
        GameManager.Instance.skillActive3 = 0;
        GameManager.Instance.skillCooldown3 = 0;
        GameManager.Instance.skillActive4 = 0;
        GameManager.Instance.skillCooldown4 = 0;
        GameManager.Instance.skillActive5 = 0;
        GameManager.Instance.skillCooldown5 = 0;
        GameManager.Instance.skillActive6 = 0;
        GameManager.Instance.skillCooldown6 = 0;
        GameManager.Instance.skillActive7 = 0;
        GameManager.Instance.skillCooldown7 = 0;
        GameManager.Instance.skillActive8 = 0;
        GameManager.Instance.skillCooldown8 = 0;

        bountyImage.gameObject.SetActive(true);
        tournamentImage.gameObject.SetActive(true);
        challengeMapImage.gameObject.SetActive(true);
        epicBossImage.gameObject.SetActive(true);
        orcHordeImage.gameObject.SetActive(true);
        bossRushImage.gameObject.SetActive(true);

        //Close Tower Menus
        TowerManager.Instance.upgradeTowerMenu.SetActive(false);
        TowerManager.Instance.activePlacement = null;
        TowerManager.Instance.activeTower = null;

        //Disable Range Circle
        TowerManager.Instance.updateRangeCircle();

        //Reset Towers
        for (int i = 0; i < TowerManager.Instance.listTowerPlacements.Count; i++) {
            TowerManager.Instance.listTowerPlacements[i].thisTower = null;
            TowerManager.Instance.listTowerPlacements[i].updatePlacementObject();
        }
        for (int i = 0; i < TowerManager.Instance.listTowers.Count; ++i) {
            TowerManager.Instance.listTowers[i].onPlaceNumChallenge = 0;
            TowerManager.Instance.listTowers[i].transform.position = new Vector3(0, 65, 0);
        }

        //Move Camera
        mapChallenge.SetActive(false);
        listMaps[GameManager.Instance.onMapNum].SetActive(true);
        if (GameManager.Instance.onMapNum == 0) {
            TowerManager.Instance.listTowerPlacements = TowerManager.Instance.listPlacementsDungeon;
            mainCamera.transform.position = new Vector3(0, 20, 3);
        } else if (GameManager.Instance.onMapNum == 1) {
            TowerManager.Instance.listTowerPlacements = TowerManager.Instance.listPlacementsIslands;
            mainCamera.transform.position = new Vector3(-9, 20, 3);
        } else if (GameManager.Instance.onMapNum == 2) {
            TowerManager.Instance.listTowerPlacements = TowerManager.Instance.listPlacementsTemple;
            mainCamera.transform.position = new Vector3(-5, 20, 3);
        } else if (GameManager.Instance.onMapNum == 3) {
            TowerManager.Instance.listTowerPlacements = TowerManager.Instance.listPlacementsUndead;
            mainCamera.transform.position = new Vector3(-1, 20, 4);
        } else if (GameManager.Instance.onMapNum == 4) {
            TowerManager.Instance.listTowerPlacements = TowerManager.Instance.listPlacementsDesert;
            mainCamera.transform.position = new Vector3(-4, 20, -2);
        }

        // Towers go back to their main-map slots, and numActiveTowers is counted again from zero.
        TowerManager.Instance.numActiveTowers = 0;
        for (int i = 0; i < TowerManager.Instance.listTowers.Count; ++i) {
            Tower currTower = TowerManager.Instance.listTowers[i];
            if (currTower.onPlaceNum > 0) {
                currTower.transform.position = TowerManager.Instance.listTowerPlacements[(currTower.onPlaceNum - 1)].gameObject.transform.position;
                TowerManager.Instance.listTowerPlacements[(currTower.onPlaceNum - 1)].thisTower = currTower;
                TowerManager.Instance.listTowerPlacements[(currTower.onPlaceNum - 1)].updatePlacementObject();
                TowerManager.Instance.numActiveTowers += 1;
            }
        }

        //Update
        updateWavePanel();
        // The wave panel goes back to wave and HP text because isPlayingChallengeMap was already
        // cleared in endChallengeMap.
        updateBossRushButton();

        isEndingChallengeMap = false;
        prestigeWhiteBg.gameObject.SetActive(false);

        EnemyManager.Instance.needNewWave = true;
    }

    //P: Boss Rush Menu - Open Window
    public void clickedOpenBossRushPanel() {
        // Locked until the tutorial is finished. It only opens the panel.
        if (DataManager.Instance.onTutNum < 99) { return; }
        bossRushPanel.SetActive(true);
    }

    //P: Orc Horde - Open Window
    public void clickedOpenOrcHordePanel() {
        // Locked until the tutorial is finished. The button shows Active while a horde runs, Spawn
        // Horde when the cooldown has reached 0, and otherwise a minutes and seconds countdown.
        if (DataManager.Instance.onTutNum < 99) { return; }
        orcHordePanel.SetActive(true);
        orcHordeKillsText.text = "Orc Horde Kills: " + GameManager.Instance.statOrcHordeKills.ToString("n0");
        if (GameManager.Instance.orcHordeActiveTime > 0) {
            orcHordePlayButton.enabled = false;
            orcHordePlayButtonText.text = "Active";
            orcHordePlayButtonText.color = Color.green;
        } else if (GameManager.Instance.orcHordeNextTime <= 0) {
            orcHordePlayButton.enabled = true;
            orcHordePlayButtonText.text = "Spawn Horde!";
            orcHordePlayButtonText.color = Color.yellow;
        } else {
            orcHordePlayButton.enabled = false;
            orcHordePlayButtonText.color = colorGreyDark;
            System.TimeSpan t = System.TimeSpan.FromSeconds(GameManager.Instance.orcHordeNextTime);
            orcHordePlayButtonText.text = "Wait... " + string.Format("{0:D1}m {1:D1}s", t.Minutes, t.Seconds);
        }
    }

    //P: Orc Horde Panel - Play Button
    public void clickedPlayOrcHordeButton() {
        orcHordePanel.SetActive(false);
        // The cooldown is 20 minutes minus 2% per auraLvl12 level. For example, level 5 gives 1200
        // × 0.9 = 1080 s. The horde then stays active for 30 seconds.
        float maxTime = 60 * 20;
        maxTime = maxTime * (1 - GameManager.Instance.auraLvl12 * 0.02f);
        GameManager.Instance.orcHordeNextTime = (int)maxTime;
        GameManager.Instance.orcHordeActiveTime = 30;
        orcHordeImage.color = colorWhite;
        orcHordeText.color = colorGreen;
        orcHordeText.text = "30s";

        Instance.orcHordeIncomingPanel.SetActive(true);
    }

    //P: Check if Should Activate Artifact Button
    public void checkForNewArtifact() {
        // Past artifact threshold 250 the button stays hidden. Otherwise it shows once the highest
        // wave reaches the next artifact's wave.
        if (GameManager.Instance.artNextLvl > 250) {
            artifactButton.SetActive(false);
            return;
        }
        if (GameManager.Instance.statHighestWave >= GameManager.Instance.artNextLvl) {
            artifactButton.SetActive(true);
        } else {
            artifactButton.SetActive(false);
        }
    }

    //P: Clicked Artifact Button
    public void clickedArtifactButton() {
        artifactPanel.SetActive(true);
    }

    //Update Button
    public void updateButton(Button _button, bool _enabled, Color _color) {
        // Expects a Text component on the button's first child and recolors it along with the
        // enabled state.
        _button.enabled = _enabled;
        _button.gameObject.transform.GetChild(0).gameObject.GetComponent<Text>().color = _color;
    }

    //P: Get Pool Object
    public GameObject getPoolObject(List<GameObject> _poolList) {
        // Returns the first inactive pool entry without activating it. If every entry is active it
        // returns null, so callers must check and activate the object themselves.
        GameObject tmp = null;
        for (int i = 0; i < _poolList.Count; i++) {
            if (!_poolList[i].activeSelf) {
                tmp = _poolList[i];
                break;
            }
        }
        return tmp;
    }

    //Generic Exit Button - Set Panel to False
    public void clickedExitButton(GameObject _objToHide) {
        // Wired to panel close buttons in the Inspector. The Android back key also uses it for the
        // main menu.
        _objToHide.SetActive(false);
    }

    //Generic Open Button - Set Panel to True
    public void clickedOpenButton(GameObject _objToOpen) {
        _objToOpen.SetActive(true);
    }

    //Do Current Tutorial
    public void doTutorial() {
        // Shows the current tutorial step. Steps that point at a UI element move it under
        // tutParentForMovingThings (keeping its world position) so it stays clickable above tutBg,
        // and the next step puts it back under its usual parent.
        tutBg.SetActive(true);
        if (DataManager.Instance.onTutNum == 1) {
            //Welcome Page
            tut1Panel.SetActive(true);
            tut1ArrowToMainMenu.SetActive(true);
            tut1MainMenuButton.SetParent(tutParentForMovingThings.transform, true);
        } else if (DataManager.Instance.onTutNum == 2) {
            //Menu - Unlock Towers
            tut1Panel.SetActive(false);
            tut1ArrowToMainMenu.SetActive(false);
            tut1MainMenuButton.SetParent(tut1MainMenuButtonParent, true);
            tut2Panel.SetActive(true);
            tut2CellBg.SetActive(true);
            tut2UnlockCell.SetParent(tutParentForMovingThings.transform, true);
        } else if (DataManager.Instance.onTutNum == 3) {
            //Build a Tower!
            tutBg.SetActive(false);
            tut3Panel.SetActive(true);
            tut3PlacementGlow.SetActive(true);
        } else if (DataManager.Instance.onTutNum == 4) {
            //Check Heroes Tab
            tut4Panel.SetActive(true);
            tut4CellBg.SetActive(true);
            tut4HeroCell.SetParent(tutParentForMovingThings.transform, true);
        } else if (DataManager.Instance.onTutNum == 5) {
            //Upgrade Your Heroes!
            tut4Panel.SetActive(false);
            tut4CellBg.SetActive(false);
            tut4HeroCell.SetParent(tut4HeroCellParent, true);
            tut5Panel.SetActive(true);
            tut5UpgradePanel.SetParent(tutParentForMovingThings.transform, true);
        } else if (DataManager.Instance.onTutNum == 6) {
            //Check Sales Tab
            tut5Panel.SetActive(false);
            tut5UpgradePanel.SetParent(tut5UpgradePanelParent, true);
            tut6Panel.SetActive(true);
        } else if (DataManager.Instance.onTutNum == 7) {
            //Get Gems and Blueprints!
            tut6Panel.SetActive(false);
            tut7Panel.SetActive(true);
        } else if (DataManager.Instance.onTutNum == 8) {
            //Check Missions
            tut7Panel.SetActive(false);
            tut8Panel.SetActive(true);
        } else if (DataManager.Instance.onTutNum == 9) {
            //Hardcore Mode
            tut8Panel.SetActive(false);
            tut9Panel.SetActive(true);
        } else if (DataManager.Instance.onTutNum == 10) {
            tutBg.SetActive(false);
            DataManager.Instance.onTutNum = 99;
            DataManager.Instance.saveData(true);

            bountyImage.gameObject.SetActive(true);
            tournamentImage.gameObject.SetActive(true);
            challengeMapImage.gameObject.SetActive(true);
            epicBossImage.gameObject.SetActive(true);
            orcHordeImage.gameObject.SetActive(true);
            bossRushImage.gameObject.SetActive(true);
        }
    }

    //Tutorial - Continue Button
    public void tutContinueButton() {
        // Advances exactly one step and redraws. Step numbers have to stay in sync with the
        // branches in doTutorial.
        DataManager.Instance.onTutNum += 1;
        doTutorial();
    }

    //Tutorial - Mute Button
    public void tutMuteButton() {
        // The toggle depends only on the music setting and switches music and sound effects
        // together. Playback restarts when turning sound back on.
        if (GameManager.Instance.settingsMusic) {
            soundImage.sprite = soundOffSprite;
            GameManager.Instance.settingsMusic = false;
            GameManager.Instance.settingsSounds = false;
            MusicManager.Instance.audioSource.enabled = false;
            SoundManager.Instance.audioSource.enabled = false;
        } else {
            soundImage.sprite = soundOnSprite;
            GameManager.Instance.settingsMusic = true;
            GameManager.Instance.settingsSounds = true;
            MusicManager.Instance.audioSource.enabled = true;
            SoundManager.Instance.audioSource.enabled = true;
            MusicManager.Instance.playMusic();
        }
    }

    //->Convert Number Format
    public string convertNumberFormat(string inputNumString) {
        // Expects a plain digit string such as ToString("0") output. The digit count picks a group
        // of three: length 1–3 gives 0, 4–6 gives 1, and so on, and the number is divided by 1000
        // per group. For example, "1234567" (length 7) is group 2, divided by 1,000,000, giving
        // "1.23M"; "999" stays "999".
        double inputNum = Double.Parse(inputNumString);
        string val = "1";
        int amt = (inputNumString.Length - 1) / 3;
        for (int j = 0; j < amt; j++) {
            val += "000";
        }
        // The divisor is built as "1" followed by three zeros per group and parsed, which gives
        // 10^(3 × amt).
        double divVal = Double.Parse(val);
        double calc = inputNum / divVal;
        string retVal = string.Empty;
        // Shortened values get two decimals, and unshortened ones are whole numbers, both with
        // culture separators.
        if (amt > 0) {
            retVal = calc.ToString("n2");
        } else {
            retVal = calc.ToString("n0");
        }

        if (amt == 0) {
        } else if (amt == 1) {
            retVal += "K";
        } else if (amt == 2) {
            retVal += "M";
        } else if (amt == 3) {
            retVal += "B";
        } else if (amt == 4) {
            retVal += "T";
        } else {
            // Past T, suffixes are two letters counting from "aa". Group 5 is "aa", 6 is "ab", 30
            // is "az" and 31 is "ba", since (31 − 5) / 26 = 1 and 26 − 26 = 0.
            string alphabet = "abcdefghijklmnopqrstuvwxyz";
            int mod = (amt - 5) / 26;
            retVal += alphabet[mod];
            retVal+= alphabet[(amt - 5) - (mod * 26)];
        }

        return retVal;
    }

    //Update
    void Update() {
        // Nothing runs until the scene reports it has loaded.
        if (!SceneLoadManager.Instance.gameIsLoaded) { return; }

        //Check Prestige Panel
        if (isPrestiging) {
            prestigeTimer += Time.deltaTime;
            if (prestigeTimer >= 5) {
                prestigeTimer = 0f;
                doPrestige();
                return;
            }
        }
        if (isContinuing) {
            continueTimer += Time.deltaTime;
            if (continueTimer >= 5) {
                continueTimer = 0f;
                doContinue();
                return;
            }
        }

        //Check if Loading Challenge Map
        if (isLoadingChallengeMap) {
            loadChallengeMapTimer += Time.deltaTime;
            if (loadChallengeMapTimer >= 5) {
                loadChallengeMapTimer = 0f;
                doChallengeMap();
                return;
            }
        }
        //Check if Ending Challenge Map
        if (isEndingChallengeMap) {
            endChallengeMapTimer += Time.deltaTime;
            if (endChallengeMapTimer >= 5) {
                endChallengeMapTimer = 0f;
                reallyEndChallengeMap();
                return;
            }
        }

        //Check if Game is Paused
        if (mainMenu.activeSelf || TowerManager.Instance.buildTowerMenu.activeSelf ||
            TowerManager.Instance.infoTowerMenu.activeSelf || defeatPanel.activeSelf ||
            defeatNewPlayerPanel.activeSelf || artifactPanel.activeSelf || packPanelMain.activeSelf || isWatchingAd || tournPanel.activeSelf ||
            isPrestiging || isContinuing || isLoadingChallengeMap || isEndingChallengeMap || challengeMapDefeatPanel.activeSelf || forceUpdatePanel.activeSelf) {
                gameIsPaused = true;
        } else {
            gameIsPaused = false;
        }

        //Leaderboard Update
        updateLeaderboardTimer += Time.deltaTime;
        updateTournLeaderboardTimer += Time.deltaTime;

        // On Android the back key closes the main menu if it is open, and otherwise quits the app.
        if (Application.platform == RuntimePlatform.Android) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                if (mainMenu.activeSelf) {
                    clickedExitButton(mainMenu);
                } else {
                    Application.Quit();
                }
            }
        }

        //Tutorial
        if (DataManager.Instance.onTutNum < 99) { return; }

        //Check Video Ad Panel
        if (videoAdTimer > 0) {
            if (GameManager.Instance.statTimePlayed >= 300) {
                videoAdTimer -= Time.deltaTime;
                if (videoAdTimer <= 0) {
                    if (Advertisement.IsReady("rewardedVideo")) {
                        videoAdButton.SetActive(true);
                    } else {
                        videoAdTimer = 60;
                    }
                }
            }
        }

        //Video Ad Boosters
        if (videoAdDmgBoostTimer > 0) {
            videoAdDmgBoostTimer -= Time.deltaTime;
            if (videoAdDmgBoostTimer <= 0) {
                videoAdDmgIcon.SetActive(false);
            }
        }
        if (videoAdGoldBoostTimer > 0) {
            videoAdGoldBoostTimer -= Time.deltaTime;
            if (videoAdGoldBoostTimer <= 0) {
                videoAdGoldIcon.SetActive(false);
            }
        }
    }
}
