/*
 * Exposes CRGDrinkBottle under the name GDrinkBottle, adding no members.
 */
using UnityEngine;

public class GDrinkBottle : CRGDrinkBottle
{
}
