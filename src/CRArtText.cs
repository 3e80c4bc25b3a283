/*
 * Each text set rebuilds the row: glyph Images are pooled as children, reused in order, grown only
 * when too few, and the surplus hidden. The total width is summed first, then glyphs are placed
 * from the start point that the alignment picks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text drawn with sprite glyphs: each character found in fontChars shows fontSprites at the same
/// index as a child Image, laid out in a row by align with space between glyphs. Characters
/// without a glyph are skipped.
/// </summary>
public class CRArtText : MonoBehaviour
{
    public string fontChars = "0123456789";
    public Sprite[] fontSprites;
    public ArtTextAlign align = ArtTextAlign.Center;
    public float space;

    private string _text = string.Empty;
    private List<Image> glyphs = new List<Image>();

    public string text
    {
        get { return _text; }
        set
        {
            // Null becomes empty, so Rebuild hides every glyph.
            _text = value == null ? string.Empty : value;
            Rebuild();
        }
    }

    void Rebuild()
    {
        int count = 0;
        float width = 0f;
        for (int i = 0; i != _text.Length; i++)
        {
            int index = fontChars.IndexOf(_text[i]);
            // A fontChars longer than fontSprites skips its extra characters instead of indexing
            // past the array.
            if (index < 0 || index >= fontSprites.Length)
            {
                continue;
            }
            if (count == glyphs.Count)
            {
                GameObject go = new GameObject("glyph", typeof(RectTransform));
                go.transform.SetParent(transform, false);
                glyphs.Add(go.AddComponent<Image>());
            }
            Image glyph = glyphs[count];
            glyph.gameObject.SetActive(true);
            glyph.sprite = fontSprites[index];
            // Native size comes first so sizeDelta holds the sprite's width; space is added only
            // between glyphs, e.g. widths 20 and 30 with space 4 give 54.
            glyph.SetNativeSize();
            width += glyph.rectTransform.sizeDelta.x + (count > 0 ? space : 0f);
            count++;
        }
        for (int i = count; i < glyphs.Count; i++)
        {
            glyphs[i].gameObject.SetActive(false);
        }

        // x is the row's left edge; centred, 54 wide starts at -27.
        float x = -width / 2f;
        if (align == ArtTextAlign.Left)
        {
            x = 0f;
        }
        else if (align == ArtTextAlign.Right)
        {
            x = -width;
        }
        for (int i = 0; i != count; i++)
        {
            RectTransform rt = glyphs[i].rectTransform;
            float w = rt.sizeDelta.x;
            // anchoredPosition is the glyph's centre, so widths 20 and 30 with space 4 sit at -17
            // and 12.
            rt.anchoredPosition = new Vector2(x + w / 2f, 0f);
            x += w + space;
        }
    }
}
