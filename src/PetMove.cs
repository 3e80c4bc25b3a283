/*
 * Slides its GameObject sideways with iTween. PlayAnimation moves it out to the canvas width and
 * then calls refresh; EndMove snaps it to the left edge and eases it back to the x it had at
 * Start. PetAni tweens x from myPos to 0 and then raises the table.
 */
using UnityEngine;
using DG;

public class PetMove : MonoBehaviour
{
    public delegate void RefreshPet();

    public RefreshPet refresh; 

    public GameObject bgPanel;
    public GameObject table;
    public TableMove move = null;

    private float tragetX = 0;
    void Start()
    {
        move = table.GetComponent("TableMove") as TableMove;
        tragetX = transform.localPosition.x;
    }

    public void PetAni(float myPos, float toPos) {
        // iTween calls PetPosMove each frame and TableMove when done, both by name; toPos is not
        // read.
        iTween.ValueTo(gameObject, iTween.Hash("from",myPos,"to",0,"time",1.0f,"onupdate", "PetPosMove", "easeType", "easeOutBack ", "onupdatetarget", gameObject, "oncomplete", "TableMove"));
    }

    public void ChangPos(float myPos, float toPos) {
        // Places the object at x 0 without a tween and opens the table's button.
        PetPosMove(0);
        move.OpenButton();
    }

    void PetPosMove(float x) {
        Vector3 pos = transform.localPosition;
        Vector3 tempPos = new Vector3(x, pos.y, pos.z);
        transform.localPosition = tempPos;
    }

    public void PlayAnimation() {
        iTween.MoveTo(gameObject, iTween.Hash("x", CRScaleCanvas.Canvas.GetComponent<RectTransform>().rect.width, "islocal", true, "easeType", "easeOutBack", "time", 0.5f, "oncomplete", "Refres"));
    }

    public void EndMove() {
        PetPosMove(-CRScaleCanvas.Canvas.GetComponent<RectTransform>().rect.width);
        iTween.MoveTo(gameObject, iTween.Hash("x", tragetX, "islocal", true, "easeType", "easeOutBack", "time", 0.5f));
    }

    public void Refres() {
        if (refresh != null) {
            refresh();
        }
    }

    public void TableMove() {
        move.TableMoveUp("OpenButton");
    }

}
