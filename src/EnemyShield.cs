using UnityEngine;

/// <summary>
/// A shield shown over a shielded enemy, taken from one of UIManager's shield pools.
/// </summary>
public class EnemyShield : MonoBehaviour {
    //Return to Pool
    public void initObject() {
        gameObject.SetActive(false);
    }
}
