using UnityEngine;

/// <summary>
/// A slot a tower can stand on. Its material shows whether it is empty, or which class of tower is
/// on it.
/// </summary>
public class TowerPlacement : MonoBehaviour {
    public Tower thisTower;

    //Update Placement Material
    public void updatePlacementObject() {
        Material mat = UIManager.Instance.matPlacementUnlockedInactive;
        if (thisTower != null) {
            if (thisTower.towerClass == Tower.classMelee) {
                mat = UIManager.Instance.matPlacementUnlockedMelee;
            } else if (thisTower.towerClass == Tower.classRange) {
                mat = UIManager.Instance.matPlacementUnlockedRange;
            } else {
                mat = UIManager.Instance.matPlacementUnlockedMage;
            }
        }
        GetComponent<Renderer>().material = mat;
    }
}
