using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns the waves, the orc horde and the challenge map's enemies, and keeps the enemies in play.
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

    //Awake
    void Awake() {
        //Set Instance
        Instance = this;
    }
}
