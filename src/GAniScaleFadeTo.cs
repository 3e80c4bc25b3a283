using System.Collections;
using UnityEngine;

/// <summary>
/// Scales a game object to scale while fading its sprites out over time.
/// </summary>
public class GAniScaleFadeTo : GIAnimate
{
    private Vector3 scale;

    public GAniScaleFadeTo(Vector3 scale, GameObject gameObject, float time)
    {
        this.scale = scale;
        this.gameObject = gameObject;
        this.time = time;
    }

    public override void execute(GameObject target, string callback)
    {
        // The fade runs on CRMgrGame.Instance, which must exist, and lasts as long as the scale.
        CRMgrGame.Instance.StartCoroutine(Fade());
        iTween.ScaleTo(gameObject, iTween.Hash("scale", scale, "time", time, "easeType", "linear", "loopType", "none",
            "oncomplete", callback, "oncompletetarget", target));
    }

    private IEnumerator Fade()
    {
        SpriteRenderer[] sprites = gameObject.GetComponentsInChildren<SpriteRenderer>();
        float timer = 0f;
        // With time 0 the loop never runs and the sprites keep their alpha.
        while (timer < time)
        {
            timer += Time.deltaTime;
            // The clamp holds alpha at 0 when the last frame overshoots, e.g. time 0.5 and timer
            // 0.52 give 0.
            float alpha = 1f - Mathf.Clamp01(timer / time);
            for (int i = 0; i < sprites.Length; i++)
            {
                // Sprites destroyed during the fade are skipped.
                if (sprites[i] != null)
                {
                    Color c = sprites[i].color;
                    c.a = alpha;
                    sprites[i].color = c;
                }
            }
            yield return null;
        }
    }
}
