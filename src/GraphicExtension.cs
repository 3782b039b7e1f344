/*
 * Sets only the alpha of a Graphic's color; Color is a struct, so the edited copy must be assigned
 * back.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Graphic的扩展方法
/// </summary>
public static class GraphicExtension
{
    public static void SetAlpha(this Graphic graphic, float alpha)
    {
        var color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }
}
