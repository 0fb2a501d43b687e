using UnityEngine;

/// <summary>
/// Declared for UIManager's pools; nothing in this build calls it.
/// </summary>
public class GoldDrop : MonoBehaviour {
}
