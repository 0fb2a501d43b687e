using UnityEngine;

/// <summary>
/// A tower. onPlaceNum and onPlaceNumChallenge are 1-based slots on the current map's and the
/// challenge map's placement lists; 0 means not placed.
/// </summary>
public class Tower : MonoBehaviour {
    //Classes
    public const int classMelee = 0;
    public const int classRange = 1;
    public const int classMage = 2;

    public int towerClass;
    public TowerSubClass subClass = new TowerSubClass();
    public double damage;
    public float attackSpeed;
    public int onPlaceNum;
    public int onPlaceNumChallenge;

    //Get DPS
    public double getDps(bool withBoosts, bool withSkills, bool withCrits) {
        // Damage times attacks a second. The skill and crit flags have no stats in this build.
        double dps = damage * attackSpeed;
        if (withBoosts) {
            // The video ad boost doubles damage while it runs, and each ad milestone adds 10%, as
            // the ad panel's "+N% Dmg" says.
            if (UIManager.Instance.videoAdDmgBoostTimer > 0) {
                dps *= 2;
            }
            dps *= 1 + GameManager.Instance.adMilestones * 0.1;
        }
        return dps;
    }
}
