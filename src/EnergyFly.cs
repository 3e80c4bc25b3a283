/*
 * Flying energy effect: after a pause it swaps from the pet particle to the fly particle, tweens
 * to a target position and then reports arrival. The callback runs once, and the object destroys
 * itself in the same step.
 */
using UnityEngine;
using System.Collections;

public class EnergyFly : MonoBehaviour
{
    public delegate void CellClicked(GameObject obj);
    public CellClicked cellClicked;
    public GameObject gameObj;
    public int id;
    public int index;

	// Use this for initialization
	void Start () 
    {
        // Both particle renderers get sorting order 110 so they draw above lower-ordered sprites.
        transform.Find("PetParticle").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 110;
        transform.Find("FlyParticle").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 110;

    }

    public void EnergyMove(Vector3 pos)
    {
        StartCoroutine(StartWait(pos));
    }

    IEnumerator StartWait(Vector3 pos)
    {        
        // The 0.8 s wait, plus the tween's own 0.2 s delay, means the flight starts about 1 s
        // after EnergyMove.
        yield return new WaitForSeconds(0.8f);

        transform.Find("PetParticle").gameObject.SetActive(false);
        transform.Find("FlyParticle").gameObject.SetActive(true);

        iTween.MoveTo(gameObject, iTween.Hash("position", pos, "islocal", true,
            "delay", 0.2f, "time", 0.8f, "easeType", "easeOutExpo ", "loopType", "none", "oncomplete", "EnergyUp"));
    }


    /// <summary>
    /// Clears the callback before destroying so it cannot fire twice; when no callback was set, the
    /// object is left in place.
    /// </summary>
    void EnergyUp()
    {
        if (cellClicked != null)
        {
            cellClicked(gameObj);
            cellClicked = null;
            Destroy(gameObject);
        }        
    }
}
