/*
 * Moves a background horizontally and keeps a pet in step with it, then reports through a callback
 * when the move has settled. Move animates the shift and lets iTween call PetMove when it
 * finishes, while ChangPos jumps at once and calls PetMove on a timer. In both paths the pet's own
 * PetMove component is told its current x and petDistance.
 */
using UnityEngine;
using Spine.Unity;

public class Bg1Move : MonoBehaviour
{
    public GameObject pet;
    public float distance;
    public float petDistance;
    public delegate void RefreshPet(int index);
    public int index;
    public RefreshPet refreshPet;

    void Start()
    {
            
    }

    public void Move()
    {
        // Slides by distance in local x over 0.5 s; iTween's oncomplete sends "PetMove" to this
        // object, so the callback fires only after the slide ends.
        iTween.MoveTo(gameObject, iTween.Hash("x", transform.localPosition.x + distance, "islocal", true,
                "time", 0.5f, "easeType", "easeInOutQuad", "loopType", "none", "delay", 0, "oncomplete", "PetMove"));

        PetMove tempScript = pet.GetComponent<PetMove>();
        // The pet starts its own animation at the same moment as the background tween, using its
        // position before any shift.
        tempScript.PetAni(pet.transform.localPosition.x, petDistance);
    }

    /// <summary>
    /// Instant counterpart of Move: the background jumps by distance, and the callback is delayed
    /// 0.6 s rather than tied to a tween.
    /// </summary>
    public void ChangPos()
    {
        Vector3 oriPos = transform.localPosition;
        transform.localPosition = new Vector3(oriPos.x + distance, oriPos.y, oriPos.z);
        PetMove tempScript = pet.GetComponent<PetMove>();
        tempScript.ChangPos(pet.transform.localPosition.x, petDistance);
        Invoke("PetMove", 0.6f);
    }

    void BgPosMove(float x)
    {
        Vector3 oriPos = transform.localPosition;
        transform.localPosition = new Vector3(oriPos.x + x, oriPos.y, oriPos.z);
    }

    /// <summary>
    /// Reports this background's index to whoever assigned refreshPet; with no listener nothing
    /// happens.
    /// </summary>
    public void PetMove()
    {
        if (refreshPet != null)
        {
            refreshPet(index);
        }
    }
}
