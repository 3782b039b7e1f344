/*
 * Keeps a pool of item renderers per reuse id and rebuilds a list from two delegates. Awake
 * registers the container's ItemRenderer children as templates and hides them. Reload recycles the
 * current rows into the pool, then asks itemRendererForPositionDelegate for one renderer per
 * position up to the count from getItemCountDelegate. CreateItemRenderer hands out a pooled
 * instance or clones a template. Selection is one stored renderer; changing it reloads the new and
 * the previous renderer and reports the new one through itemSelectedDelegate.
 */
using UnityEngine;
using System.Collections.Generic;
public class ListView : MonoBehaviour
{
	public Transform container;
	/// <summary>
	/// Idle, deactivated renderers keyed by reuseId; CreateItemRenderer takes from the front of
	/// each list.
	/// </summary>
	private Dictionary<string, List<ItemRenderer>> itemRendererCache;
	/// <summary>
	/// One template per reuseId; only the first template found for an id is kept, and later
	/// duplicates are only hidden.
	/// </summary>
	private Dictionary<string, ItemRenderer> itemRenderPrefabDict;
	/// <summary>
	/// Rows returned by the last Reload, in position order; Clear recycles exactly these.
	/// </summary>
	private List<ItemRenderer> itemRendererList;
	protected ItemRenderer selectedItemRenderer;
	public GetItemCountDelegate getItemCountDelegate;
	public ItemRenderForPositionDelegate itemRendererForPositionDelegate;
	public ItemSelected itemSelectedDelegate;

	public delegate int GetItemCountDelegate();

	public delegate ItemRenderer ItemRenderForPositionDelegate(int position);

	public delegate void ItemSelected(ItemRenderer itemRenderer);

	protected virtual void Awake()
	{
		if (container == null)
		{
			container = transform;
		}
		itemRendererCache = new Dictionary<string, List<ItemRenderer>>();
		itemRenderPrefabDict = new Dictionary<string, ItemRenderer>();
		itemRendererList = new List<ItemRenderer>();
		FindItemRendererPrefab();
	}

	/// <summary>
	/// False only before Awake has created the dictionaries.
	/// </summary>
	public bool initialized
	{
		get { return itemRenderPrefabDict != null; }
	}

	/// <summary>
	/// Set when Reload is called before Awake, so Start can run the deferred reload.
	/// </summary>
	bool reloadHold = false;
	protected virtual void Start()
	{
		if (reloadHold)
		{
			Reload();
		}
	}

	void FindItemRendererPrefab()
	{
		for (int i = 0, size = container.childCount; i < size; i++)
		{
			ItemRenderer child = container.GetChild(i).GetComponent<ItemRenderer>();

			if (child == null)
			{
				continue;
			}

			if (!itemRenderPrefabDict.ContainsKey(child.reuseId))
			{
				itemRenderPrefabDict.Add(child.reuseId, child);
			}

			// Templates stay as hidden children of the container; they are cloned, never shown as
			// rows.
			child.gameObject.SetActive(false);
		}
	}

	public void AddItemRendererPrefab(ItemRenderer itemRenderer)
	{
		if (!itemRenderPrefabDict.ContainsKey(itemRenderer.reuseId))
		{
			itemRenderPrefabDict.Add(itemRenderer.reuseId, itemRenderer);
		}

		itemRenderer.gameObject.SetActive(false);
	}

	public bool ContainsPrefab(string reuseId)
	{
		return itemRenderPrefabDict.ContainsKey(reuseId);
	}

	List<ItemRenderer> GetCacheList(string reuseId)
	{
		List<ItemRenderer> cacheList = null;
		itemRendererCache.TryGetValue(reuseId, out cacheList);
		// The first request for an id creates and stores an empty list, so callers always get a
		// non-null list.
		if (cacheList == null)
		{
			cacheList = new List<ItemRenderer>();
			itemRendererCache.Add(reuseId, cacheList);
		}
		return cacheList;
	}

	void Recycle(ItemRenderer itemRenderer)
	{
		List<ItemRenderer> cacheList = GetCacheList(itemRenderer.reuseId);
		itemRenderer.gameObject.SetActive(false);
		// Keeps the same renderer from being pooled twice, which would let CreateItemRenderer hand
		// it out to two rows.
		if (!cacheList.Contains(itemRenderer))
		{
			cacheList.Add(itemRenderer);
		}
	}

	public ItemRenderer CreateItemRenderer(string reuseId)
	{
		ItemRenderer itemRenderer = null;
		List<ItemRenderer> cacheList = GetCacheList(reuseId);

		if (cacheList.Count == 0)
		{
			ItemRenderer prefabItem = null;
			itemRenderPrefabDict.TryGetValue(reuseId, out prefabItem);
			// Requires a template registered under reuseId; with none, prefabItem stays null and
			// this line throws.
			itemRenderer = GameObject.Instantiate(prefabItem.gameObject).GetComponent<ItemRenderer>();
			itemRenderer.gameObject.SetActive(true);
			// The clone is parented first and then given a local reset, so it starts at the
			// container origin with unit scale and no rotation.
			itemRenderer.transform.SetParent(container);
			itemRenderer.transform.localScale = Vector3.one;
			itemRenderer.transform.localPosition = Vector3.zero;
			itemRenderer.transform.localEulerAngles = Vector3.zero;
		}
		else
		{
			itemRenderer = cacheList[0];
			cacheList.RemoveAt(0);
			itemRenderer.gameObject.SetActive(true);
		}

		// Each renderer handed out moves to the end of the container, so renderers created one
		// after another end up in creation order among the siblings.
		itemRenderer.transform.SetAsLastSibling();
		itemRenderer.listView = this;
		return itemRenderer;
	}

	public List<ItemRenderer> GetItemRendererList()
	{
		return itemRendererList;
	}

	/// <summary>
	/// 数据改变刷新列表
	/// </summary>
	public void Reload()
	{
		if (!initialized)
		{
			reloadHold = true;
			return;
		}

		// Clear also drops the selection, so nothing is selected after a reload.
		Clear();

		int count = GetItemCount();
		for (int i = 0; i < count; i++)
		{
			ItemRenderer ir = ItemRenderForPosition(i);
			// A null from the delegate skips that position, so itemRendererList can be shorter
			// than the count.
			if (ir != null)
			{
				itemRendererList.Add(ir);
			}
		}
	}

	public void Clear()
	{
		for (int i = 0; i < itemRendererList.Count; i++)
		{
			Recycle(itemRendererList[i]);
		}
		itemRendererList.Clear();

		// If the selected renderer was one of the rows, it is reloaded here after being recycled.
		SelectItem(null);
	}

	protected virtual int GetItemCount()
	{
		// With no delegate set, the list is empty.
		if (getItemCountDelegate != null)
			return getItemCountDelegate();
		return 0;
	}

	protected virtual ItemRenderer ItemRenderForPosition(int position)
	{
		if (itemRendererForPositionDelegate != null)
			return itemRendererForPositionDelegate(position);
		return null;
	}

	public void SelectFirstItem()
	{
		// Avoids reloading and firing the callback again when the first row is already selected.
		if (selectedItemRenderer != null && selectedItemRenderer.index == 0)
		{
			return;
		}

		if (itemRendererList.Count > 0)
		{
			SelectItem(itemRendererList[0]);
		}
	}

	public virtual void SelectItem(ItemRenderer itemRenderer)
	{
		// The new selection is stored before either Reload, so IsSelected already reports the
		// change while the renderers refresh.
		ItemRenderer previous = selectedItemRenderer;
		selectedItemRenderer = itemRenderer;

		// When clearing, there is no new row to reload; the callback runs only when one is set.
		if (itemRenderer != null)
		{
			itemRenderer.Reload();
			if (itemSelectedDelegate != null)
				itemSelectedDelegate(itemRenderer);
		}

		if (previous != null)
		{
			previous.Reload();
		}
	}

	public virtual void SelectItem(int index)
	{
		// The index is into itemRendererList, not the data position; an index out of range throws
		// from the List indexer.
		SelectItem(itemRendererList[index]);
	}

	public bool IsSelected(ItemRenderer itemRenderer)
	{
		return selectedItemRenderer != null && selectedItemRenderer == itemRenderer;
	}

	public ItemRenderer GetSelectedItem()
	{
		return selectedItemRenderer;
	}
}
