using UnityEngine;

/// <summary>
/// Keeps the tutorial step and writes and reads the save.
/// </summary>
public class DataManager : MonoBehaviour {
    public static DataManager Instance;

    public int onTutNum = 1;

    //Awake
    void Awake() {
        //Set Instance
        Instance = this;
    }

    //Save
    public void saveData(bool _fullSave) {
    }
}
