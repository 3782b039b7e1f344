/*
 * Sets only the alpha of a SpriteRenderer's color, assigning back the edited struct copy.
 */
using UnityEngine;

public static class SpriteRendererExtension
{
    public static void SetAlpha(this SpriteRenderer spriteRenderer, float alpha)
    {
        var color = spriteRenderer.color;
        color.a = alpha;
        spriteRenderer.color = color;
    }
}
