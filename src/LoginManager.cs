using PlayFab;
using UnityEngine;

/// <summary>
/// Signs in to the game's server at start and takes the events' state from the title's data:
/// the tournament phase and the bounty boss. Events the server has no data for stay at status 0.
/// </summary>
public class LoginManager : MonoBehaviour {
    public static LoginManager Instance;

    public bool isConnectedPlayfab;

    //Awake
    void Awake() {
        //Set Instance
        Instance = this;
    }

    //Start
    void Start() {
        GameManager gm = GameManager.Instance;
        isConnectedPlayfab = PlayFabServer.SignIn();
        if (!isConnectedPlayfab) {
            //Not Signed In
            gm.tournStatus = 5;
            gm.bountyStatus = 4;
            return;
        }

        TitleData data = PlayFabServer.GetTitleData();
        gm.tournStatus = data.tournament;
        if (data.bounty != null) {
            gm.bountyEnemy = data.bounty.enemy;
            gm.bountyMaxHp = data.bounty.maxHp;
            gm.bountyCurrHp = data.bounty.currHp;
            // The bounty opens at highest wave 400, where its spawn cost starts counting.
            gm.bountyStatus = gm.statHighestWave < 400 ? 1 : 3;
        }
    }
}
