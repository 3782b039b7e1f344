/*
 * A clickable reward panel whose gold amount is set by Create after instantiation. Each OnClick
 * replays Save on layer 1 and then invokes onClick if one is set.
 */
using UnityEngine;
using System;

public class FlowerGold : PopUpPanel
{
    public GameObject award;
    public double gold;
    public Action onClick;

    public static FlowerGold Create(Transform parent, double gold)
    {
        FlowerGold flowerGold = ResourceManager.Instantiate<FlowerGold>("Prefab/Flower", "FlowerGold", parent);
        flowerGold.gold = gold;
        return flowerGold;
    }

    public void OnClick()
    {
        GetComponent<Animator>().Play("Save", 1, 0);
        if (onClick != null)
            onClick();
    }
}
