using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's avatar on the map. It jumps between level buttons along the Bezier set by
/// PointInit, and while isStandBy is set and it is not moving, the icon bobs every two seconds.
/// myLocationId is the level the player stands on.
/// </summary>
public class PlayerMoveAni : MonoBehaviour
{
    public ItweenUI iconAni;
    public SaAvatar avatar;
    public Text nameText;

    [HideInInspector]
    public int myLocationId;
    [HideInInspector]
    public bool isStandBy;
    [HideInInspector]
    public ItweenUI.CallBackNoKey callBackNoKey;

    private Vector3 p0, p1, p2, p3;
    private bool isMoving;
    private float standByTimer;

    void Start()
    {
        RefreshPlayerIcon();
    }

    void Update()
    {
        if (isStandBy && !isMoving)
        {
            standByTimer += Time.deltaTime;
            if (standByTimer >= 2f)
            {
                standByTimer = 0f;
                iconAni.PlayerMoveDown();
            }
        }
    }

    public void RefreshPlayerIcon()
    {
        avatar.SetPicture(SaFBData.Current.Account.picture);
        string name = SaFBData.Current.Account.name;
        nameText.text = string.IsNullOrEmpty(name) ? "player" : name;
    }

    public void PlayerJumpAni()
    {
        iconAni.PlayerJumpAni();
    }

    public void PointInit(Vector3 point0, Vector3 point1, Vector3 point2, Vector3 point3)
    {
        p0 = point0;
        p1 = point1;
        p2 = point2;
        p3 = point3;
    }

    public void PlayerMove()
    {
        isMoving = true;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.8f, "easeType", "easeInOutSine",
            "onupdate", "BezierMove", "onupdatetarget", gameObject,
            "oncomplete", "MoveOver", "oncompletetarget", gameObject));
    }

    void BezierMove(float t)
    {
        transform.localPosition = DG.Utils.CalculateBezierPoint(t, p0, p1, p2, p3);
    }

    void MoveOver()
    {
        isMoving = false;
        standByTimer = 0f;
        if (callBackNoKey != null)
        {
            callBackNoKey();
        }
    }
}
