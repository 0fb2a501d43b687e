using UnityEngine;

/// <summary>
/// Signs in to the game's server and takes the events' state from it.
/// </summary>
public class LoginManager : MonoBehaviour {
    public static LoginManager Instance;

    public bool isConnectedPlayfab;

    //Awake
    void Awake() {
        //Set Instance
        Instance = this;
    }
}
