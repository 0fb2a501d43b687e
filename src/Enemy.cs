using UnityEngine;

/// <summary>
/// An enemy on the path.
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
    public string skillText;

    [Header("State")]
    public bool isInGameArea;
    public float waitToMoveTimer;

    //Take Damage
    public void takeDamage(double dmg, bool isCrit, Tower fromTower, bool isDot, bool isSpell) {
    }

    //Freeze
    public void applyFreeze(float seconds) {
    }

    //Go Idle
    public void makeGoIdle() {
    }
}
