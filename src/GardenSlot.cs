/*
 * A slot that holds at most one flower under its child anchor: PlantFlower creates and shows the
 * flower, and Recycle releases it and clears the id.
 */
using UnityEngine;

public class GardenSlot : MonoBehaviour
{
    public Transform flowerAnchor;
    public string flowerId;
    public Flower flower;

    public virtual void Awake()
    {
        // Found by child name; PlantFlower parents new flowers under whatever this lookup returns.
        this.flowerAnchor = 
            this.transform.Find("$FlowerAnchor");
    }

    public virtual void Recycle()
    {
        if (this.flower != null)
        {
            this.flower.Recycle();
            this.flowerId = null;
            this.flower = null;
        }
    }

    public virtual void PlantFlower(string id)
    {
        this.flowerId = id;
        this.flower = Flower.Create(this.flowerAnchor);
        this.flower.Show(id);
    }
}
