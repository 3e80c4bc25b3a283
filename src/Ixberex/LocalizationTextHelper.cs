/*
 * Fetches localized text from I2 Localization by the enum key's name, logging every lookup and
 * logging an error when the result equals string.Empty.
 */
using UnityEngine;

namespace Ixberex
{
	public class LocalizationTextHelper
	{
    public static string GetLocalTextByKey(eLocalTextKey nTextKey)
    {
        Debug.Log("Get Local Text By Key:" + nTextKey.ToString());
        string nLocalText = I2.Loc.ScriptLocalization.Get(nTextKey.ToString());
        if (nLocalText == string.Empty)
        {
            Debug.LogError("Key:" + nTextKey.ToString() + " is Not Find!");
        }
        return nLocalText;
    }
	}
}
