/*
 * Resolves a flower id to its sprite and localized name. Both sprite overloads build a lowercased
 * path from the id, ask SpriteCache for it asynchronously, and fall back to the Flower0 sprite
 * when nothing comes back. Display sets the name from the FlowerName language table at once, but
 * the sprite may arrive later.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;
using static ValsaNor.CallBackUtil;

public class FlowerUtil
{
    public static void Display(string id, Image icon, Text text)
    {
        GetSprite(icon, id);

        text.text = GetName(id);
    }
    public static void GetSprite(Image img, string id, SimpleCallBack callBack = null)
    {
        // For id "12", name is "Flower12" and the path becomes "sprite/flower/flower12"; only the
        // path is lowercased.
        string name = "Flower" + id;
        string url = "Sprite/Flower/" + name;
        url = url.ToLowerInvariant();
        SpriteCache.GetSprite(url, name,
        sprite =>
        {
            if (!sprite)
            {
                sprite = ResourceManager.Get<Sprite>("Sprite/Flower", "Flower0");
            }

            img.sprite = sprite;
            // A throwing callback is logged and swallowed, and the sprite has already been
            // assigned by then.
            try
            {
                if (callBack != null)
                {
                    callBack();
                }
            }
            catch (System.Exception e)
            {
                Debuger.LogException(e);
            }
        });
    }
    public static void GetSprite(SpriteRenderer spriteRenderer, string id)
    {
        string name = "Flower" + id;
        string url = "Sprite/Flower/" + name;
        url = url.ToLowerInvariant();
        SpriteCache.GetSprite(url, name,
        sprite =>
        {
            if (!sprite)
            {
                sprite = ResourceManager.Get<Sprite>("Sprite/Flower", "Flower0");
            }

            spriteRenderer.sprite = sprite;
        });
    }
    public static string GetName(string id)
    {
        return Language.GetStr("FlowerName", "Flower" + id);
    }
}
