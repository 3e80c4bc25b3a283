using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game tutorial overlay (made by GUtils.CreateTutorialObj under the game canvas). It pops in,
/// dims the screen around the highlighted cells (highSeats, highLists lifted above the dim layer
/// by CRMgrGame) and shows a finger; the first real move removes it and goes to the next step.
/// </summary>
public class CRGameTutorial : MonoBehaviour
{
    /// <summary>
    /// Dim panel prefab (a full-screen Image) placed by ShowSemiBlacks.
    /// </summary>
    public GameObject semiBlack;
    public Text tipText;
    public float popTime = 0.5f;

    [HideInInspector]
    public List<List<GIElement>> highLists = new List<List<GIElement>>();
    [HideInInspector]
    public List<Transform> highSeats = new List<Transform>();
    [HideInInspector]
    public GameObject fingerObj;
    [HideInInspector]
    public GameObject uiPanel;

    private bool isDestroyed = false;

    /// <summary>
    /// Plays the pop animation and shows the tip of this level (localisation key
    /// "Tutorial_level").
    /// </summary>
    public void InitTutorial(int level, string popAnimation)
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.Play(popAnimation);
        }
        if (tipText != null)
        {
            tipText.text = I2.Loc.ScriptLocalization.Get("Tutorial_" + level);
        }
    }

    /// <summary>
    /// Input opens again once the pop animation has played.
    /// </summary>
    public void SetTutorialCanTouch()
    {
        CRMgrGame.Instance.canTouch = false;
        Invoke("CanTouch", popTime);
    }

    void CanTouch()
    {
        CRMgrGame.Instance.canTouch = true;
        CRMgrGame.Instance.spadeCover.SetActive(false);
    }

    /// <summary>
    /// Dims the screen but a window: the panel's edges are inset by left, top, right and bottom
    /// canvas units.
    /// </summary>
    public GameObject ShowSemiBlacks(float left, float top, float right, float bottom)
    {
        GameObject panel = Instantiate(semiBlack, transform);
        RectTransform rt = panel.GetComponent<RectTransform>();
        rt.offsetMin = new Vector2(left, bottom);
        rt.offsetMax = new Vector2(-right, -top);
        return panel;
    }

    public void DestoryTutorial()
    {
        if (isDestroyed)
        {
            return;
        }
        isDestroyed = true;
        for (int i = 0; i < highSeats.Count; i++)
        {
            Renderer render = highSeats[i] != null ? highSeats[i].GetComponent<Renderer>() : null;
            if (render != null)
            {
                render.sortingOrder -= 149;
                render.sortingLayerName = "Default";
            }
        }
        for (int i = 0; i < highLists.Count; i++)
        {
            for (int k = 0; k < highLists[i].Count; k++)
            {
                GIElement elem = highLists[i][k];
                if (elem == null)
                {
                    continue;
                }
                Renderer[] renders = elem.GetComponentsInChildren<Renderer>(true);
                for (int r = 0; r < renders.Length; r++)
                {
                    if (renders[r].sortingOrder >= 150)
                    {
                        renders[r].sortingOrder -= 150;
                    }
                }
            }
        }
        if (fingerObj != null)
        {
            Destroy(fingerObj);
        }
        if (uiPanel != null)
        {
            Destroy(uiPanel);
        }

        CRMgrGame game = CRMgrGame.Instance;
        game.gTutorial = null;
        game.remindList.Clear();
        game.tutorialTimes++;
        // The next step follows when the board settles (CRMgrGame.WaitUser calls NextTutorial).
        if (game.tutorialTimes >= game.tutorialCount)
        {
            game.tutorialStatus = 2;
            if (game.GameState == -2)
            {
                game.GameState = 0;
            }
        }
        Destroy(gameObject);
    }
}
