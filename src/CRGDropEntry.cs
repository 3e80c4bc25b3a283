using UnityEngine;

/// <summary>
/// Marks a drop exit of a drink-bottle level (a child of drinkOutLayer); CRGTrDrinkBottle does
/// the collecting.
/// </summary>
public class CRGDropEntry : MonoBehaviour
{
}
