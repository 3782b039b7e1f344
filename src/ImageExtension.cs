using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image 或 RawImage的扩展方法
/// </summary>
public static class ImageExtension
{
    /// <summary>
    /// 设置图片大小
    /// </summary>
    /// <param name="scale">image.sprite.rect.width * scale</param>
    public static void SetSizeDelta(this Image image, float scale)
    {
        // The size comes from the sprite's rect, so a sprite must be set. For example, a 100×50
        // sprite at scale 2 gives 200×100.
        var size = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
        size *= scale;
        image.rectTransform.sizeDelta = size;
    }
}
