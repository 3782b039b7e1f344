using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Star used in the result reveal. The image is hidden, then shown again after a delay while layer
/// 1 plays ScaleIn; the finish is passed on to onScaleInFinish.
/// </summary>
public class MinigameStar : MonoBehaviour
{
    public Image image;

    public System.Action onScaleInFinish;

    // Methods
    public void PlayScaleIn()
    {
        image.enabled = false;
        DelayCall.Call(() => 
        {
            image.enabled = true;
        }, 1);
        GetComponent<Animator>().Play("ScaleIn", 1);
    }

    public void OnScaleInFinish()
    {
        if (onScaleInFinish != null)
            onScaleInFinish();
    }
}
