using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The map of a player further on: it opens scrolled to the player's level.</summary>
public class MapScrollTests
{
    // The map data places level 30 at y 3370 above the content's top; the map code (and Unity's layout) needs
    // the button and spine PosY below it, counted down from the top (see the d6 report).
    [Fact]
    public void APlayerOnAHigherLevelFindsTheMapAtItAndOpensItsStartPanel()
    {
        GameRun.Boot();
        // Levels 1 to 29 won, saved as the game saves a won level; the map is entered again.
        GameRun.ClearLevelsBelow(30);
        UIUserDatasMgr.SetLastMaxStageLevel(30);
        SaLoadingTransition.GetInstance().TransitionSceneAsync("TaskMap", SaLoadingTransition.TransitionType.LoadingAnimation);
        Engine.Run(3f);

        Transform layer = Engine.FindByPath("Canvas/ScrollPanel/ButtonLayer").transform;
        TaskButtonSet[] buttons = layer.Cast<Transform>().Select(t => t.GetComponent<TaskButtonSet>()).ToArray();
        TaskButtonSet current = buttons.Single(b => b.buttonId == 30);
        // Its button is on the screen: inside the canvas rect, where the layer's scroll puts it.
        RectTransform canvas = (RectTransform)Engine.FindByPath("Canvas").transform;
        Assert.True(canvas.rect.Contains(canvas.InverseTransformPoint(current.transform.position)));
        // Behind it, chapter 1's background (the map's foot).
        Assert.Equal("map_bg_1", Assert.Single(Object.FindObjectsOfType<MapBgSetCell>()).bgImage.sprite.name);
        // Won and current levels show their numbers, locked ones don't.
        Assert.All(buttons, b => Assert.Equal(b.buttonId <= 30, b.buttonText.activeInHierarchy));
        Assert.All(buttons.Where(b => b.buttonId <= 30), b => Assert.Equal(b.buttonId.ToString(), b.buttonText.GetComponent<ArtText>().text));

        current.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Engine.Run(1f);
        FB_GameTaskPanel panel = Engine.FindByPath("Canvas/Dialogs").GetComponentInChildren<FB_GameTaskPanel>();
        Assert.Equal("30", panel.levelNumText.text);
    }
}
