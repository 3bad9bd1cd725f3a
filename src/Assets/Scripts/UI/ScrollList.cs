using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// A scrolling list of items made from its prefabs under the content of its ScrollRect. Items are laid out one after another
// (top to bottom, or left to right when the ScrollRect only scrolls horizontally), each as long as the first one. It reports which
// items are visible (as fractional item indices) whenever it scrolls.
public class ScrollList : PrefabInstantiatorBase
{
	[SerializeField] private ScrollRect scrollRect;

	private readonly List<MonoBehaviour> items = new List<MonoBehaviour>();

	public event UnityAction<float, float> OnVisibilityUpdated;

	public ScrollRect ScrollRect { get { return scrollRect; } }
	public RectTransform RectTransform { get { return (RectTransform)transform; } }
	public RectTransform FirstItemRectTransform { get { return (RectTransform)items[0].transform; } }
	public List<MonoBehaviour> Items { get { return items; } }
	public int ItemCount { get { return items.Count; } }

	protected override Transform Parent { get { return Content; } }

	private RectTransform Content { get { return scrollRect.content != null ? scrollRect.content : (RectTransform)scrollRect.transform; } }
	private bool Vertical { get { return scrollRect.vertical || !scrollRect.horizontal; } }

	public T AddItem<T>(GameObject prefab = null, string prefabName = null) where T : MonoBehaviour
	{
		T item = ComponentOf<T>(Clone(prefabName != null ? PrefabByName(prefabName) : prefab));
		items.Add(item);
		return item;
	}

	public List<T> AddItems<T>(int count, bool clear = false) where T : MonoBehaviour
	{
		if (clear)
		{
			Clear();
		}

		var added = new List<T>();
		for (int i = 0; i < count; i++)
		{
			added.Add(AddItem<T>());
		}
		return added;
	}

	// Makes an item per datum and sets it up with it. reuse sets up the items already there first (removing those left over).
	public void AddItemsAndInit<T, TData>(IList<TData> data, UnityAction<T, TData, int> setupItemAction, bool clear = false, GameObject prefab = null,
		UnityAction<T> onItemClick = null, bool reuse = false, bool dontResetScrollPosition = false) where T : MonoBehaviour
	{
		if (clear)
		{
			Clear();
		}

		int reused = 0;
		if (reuse)
		{
			reused = Mathf.Min(items.Count, data.Count);
			while (items.Count > reused)
			{
				DestroyItem(items[items.Count - 1]);
			}
		}

		for (int i = 0; i < data.Count; i++)
		{
			T item = i < reused ? (T)items[i] : AddItem<T>(prefab);
			setupItemAction(item, data[i], i);
			JButton button = item.GetComponent<JButton>();
			if (onItemClick != null && button != null)
			{
				button.SetAction(() => onItemClick(item));
			}
		}

		if (!dontResetScrollPosition)
		{
			ResetScrollPosition();
		}
		ForceVisibilityUpdate();
	}

	public T GetItemAtIndex<T>(int index) where T : MonoBehaviour
	{
		return (T)items[index];
	}

	public void ForEach<T>(UnityAction<T> action) where T : MonoBehaviour
	{
		foreach (MonoBehaviour item in new List<MonoBehaviour>(items))
		{
			action((T)item);
		}
	}

	public void DestroyItem(MonoBehaviour item)
	{
		if (items.Remove(item))
		{
			Destroy(item.gameObject);
			ForceVisibilityUpdate();
		}
	}

	public void Clear()
	{
		foreach (MonoBehaviour item in items)
		{
			if (item != null)
			{
				Destroy(item.gameObject);
			}
		}
		items.Clear();
	}

	public void ClearEventHandlers()
	{
		OnVisibilityUpdated = null;
	}

	public void ForceVisibilityUpdate()
	{
		if (OnVisibilityUpdated == null || items.Count == 0)
		{
			return;
		}

		float itemLength = ItemLength;
		if (itemLength <= 0f)
		{
			OnVisibilityUpdated(0f, items.Count - 1);
			return;
		}

		float first = ScrollPosition / itemLength;
		float last = (ScrollPosition + ViewLength) / itemLength - 1f;
		OnVisibilityUpdated(Mathf.Clamp(first, 0f, items.Count - 1), Mathf.Clamp(last, 0f, items.Count - 1));
	}

	public void ResetScrollPosition()
	{
		scrollRect.StopMovement();
		ScrollPosition = 0f;
	}

	// At the end of the frame (when the items are laid out), scrolls so that the item starts offset from the start of the view,
	// over time seconds (at once for 0).
	public void ScrollToItemOnFrameEnd(int index, float offset, float time = 0f, UnityAction onComplete = null)
	{
		Scroll(0f, ScrollPosition, index, offset, time, onComplete);
	}

	// Follows an item that moves from one place in the list to another: after delay, scrolls from the one to the other over duration.
	public void AnimateOrderChange(int startIndex, int endIndex, float offset, float delay, float duration)
	{
		Scroll(delay, ItemPosition(startIndex, offset), endIndex, offset, duration, null);
	}

	private void Scroll(float delay, float from, int index, float offset, float time, UnityAction onComplete)
	{
		if (isActiveAndEnabled)
		{
			StartCoroutine(ScrollTo(delay, from, index, offset, time, onComplete));
			return;
		}

		ScrollPosition = ItemPosition(index, offset);
		onComplete.SafeInvoke();
	}

	private IEnumerator ScrollTo(float delay, float from, int index, float offset, float time, UnityAction onComplete)
	{
		yield return new WaitForEndOfFrame();
		for (float waited = 0f; waited < delay; waited += Time.deltaTime)
		{
			yield return null;
		}

		float to = ItemPosition(index, offset);
		for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime)
		{
			ScrollPosition = Mathf.Lerp(from, to, elapsed / time);
			yield return null;
		}
		ScrollPosition = to;
		onComplete.SafeInvoke();
	}

	private float ItemPosition(int index, float offset)
	{
		float max = Mathf.Max(0f, items.Count * ItemLength - ViewLength);
		return Mathf.Clamp(index * ItemLength - offset, 0f, max);
	}

	private float ItemLength
	{
		get
		{
			if (items.Count == 0)
			{
				return 0f;
			}
			Rect rect = FirstItemRectTransform.rect;
			return Vertical ? rect.height : rect.width;
		}
	}

	private float ViewLength
	{
		get
		{
			Rect rect = RectTransform.rect;
			return Vertical ? rect.height : rect.width;
		}
	}

	// How far the content is scrolled from its start.
	private float ScrollPosition
	{
		get
		{
			Vector2 position = Content.anchoredPosition;
			return Vertical ? position.y : -position.x;
		}
		set
		{
			Vector2 position = Content.anchoredPosition;
			Content.anchoredPosition = Vertical ? new Vector2(position.x, value) : new Vector2(-value, position.y);
			ForceVisibilityUpdate();
		}
	}
}
