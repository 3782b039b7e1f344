/*
 * A scene singleton that gives out the canvas, its bottom, middle and top layer transforms, and
 * the screen rect through static getters. They read instance, which is only set in Awake.
 */
using UnityEngine;
using ValsaNor;
public class MainCanvas : MonoBehaviour
{
	public static MainCanvas instance;
	public Canvas canvas;
	public Transform bottom;
	public Transform middle;
	public Transform top;
	public RectTransform screen;

	public static Canvas GetCanvas()
	{
		return instance.canvas;
	}

	public static Transform GetBottom()
	{
		return instance.bottom;
	}

	public static Transform GetMiddle()
	{
		return instance.middle;
	}

	public static Transform GetTop()
	{
		return instance.top;
	}

	public static RectTransform GetScreen()
	{
		return instance.screen;
	}

	#region called by Unity

	public void Awake()
	{
		instance = GetComponent<MainCanvas> ();
	}

	#endregion
}
