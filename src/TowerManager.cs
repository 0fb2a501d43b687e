using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the towers, the placement list of each map and the tower menus. listTowerPlacements is the
/// list of the map being played.
/// </summary>
public class TowerManager : MonoBehaviour {
    public static TowerManager Instance;

    [Header("Menus")]
    public GameObject buildTowerMenu;
    public GameObject upgradeTowerMenu;
    public GameObject infoTowerMenu;
    public GameObject rangeCircle;

    [Header("Placements")]
    public List<TowerPlacement> listTowerPlacements;
    public List<TowerPlacement> listPlacementsDungeon;
    public List<TowerPlacement> listPlacementsIslands;
    public List<TowerPlacement> listPlacementsTemple;
    public List<TowerPlacement> listPlacementsUndead;
    public List<TowerPlacement> listPlacementsDesert;
    public List<TowerPlacement> listPlacementsChallenge;

    [Header("Towers")]
    public List<Tower> listTowers;
    public TowerPlacement activePlacement;
    public Tower activeTower;
    public int numActiveTowers;

    //Awake
    void Awake() {
        //Set Instance
        Instance = this;
    }

    //Update Range Circle
    public void updateRangeCircle() {
        if (activeTower != null) {
            rangeCircle.transform.position = activeTower.transform.position;
            rangeCircle.SetActive(true);
        } else {
            rangeCircle.SetActive(false);
        }
    }
}
