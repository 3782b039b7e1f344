/*
 * Displays one elf. Create instantiates the prefab named after the elf's type under the given
 * parent, then Show assigns the sprite that arrives through the cache callback. Recycle hands the
 * object back to ResourceManager.
 */
using UnityEngine;

public class Elf : MonoBehaviour
{
    public enum Type
    {
        Bee,
        Beetle,
        Butterfly,
        Dragonfly
    }

    public SpriteRenderer spriteRenderer;

    public void Show(string elfName)
    {
        string fileName = "Sprite/Elf/" + elfName;
        SpriteCache.GetSprite(fileName.ToLowerInvariant(), elfName, sprite =>
        {
            spriteRenderer.sprite = sprite;
        });
    }

    public void Recycle()
    {
        ResourceManager.Recycle(gameObject);
    }

    public static Elf Create(ElfData elfData, Transform parent)
    { 
        Elf elf = ResourceManager.Instantiate<Elf>("Prefab/Garden", elfData.type.ToString(), parent);
        elf.Show(elfData.name);
        return elf;
    }
}
