/*
 * Declares a component whose Start and Update are empty.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class TempGameLayout : MonoBehaviour
{
    private void Start()
	{
	}

    private void Update()
	{
	}
}
