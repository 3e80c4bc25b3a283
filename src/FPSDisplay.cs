using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Frame time and rate, smoothed over about ten frames, written to fpsText every frame while
/// enabled.
/// </summary>
public class FPSDisplay : MonoBehaviour
{
    public Text fpsText;

    private float deltaTime;

    void Update()
    {
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        fpsText.text = string.Format("{0:0.0} ms ({1:0.} fps)", deltaTime * 1000f, 1f / deltaTime);
    }
}
