using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tower info menu. When it opens it shows its tower's name and DPS.
/// </summary>
public class TowerInfoMenu : MonoBehaviour {
    public Tower thisTower;
    public Text towerNameText;
    public Text towerDpsText;

    //On Enable
    void OnEnable() {
        if (thisTower == null) { return; }
        towerNameText.text = thisTower.name;
        double dps = System.Math.Round(thisTower.getDps(true, false, false), 0);
        towerDpsText.text = UIManager.Instance.convertNumberFormat(dps.ToString("0")) + " DPS";
    }
}
