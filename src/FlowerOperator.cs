/*
 * A pop-up for one flower tool: fertilizer, watering can or shovel. Show stores the tool type,
 * shows the panel and loads the icon. PlayWrong plays the Wrong state on Animator layer 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FlowerOperator : PopUpPanel {
    public enum Type {
        Fertilizer, Watercan, Shovel
    }

    public SpriteRenderer icon;
    public SpriteRenderer background;
    public List<GameObject> outlines;

    public Type operatorType;

    public void Show(Type operatorType) {
        this.operatorType = operatorType;
        Show();
        // The sprite name is the enum name, so Watercan loads "Watercan" from Sprite/Icon.
        icon.sprite = ResourceManager.Get<Sprite> ("Sprite/Icon", operatorType.ToString ());
    }

    public static FlowerOperator Create(Transform parent)
    {
        return ResourceManager.Instantiate<FlowerOperator>("Prefab/Flower", "FlowerOperator", parent);
    }

    public void PlayWrong()
    {
        GetComponent<Animator>().Play("Wrong", 0, 0);
    }
}
