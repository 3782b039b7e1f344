/// <summary>
/// 保存由AssetBundle加载的Sprite
/// </summary>
using ValsaNor;


public class SpriteCache
{
    //Cache sprite in memory
    static DictList<string, UnityEngine.Sprite> cache = new DictList<string, UnityEngine.Sprite>();

    /// <summary>
    /// The path is lower-cased, so paths that differ only by case share one entry; name is not part
    /// of the key, so two names under one path get the same cached sprite.
    /// </summary>
    public static void GetSprite(string path, string name, CallBackUtil.SpriteCallBack callBack)
    {
        path = path.ToLowerInvariant();
        UnityEngine.Sprite sprite = cache.GetValueByKey(path);
        // Unity's bool check on the sprite is false for null or a destroyed sprite, which falls
        // through to a fresh load.
        if (sprite)
        {
            callBack(sprite);
            return;
        }
        AssetBundleManager.LoadSprite(path, name, (UnityEngine.Sprite _sprite) => {
            cache.Add(path, _sprite);
            callBack(_sprite);
        });
    }
}
