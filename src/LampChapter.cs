using UnityEngine;

/// <summary>
/// One lamp of the lucky wheel ring. While the wheel turns, lamps light in bands that travel with
/// the wheel angle: a lamp is lit when its own angle around the centre is in the first half of a
/// 60 degree cycle from the wheel angle. StopLampAni lights it for good.
/// </summary>
public class LampChapter : MonoBehaviour
{
    public GameObject lightOn;

    public void RotationAni(float wheelRotation)
    {
        Vector3 pos = transform.localPosition;
        float angle = Mathf.Atan2(pos.y, pos.x) * Mathf.Rad2Deg;
        lightOn.SetActive(Mathf.Repeat(angle - wheelRotation, 60f) < 30f);
    }

    public void StopLampAni()
    {
        lightOn.SetActive(true);
    }
}
