using UnityEngine;

/// <summary>
/// Seat data of a board cell. Every child of a level's frameLayer carries one (GSeat); a wall
/// element carries one too, whose closed edges block the cell it stands in.
/// </summary>
public class GISeat : MonoBehaviour
{
    public GSeatProperty propSeat = new GSeatProperty();
}
