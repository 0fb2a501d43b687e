/*
 * Builds the whole scene from code before the first frame runs. build resets the engine and adds
 * one object per manager. It then fills each manager's empty public Unity-object fields with new
 * objects named after the field, so GameObject.Find can reach them by that name. UIManager is then
 * rearranged: the parents table nests objects, and an activation pass shows or hides each one from
 * its name and whether it now has a parent. The towers step reads maps that the UI fill created,
 * so it must run after the UI step; enemies come last. values is shared with the host's show
 * command to walk a field's objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene, as Unity's player loads it: one object per manager, and an object named
/// after each Unity-object field of UIManager (list items add their index). The tests build the
/// same scene.
/// </summary>
public static class SceneBuilder {
    // How many items a list holds; the other lists are empty.
    static readonly Dictionary<string, int> listCounts = new Dictionary<string, int> {
        { "listMaps", 5 }, { "mainMenuButtons", 6 }, { "mainMenuPanels", 6 }, { "mainMenuIcons", 6 },
        { "listSkillSprites", 9 }, { "particlesRainOfFire", 3 }, { "particlesDeathAwaits", 3 },
    };

    // UIManager's GameObjects that show at start; the others are hidden unless they sit inside a
    // parent below (panels, notices and the WebGL store buttons stay hidden there too).
    static readonly Regex shownAtStart = new Regex("^(loadingScreen|mainCamera|combatUiParent|combatObjectsParent|tutParentForMovingThings)$");
    // UIManager's images and texts that are hidden at start; the others show.
    static readonly Regex hiddenAtStart = new Regex("^(prestigeWhiteBg|skillFill(Yellow|Grey)\\d|skillTimeText\\d|(bounty|tournament|challengeMap|epicBoss|orcHorde|bossRush)Image)$");
    // Which of UIManager's objects sit inside which, so that they hide with their parent.
    const string parents =
        "offGoldNoIap: offGoldNoIapTimeText offGoldNoIapGoldText offGoldNoIapDescText offGoldNoIapKongButton;" +
        "offGoldYesIap: offGoldYesIapTimeText offGoldYesIapGoldText;" +
        "videoAdPanel: videoAdExitButton videoAdDesc videoAdIcon1 videoAdIcon2 videoAdIcon3 videoAdIcon4 videoAdRewardText videoAdTotalBonusText videoAdWatchButton videoAdCollectButton adMilestoneNo adMilestoneYes;" +
        "adMilestoneNo: adMilestoneNoProgressText adMilestoneNoSlider;" +
        "dailyPlayPanel: dailyPlayConsecDaysText dailyPlayGoldText dailyPlayBpText dailyPlayGemText;" +
        "mainMenu: mainMenuIcon mainMenuTitle mainMenuButtonSelectedBg mainMenuButtons mainMenuPanels;" +
        "mainMenuPanels0: heroUnlockPanel heroViewPanel heroButtonSelectBg heroButtonUnlock heroButtonView heroButtonUnlockText heroButtonViewText;" +
        "mainMenuPanels1: researchPanel runestonesPanel treePanel researchSelectBg researchButton runestonesButton treeButton researchButtonText runestonesButtonText treeButtonText;" +
        "researchPanel: resMenuContent;" +
        "mainMenuPanels2: artifactsPanel cardsPanel collectionsSelectBg artifactsButton cardsButton artifactsButtonText cardsButtonText;" +
        "mainMenuPanels3: achievementsPanel missionsPanel challengesButtonSelectBg achievementsButton missionsButton achievementsButtonText missionsButtonText innerAchieveNotif innerMissionNotif;" +
        "mainMenuPanels4: settingsPanel faqPanel changeLogPanel settingsButtonSelectBg settingsButton faqButton changeLogButton settingsButtonText faqButtonText changeLogButtonText;" +
        "tournNaPanel: tournNaConnectedPanel tournNaNotConnectedPanel;" +
        "tournNaConnectedPanel: tournNaTimeText;" +
        "orcHordePanel: orcHordeKillsText orcHordePlayButton orcHordePlayButtonText;" +
        "challengeMapPanel: challengeMapKillRecordText challengeMapPlayButton challengeMapPlayButtonText;" +
        "challengeMapDefeatPanel: challengeMapDefeatPanelKillsText challengeMapDefeatPanelRecordKillsText challengeMapDefeatPanelRewardText;" +
        "bountyPanel: bountyNotHighEnoughWave bountyReadyToPlay bountyNotConnected;" +
        "bountyReadyToPlay: bountyBossNameText bountyBossSkillText bountyBossSlider bountyBossHpText bountyReadyToPlaySpawnsRem bountyReadyToPlaySpawnsRemNo bountyReadyToPlaySpawnCover bountyReadyToPlayActiveCover;" +
        "bountyReadyToPlaySpawnsRem: spawnsRemText;" +
        "bountyReadyToPlaySpawnsRemNo: spawnsBuyButton spawnsBuyText1 spawnsBuyText2;" +
        "packPanelMain: packPanelStarter packPanelPro packPanelEpic;" +
        "packPanelStarter: packStarterTimeText packStarterKongButton;" +
        "packPanelPro: packProTimeText packProKongButton;" +
        "packPanelEpic: packEpicTimeText packEpicKongButton;" +
        "iapAdPanel: iapAdPanelMobile iapAdPanelKong;" +
        "highestWavePanel: highestWavePanelText;" +
        "defeatNewPlayerPanel: defeatNewPlayerWaveText;" +
        "bountyImage: bountyText bountyImage1 bountyNotif;" +
        "tournamentImage: tournamentText tournamentNotif;" +
        "challengeMapImage: challengeMapText challengeMapImage1 challengeMapImage2;" +
        "epicBossImage: epicBossText epicBossImage1;" +
        "orcHordeImage: orcHordeText;" +
        "bossRushImage: bossRushText bossRushImage1";

    //Build
    public static void build() {
        Engine.reset();
        new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("DataManager").AddComponent<DataManager>();
        new GameObject("SceneLoadManager").AddComponent<SceneLoadManager>();
        new GameObject("LoginManager").AddComponent<LoginManager>();
        TowerManager towerManager = new GameObject("TowerManager").AddComponent<TowerManager>();
        EnemyManager enemyManager = new GameObject("EnemyManager").AddComponent<EnemyManager>();
        // The audio source is set before fill because fill skips fields that already hold a value;
        // otherwise the field would get a separate object named audioSource instead of a source on
        // the manager's own object.
        SoundManager soundManager = new GameObject("SoundManager").AddComponent<SoundManager>();
        soundManager.audioSource = soundManager.gameObject.AddComponent<AudioSource>();
        fill(soundManager);
        MusicManager musicManager = new GameObject("MusicManager").AddComponent<MusicManager>();
        musicManager.audioSource = musicManager.gameObject.AddComponent<AudioSource>();
        fill(musicManager);
        UIManager ui = new GameObject("UIManager").AddComponent<UIManager>();
        buildUi(ui);
        // buildTowers reads ui.listMaps and ui.mapChallenge, which only exist once buildUi has run
        // fill, so this order must stay.
        buildTowers(towerManager, ui);
        buildEnemies(enemyManager);
    }

    static void buildUi(UIManager ui) {
        // Set before fill, which leaves non-null fields alone, so the six titles survive; index 1
        // is Research, the same index as the button taken for resMainButton below.
        ui.mainMenuTitles = new List<string> { "Heroes", "Research", "Collections", "Challenges", "Settings", "Store" };
        fill(ui);
        // Must follow fill, since mainMenuButtons only becomes a list of six items there.
        ui.resMainButton = ui.mainMenuButtons[1];
        // Each entry reads parent: children. A name is either one field's object or a list field
        // whose items fill named with an index suffix; e.g. mainMenuPanels has no object of that
        // name, so the loop below finds mainMenuPanels0 to mainMenuPanels5, and a parent such as
        // mainMenuPanels3 is one such item.
        foreach (string entry in parents.Split(';')) {
            string[] parts = entry.Split(':');
            Transform parent = GameObject.Find(parts[0]).transform;
            foreach (string child in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
                List<GameObject> items = new List<GameObject>();
                GameObject one = GameObject.Find(child);
                if (one != null) { items.Add(one); }
                // Only tried when no single object has the name; it stops at the first missing
                // index, so items must be numbered from 0 without gaps, as fill makes them.
                for (int i = 0; one == null && GameObject.Find(child + i) != null; i++) { items.Add(GameObject.Find(child + i)); }
                // true keeps each item's world position while its parent changes.
                foreach (GameObject item in items) { item.transform.SetParent(parent, true); }
            }
        }
        // Runs after the parenting, since whether a GameObject shows depends on it now having a
        // parent.
        foreach (FieldInfo f in typeof(UIManager).GetFields()) {
            foreach (object value in values(f.GetValue(ui))) {
                // Only GameObject and Graphic values are touched; other components, such as
                // buttons, keep the active state their object was made with, and null fields are
                // passed over.
                if (value is GameObject) {
                    GameObject go = (GameObject)value;
                    // A nested GameObject is set active unless its name contains Panel, Notif or
                    // Kong, yet stays out of sight while its parent is hidden; e.g. adMilestoneNo
                    // inside videoAdPanel is active but shows only once videoAdPanel does, while
                    // tournNaConnectedPanel stays inactive even inside tournNaPanel.
                    bool inPanel = go.transform.parent != null && !Regex.IsMatch(go.name, "Panel|Notif|Kong");
                    go.SetActive(shownAtStart.IsMatch(go.name) || inPanel);
                } else if (value is Graphic) {
                    ((Graphic)value).gameObject.SetActive(!hiddenAtStart.IsMatch(((Graphic)value).name));
                }
            }
        }
    }

    /// <summary>
    /// Makes the hidden tower menus, six numbered placements on each of six maps, and four towers.
    /// </summary>
    static void buildTowers(TowerManager towerManager, UIManager ui) {
        towerManager.buildTowerMenu = new GameObject("buildTowerMenu", typeof(RectTransform));
        towerManager.upgradeTowerMenu = new GameObject("upgradeTowerMenu", typeof(RectTransform));
        towerManager.infoTowerMenu = new GameObject("infoTowerMenu", typeof(RectTransform));
        towerManager.rangeCircle = new GameObject("rangeCircle");
        towerManager.listTowers = new List<Tower>();
        // The info menu's two texts are parented into it so they hide with it; the host's show
        // lists them only while the menu is active in the hierarchy.
        TowerInfoMenu info = towerManager.infoTowerMenu.AddComponent<TowerInfoMenu>();
        info.towerNameText = (Text)make(typeof(Text), "towerNameText");
        info.towerDpsText = (Text)make(typeof(Text), "towerDpsText");
        info.towerNameText.transform.SetParent(info.transform, true);
        info.towerDpsText.transform.SetParent(info.transform, true);
        towerManager.buildTowerMenu.SetActive(false);
        towerManager.upgradeTowerMenu.SetActive(false);
        towerManager.infoTowerMenu.SetActive(false);
        towerManager.rangeCircle.SetActive(false);
        string[] maps = { "Dungeon", "Islands", "Temple", "Undead", "Desert", "Challenge" };
        for (int m = 0; m < maps.Length; m++) {
            // listMaps holds 5 items from listCounts, so m = 5, Challenge, falls to mapChallenge.
            GameObject map = m < ui.listMaps.Count ? ui.listMaps[m] : ui.mapChallenge;
            List<TowerPlacement> list = new List<TowerPlacement>();
            for (int i = 0; i < 6; i++) {
                // Names run from placementDungeon1 to placementDungeon6; the 1-based suffix
                // matches onPlaceNum, which DataManager.loadData turns into the index onPlaceNum -
                // 1.
                GameObject go = new GameObject("placement" + maps[m] + (i + 1), typeof(Renderer));
                go.transform.SetParent(map.transform, true);
                // Maps sit 20 units apart on x and placements 2 apart within a map; e.g. Temple (m
                // = 2), placement 3 (i = 2) is at x = 44, z = 4.
                go.transform.position = new Vector3(m * 20 + i * 2, 0, 4);
                list.Add(go.AddComponent<TowerPlacement>());
            }
            // Found by name, so TowerManager needs a public field listPlacements plus each map
            // name, Challenge included; if one is missing, GetField returns null and this call
            // throws.
            typeof(TowerManager).GetField("listPlacements" + maps[m]).SetValue(towerManager, list);
        }
        // The Dungeon list is the one in use until a load picks one by onMapNum.
        towerManager.listTowerPlacements = towerManager.listPlacementsDungeon;
        addTower(towerManager, "Knight", Tower.classMelee, false, 10, 1f);
        addTower(towerManager, "Archer", Tower.classRange, false, 6, 1.5f);
        addTower(towerManager, "Wizard", Tower.classMage, false, 20, 0.5f);
        addTower(towerManager, "Phoenix", Tower.classMage, true, 40, 1.25f);
    }

    static void addTower(TowerManager towerManager, string name, int towerClass, bool exotic, double damage, float attackSpeed) {
        Tower tower = new GameObject(name).AddComponent<Tower>();
        tower.towerClass = towerClass;
        tower.subClass.isExoticTower = exotic;
        tower.damage = damage;
        tower.attackSpeed = attackSpeed;
        // Every tower starts at y = 65, away from the placements at y = 0, until it is put on one.
        tower.transform.position = new Vector3(0, 65, 0);
        towerManager.listTowers.Add(tower);
    }

    static void buildEnemies(EnemyManager enemyManager) {
        // Enemies walk these points in list order: 10 units along x, then 10 along z.
        Vector3[] points = { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 10) };
        enemyManager.listUsePath = new List<Transform>();
        for (int i = 0; i < points.Length; i++) {
            Transform point = new GameObject("pathPoint" + i).transform;
            point.position = points[i];
            enemyManager.listUsePath.Add(point);
        }
        // The plain Orc is the template that wave, orc horde and challenge map spawns all copy.
        enemyManager.enemyPrefab = addEnemy("Orc", false, null);
        // An index in this list is GameManager.bountyEnemy, so 0 is Ogre Chief and 2 is Sand Wyrm;
        // the skill text is what getBountySkillText returns.
        enemyManager.listBountyBosses = new List<Enemy> {
            addEnemy("Ogre Chief", true, "Takes half damage from melee towers."),
            addEnemy("Bone Dragon", true, "Heals 5% of its HP every 10 seconds."),
            addEnemy("Sand Wyrm", true, "Moves faster below half HP."),
        };
    }

    static Enemy addEnemy(string name, bool bountyBoss, string skillText) {
        GameObject prefab = new GameObject(name);
        // Hidden before the Enemy is added, so the template itself stays out of the frames'
        // updates.
        prefab.SetActive(false);
        Enemy enemy = prefab.AddComponent<Enemy>();
        enemy.isBountyBoss = bountyBoss;
        enemy.skillText = skillText;
        // Bounty bosses walk at 1 unit a second; other enemies keep the Enemy default of 2.
        if (bountyBoss) { enemy.speed = 1f; }
        return enemy;
    }

    // Gives each empty Unity-object field of a component an object named after the field.
    static void fill(Component component) {
        // GetFields lists only public instance fields, so private ones are never filled.
        foreach (FieldInfo f in component.GetType().GetFields()) {
            Type t = f.FieldType;
            // Fields that already hold something are kept, which is why build and buildUi set some
            // fields before calling this.
            if (f.GetValue(component) != null) { continue; }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                IList list = (IList)Activator.CreateInstance(t);
                int count;
                // A list field missing from listCounts gets a count of 0 from TryGetValue and
                // stays an empty list; e.g. listMaps gets listMaps0 to listMaps4.
                listCounts.TryGetValue(f.Name, out count);
                for (int i = 0; i < count; i++) { list.Add(make(t.GetGenericArguments()[0], f.Name + i)); }
                f.SetValue(component, list);
            } else if (typeof(UnityEngine.Object).IsAssignableFrom(t)) {
                // Any other Unity object type gets one new object named after the field; fields of
                // other types, such as ints and strings, are left as they are.
                f.SetValue(component, make(t, f.Name));
            }
        }
    }

    /// <summary>
    /// A component or GameObject gets a new object carrying a RectTransform; a Unity object that is
    /// not a component is created directly and only named.
    /// </summary>
    static object make(Type t, string name) {
        if (t == typeof(GameObject)) { return new GameObject(name, typeof(RectTransform)); }
        if (!typeof(Component).IsAssignableFrom(t)) {
            UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(t);
            asset.name = name;
            return asset;
        }
        GameObject go = new GameObject(name, typeof(RectTransform));
        // A Transform field gets the new object's own transform instead of an added component.
        if (typeof(Transform).IsAssignableFrom(t)) { return go.transform; }
        if (t == typeof(Button)) {
            // A button gets a child named with Label added, which holds a Text.
            new GameObject(name + "Label", typeof(RectTransform), typeof(Text)).transform.SetParent(go.transform, true);
        }
        return go.AddComponent(t);
    }

    // A field's objects: the value itself, or a list's items.
    public static IEnumerable values(object value) {
        // A null value comes back as one null item, which the callers' type checks pass over.
        return value is IList ? (IList)value : new object[] { value };
    }
}
