/*
 * Publishes its transform as the shared parent for spawned objects; usable only after Awake.
 */
using UnityEngine;

public class GameContainer : MonoBehaviour
{
    public static GameContainer instance;

    public static Transform GetContainer()
    {
        return instance.transform;
    }

    public void Awake()
    {
        instance = this;
    }
}
