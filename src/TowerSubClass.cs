using System;

/// <summary>
/// What kind of tower a Tower is, beyond its melee, range or mage class.
/// </summary>
[Serializable]
public class TowerSubClass {
    public bool isExoticTower;
}
