/*
 * When a drag ends and a cellClicked handler is set, moves this object onto the scene's Canvas
 * while keeping its world position. It then puts DisabledButton on top of the Canvas, hides any
 * tutorial overlay and reports the object's position, now local to the Canvas, together with its
 * id.
 */
using UnityEngine;
using DG;


/// <summary>
/// 未打开关卡解锁
/// </summary>
public class StarUnlockAni : MonoBehaviour
{

    public CellClicked cellClicked;
    private GameObject buttonParent;
    public int id;
    public int index;
    public GameObject energy;
    private GameObject canvas;
    public bool isAni;
    public delegate void CellClicked(Vector3 pos, int id);


    void Start()
    {
        buttonParent = transform.parent.gameObject;
    }

    public void OnEndDrag()
    {
        if (cellClicked != null)
        {
            canvas = GameObject.Find("Canvas");
            Transform p_temp = transform.parent;
            transform.SetParent(canvas.transform, true);

            canvas.transform.Find("DisabledButton").SetAsLastSibling();             //DisabledButton放置于Canvas的最下层(点击消除)

            if (canvas.transform.Find("GuidanceTutorial(Clone)") != null)            //点击时GuidanceTutorial(新手引导)激活状态则进行隐藏
            {
                canvas.transform.Find("GuidanceTutorial(Clone)").gameObject.SetActive(false);
            }


            cellClicked(transform.localPosition, id);
            // With isAni false the object goes straight back to its previous parent; with isAni
            // true it stays on the Canvas after this method.
            if (!isAni)
            {
                transform.SetParent(p_temp, true);//解锁动画结束后再返回原来位置
            }
        }
    }

    public void AniWait()
    {
    }


}
