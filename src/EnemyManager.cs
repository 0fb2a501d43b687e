using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns the waves, the orc horde and the challenge map's enemies, one of each a second from the
/// first path point, and keeps the enemies in play. When a wave's enemies are all spawned and gone,
/// the next wave comes.
/// </summary>
public class EnemyManager : MonoBehaviour {
    public static EnemyManager Instance;

    public List<Enemy> listCurrEnemies = new List<Enemy>();
    public List<Enemy> listBountyBosses;
    public List<Transform> listUsePath;
    public Enemy enemyPrefab;
    public bool needNewWave = true;
    public int orcsInPlay;

    [Header("Challenge Map")]
    public int challengeKills;
    public double challengeEnemyHp;
    public int challengeMapEnemyCount;

    int waveSpawnsLeft;
    bool waveIsRunning;
    float spawnTimer;

    //Awake
    void Awake() {
        //Set Instance
        Instance = this;
    }

    //Update
    void Update() {
        if (!SceneLoadManager.Instance.gameIsLoaded || UIManager.Instance.gameIsPaused) { return; }

        //No Waves on the Challenge Map
        if (UIManager.Instance.isPlayingChallengeMap) {
            waveSpawnsLeft = 0;
            waveIsRunning = false;
        }

        //New Wave
        if (needNewWave) {
            needNewWave = false;
            waveSpawnsLeft = 10;
            waveIsRunning = true;
            spawnTimer = 0;
        }

        //Spawn
        spawnTimer -= Time.deltaTime;
        if (spawnTimer <= 0) {
            spawnTimer = 1f;
            if (waveSpawnsLeft > 0) {
                waveSpawnsLeft--;
                spawnEnemy(GameManager.Instance.baseEnemyHp);
            }
            if (GameManager.Instance.orcHordeActiveTime > 0) {
                spawnEnemy(GameManager.Instance.baseEnemyHp).isOrc = true;
                orcsInPlay++;
            }
            if (UIManager.Instance.challengeMapReadyToSpawn) {
                spawnEnemy(challengeEnemyHp).isChallengeEnemy = true;
                challengeMapEnemyCount++;
            }
        }

        //Next Wave
        if (waveIsRunning && waveSpawnsLeft == 0 && !hasWaveEnemies()) {
            waveIsRunning = false;
            GameManager gm = GameManager.Instance;
            gm.baseEnemyHp = gm.calcNewEnemyHp(gm.baseEnemyHp, gm.onWaveNum, gm.onWaveNum + 1);
            gm.onWaveNum++;
            if (gm.onWaveNum > gm.statHighestWave) {
                gm.statHighestWave = gm.onWaveNum;
            }
            UIManager.Instance.updateWavePanel();
            UIManager.Instance.updateBossRushButton();
            UIManager.Instance.checkForNewArtifact();
            needNewWave = true;
        }
    }

    //Spawn an Enemy with the HP the Wave Panel Shows
    Enemy spawnEnemy(double hp) {
        hp *= (1 - GameManager.Instance.auraLvl2 * 0.02f);
        hp *= (1 - GameManager.Instance.artLvl5 * 0.02f);
        Enemy newEnemy = Instantiate(enemyPrefab, listUsePath[0].position, Quaternion.identity);
        newEnemy.currHp = System.Math.Round(hp, 0);
        listCurrEnemies.Add(newEnemy);
        return newEnemy;
    }

    //Any of the Wave's Own Enemies Left
    bool hasWaveEnemies() {
        for (int i = 0; i < listCurrEnemies.Count; i++) {
            Enemy enemy = listCurrEnemies[i];
            if (!enemy.isOrc && !enemy.isBountyBoss && !enemy.isChallengeEnemy) {
                return true;
            }
        }
        return false;
    }
}
