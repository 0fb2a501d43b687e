using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the tutorial step and writes and reads the save: one file, save.json in
/// Application.persistentDataPath, holding GameManager's public fields and this manager's own.
/// </summary>
public class DataManager : MonoBehaviour {
    public static DataManager Instance;

    public int onTutNum = 1;
    // Each tower's onPlaceNum, in TowerManager.listTowers order.
    public List<int> towerPlaces = new List<int>();
    public string saveTime;

    string savePath { get { return Path.Combine(Application.persistentDataPath, "save.json"); } }

    //Awake
    void Awake() {
        //Set Instance
        Instance = this;
    }

    //Quit: the progress since the last save is kept
    void OnApplicationQuit() {
        saveData(true);
    }

    //Save
    public void saveData(bool _fullSave) {
        // Every save writes the whole file, whatever the flag.
        towerPlaces.Clear();
        for (int i = 0; i < TowerManager.Instance.listTowers.Count; i++) {
            towerPlaces.Add(TowerManager.Instance.listTowers[i].onPlaceNum);
        }
        saveTime = DateTime.Now.ToString();
        // Both objects serialize to flat JSON objects; one file holds the fields of both.
        string gameJson = JsonUtility.ToJson(GameManager.Instance, false);
        string dataJson = JsonUtility.ToJson(this, false);
        File.WriteAllText(savePath, gameJson.Substring(0, gameJson.Length - 1) + "," + dataJson.Substring(1));
    }

    //Load: returns false when there is no save
    public bool loadData() {
        if (!File.Exists(savePath)) { return false; }
        string json = File.ReadAllText(savePath);
        JsonUtility.FromJsonOverwrite(json, GameManager.Instance);
        JsonUtility.FromJsonOverwrite(json, this);

        //Map Placements
        TowerManager tm = TowerManager.Instance;
        List<TowerPlacement>[] mapPlacements = { tm.listPlacementsDungeon, tm.listPlacementsIslands, tm.listPlacementsTemple, tm.listPlacementsUndead, tm.listPlacementsDesert };
        tm.listTowerPlacements = mapPlacements[GameManager.Instance.onMapNum];

        //Towers Back on Their Placements
        for (int i = 0; i < tm.listTowers.Count && i < towerPlaces.Count; i++) {
            Tower tower = tm.listTowers[i];
            tower.onPlaceNum = towerPlaces[i];
            if (tower.onPlaceNum > 0) {
                tower.transform.position = tm.listTowerPlacements[tower.onPlaceNum - 1].transform.position;
                tm.listTowerPlacements[tower.onPlaceNum - 1].thisTower = tower;
                tm.numActiveTowers += 1;
            }
        }
        for (int i = 0; i < tm.listTowerPlacements.Count; i++) {
            tm.listTowerPlacements[i].updatePlacementObject();
        }
        return true;
    }
}
