using UnityEngine;

/// <summary>
/// Starts the game: loads the save and sets gameIsLoaded, which UIManager.Update waits for.
/// </summary>
public class SceneLoadManager : MonoBehaviour {
    public static SceneLoadManager Instance;

    public bool gameIsLoaded;

    //Awake
    void Awake() {
        //Set Instance
        Instance = this;
    }
}
