using UnityEngine;

/// <summary>
/// Moves a UI object to a target transform at speed units per second. While moving it is listed
/// in CRMrgGameTask.uiObjMoveList, whose Update calls MoveUiGameObjProcess each frame; on arrival
/// it leaves the list and sends arriveMessage to its own object.
/// </summary>
public class CRUiGameObjectMoveCtrl : MonoBehaviour
{
    public float speed = 1500f;
    private Transform target;
    private string arriveMessage;
    private float delay;

    public void StartMove(Transform target, float delay, string arriveMessage)
    {
        this.target = target;
        this.delay = delay;
        this.arriveMessage = arriveMessage;
        if (!CRMrgGameTask.Instance.uiObjMoveList.Contains(this))
        {
            CRMrgGameTask.Instance.uiObjMoveList.Add(this);
        }
    }

    public void MoveUiGameObjProcess()
    {
        if (delay > 0f)
        {
            delay -= Time.deltaTime;
            return;
        }
        Vector3 to = target.position;
        // Speed is in canvas units; the step is scaled to world units by the object's scale.
        float step = speed * Time.deltaTime * Mathf.Max(transform.lossyScale.x, 0.0001f);
        transform.position = Vector3.MoveTowards(transform.position, to, step);
        if (Vector3.Distance(transform.position, to) <= 0.001f)
        {
            CRMrgGameTask.Instance.RemoveUiObjFromList(this);
            SendMessage(arriveMessage, SendMessageOptions.DontRequireReceiver);
        }
    }
}
