/*
 * Declares ArtText as a subclass of CRArtText with no added members.
 */
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;
using UnityEngine.TextCore;


public class ArtText : CRArtText
{

}
