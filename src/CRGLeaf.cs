/*
 * Inert grid element; waking turns off vanishing, transforming and spade removal.
 */
using UnityEngine;

public class CRGLeaf : GIElement {

	void Awake () {
		base.Awake ();
		vanished=false;
		transed=false;
		canDisBySpade=false;
	}
	
	void Start () {
		base.Start ();
	}
	
}
