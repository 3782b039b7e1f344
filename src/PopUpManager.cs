/*
 * Places popup objects on the canvas. AddPopUp takes an instance from GameObjectPool, parents it
 * through AddToCanvas and calls its Show. AddToCanvas resets the layout of UI objects and keeps
 * the local placement of other objects.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;

public class PopUpManager : MonoBehaviour
{
	public PopUpManager()
	{
	}

	public static T AddPopUp<T>(string path, Transform parent = null) where T : PopUpPanel
	{
		// An empty path or a failed pool lookup returns null without touching the canvas.
		if(path.Empty())
			return null;

        T popUp = GameObjectPool.Instantiate<T>(path);

		if (popUp == null)
		{
			return null;
		}

		AddToCanvas(popUp.gameObject, parent);

		popUp.Show();

		return popUp;
	}

    public static void AddToCanvas(MonoBehaviour behaviour, Transform parent = null)
    {
        AddToCanvas(behaviour.gameObject, parent);
    }

	public static void AddToCanvas(GameObject gameObj, Transform parent=null)
	{
		RectTransform popRect = gameObj.GetComponent<RectTransform>();
		if (popRect != null)
		{
			// Zeroing both offsets below also changes sizeDelta, so the size is saved here and
			// restored afterwards.
			Vector3 sdelta = popRect.sizeDelta;
            if (parent == null)
            {
                parent = MainCanvas.GetMiddle();
            }
            // A new parent appends the object as last child, and an object already there is moved
            // last, so either way it draws above its siblings.
            if(popRect.parent != parent)
                gameObj.transform.SetParent(parent);
            else
                gameObj.transform.SetAsLastSibling();

			gameObj.transform.localScale = Vector3.one;
			popRect.localPosition = Vector3.zero;
			popRect.offsetMin = Vector2.zero;
            popRect.offsetMax = Vector2.zero;
			popRect.sizeDelta = sdelta;
			popRect.localEulerAngles = Vector3.zero;
		}
		else
		{
			// SetParent keeps the world position by default, so the local position and scale are
			// saved and reapplied.
			Vector3 lpos = gameObj.transform.localPosition;
			Vector3 lscale = gameObj.transform.localScale;
            if (parent == null)
            {
                parent = MainCanvas.GetMiddle();
            }

			gameObj.transform.SetParent(parent);

			gameObj.transform.localScale = lscale;
			gameObj.transform.localPosition = lpos;
			gameObj.transform.localEulerAngles = Vector3.zero;
		}
	}
}
