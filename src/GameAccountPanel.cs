using UnityEngine;

/// <summary>
/// End-of-level account panel. Only its kinds are used by the code: GameAccountAdPanel picks the
/// prefab of a kind through GameAccountPanelPrefab.
/// </summary>
public class GameAccountPanel : MonoBehaviour
{
    public enum Type
    {
        Win = 0,
        Lose = 1,
    }
}
