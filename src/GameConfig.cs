/*
 * Registers itself as the static instance on Awake; IsUseAssetbundle returns a constant false
 * rather than the inspector flag.
 */
using UnityEngine;
using ValsaNor;

public class GameConfig : MonoBehaviour
{
    public bool useAssetbundle;

    static GameConfig instance;

    void Awake()
    {
        instance = this;
    }

    public static bool IsUseAssetbundle()
    {
        return false;
    }
}
