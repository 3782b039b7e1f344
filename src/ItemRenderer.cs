/*
 * Base for list rows that hold a data object and report clicks to their owning ListView.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;

public class ItemRenderer : DGUI
{
	[System.NonSerialized]
	public ListView listView;
    public string reuseId = string.Empty;

	public ItemRenderer()
    {
    }

    public virtual void Reload()
    {
        
    }

    public int index
    {
        // Returns -1 when this renderer is not in the list view's renderer list.
        get { return listView.GetItemRendererList().IndexOf(this); }
    }

	public T GetData<T>()
	{
		return (T)data;
	}

	public virtual void OnClick()
	{
		listView.SelectItem(this);
	}
}
