using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An enemy on the path. It walks the path points at a steady speed unless it is waiting, frozen or
/// idle, or the game is paused. Armour takes damage before HP.
/// </summary>
public class Enemy : MonoBehaviour {
    [Header("Stats")]
    public double currHp;
    public double armorHp;
    public int shieldType;
    public EnemyShield shieldObject;
    public float speed = 2f;

    [Header("Kinds")]
    public bool isMiniBoss;
    public bool isBoss;
    public bool isChestMimic;
    public bool isEpicBoss;
    public bool isBountyBoss;
    public bool isOrc;
    public bool isChallengeEnemy;
    public string skillText;

    [Header("State")]
    public bool isInGameArea;
    public float waitToMoveTimer;
    float freezeTimer;
    bool isIdle;
    int onPathPoint;

    //Start
    void Start() {
        isInGameArea = true;
        // A bounty boss comes back with the HP the server keeps for it.
        if (isBountyBoss) {
            currHp = GameManager.Instance.bountyCurrHp;
        }
    }

    //Update
    void Update() {
        if (UIManager.Instance.gameIsPaused || isIdle) { return; }
        if (freezeTimer > 0) {
            freezeTimer -= Time.deltaTime;
            return;
        }
        if (waitToMoveTimer > 0) {
            waitToMoveTimer -= Time.deltaTime;
            return;
        }

        //Walk the Path
        List<Transform> path = EnemyManager.Instance.listUsePath;
        Vector3 target = path[onPathPoint].position;
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        if (Vector3.Distance(transform.position, target) < 0.001f) {
            onPathPoint++;
            if (onPathPoint >= path.Count) {
                reachedEnd();
            }
        }
    }

    //Take Damage
    public void takeDamage(double dmg, bool isCrit, Tower fromTower, bool isDot, bool isSpell) {
        //Armor First
        if (armorHp > 0) {
            double absorbed = System.Math.Min(armorHp, dmg);
            armorHp -= absorbed;
            dmg -= absorbed;
        }
        currHp -= dmg;
        if (isBountyBoss) {
            GameManager.Instance.bountyCurrHp = System.Math.Max(currHp, 0);
        }
        if (currHp <= 0) {
            die();
        }
    }

    //Freeze
    public void applyFreeze(float seconds) {
        freezeTimer = seconds;
    }

    //Go Idle
    public void makeGoIdle() {
        isIdle = true;
    }

    //Die
    void die() {
        EnemyManager.Instance.listCurrEnemies.Remove(this);
        if (isChallengeEnemy) {
            EnemyManager.Instance.challengeKills++;
            UIManager.Instance.updateWavePanel();
        }
        if (isOrc) {
            EnemyManager.Instance.orcsInPlay--;
            GameManager.Instance.statOrcHordeKills++;
        }
        Destroy(gameObject);
    }

    //On Destroy: a bounty boss gone any way frees the spawn
    void OnDestroy() {
        if (isBountyBoss) {
            GameManager.Instance.bountyIsSpawned = false;
        }
    }

    //Reached the End of the Path
    void reachedEnd() {
        isInGameArea = false;
        if (isBountyBoss) {
            // The bounty boss leaves with the HP it has left.
            EnemyManager.Instance.listCurrEnemies.Remove(this);
            Destroy(gameObject);
            return;
        }
        // Any other enemy stays at the end until the defeat choice clears the enemies.
        isIdle = true;
        if (isChallengeEnemy) {
            // The first leak ends the challenge map.
            if (UIManager.Instance.isPlayingChallengeMap) {
                UIManager.Instance.endChallengeMap();
            }
        } else if (DataManager.Instance.onTutNum < 99) {
            UIManager.Instance.defeatNewPlayerWaveText.text = "Wave " + GameManager.Instance.onWaveNum;
            UIManager.Instance.defeatNewPlayerPanel.SetActive(true);
        } else {
            UIManager.Instance.defeatPanel.SetActive(true);
        }
    }
}
