/*
 * Holds one serialized tween setup (target object, animation type, easing, length, delay, move
 * target, rotation and scale) plus the runtime state needed to undo it. Before animating,
 * SaveOriginalState records the object's local position and world rotation once. After playback,
 * ResetItem restores them, forces scale to one and alpha to one. ResetOriginalState makes the next
 * save re-read the pose. An Instantiator item has no object of its own:
 * GetItemListFromInstantiator builds one AnimationItem child per instantiated object, copying this
 * item's settings, and the save and reset methods recurse into those children.
 */
using System.Collections.Generic;
using Utilities;
using UnityEngine;

[System.Serializable]
public class TweenAnimationItem
{
	public enum TweenItemTypes
	{
		AnimationItem = 0,
		Instantiator
	}

	[SerializeField]
	private string animationName;

	[SerializeField]
	private TweenItemTypes tweenItemType;


	[SerializeField]
	private GameObject transitionObject;

	[SerializeField]
	private TweenAnimator.AnimationTypes animationType;

	[SerializeField]
	private LeanTweenType easeType;

	[SerializeField]
	private AnimationCurve animationCurve;

	[SerializeField]
	[Range(0.01f, 5)]
	private float animationLength = 1.0f;

	[SerializeField]
	[Range(0.0f, 2.0f)]
	private float delayTime = 0.0f;

	[SerializeField]
	private bool iterativeDelay = true;


	[SerializeField]
	private PrefabInstantiatorBase instantiator;

	[SerializeField]
	private GameObject moveTargetObject;

	[SerializeField]
	private Vector3 rotation;

	[SerializeField]
	private Vector3 scaleVector;

	/// <summary>
	/// Not serialized, so the children are rebuilt from the instantiator on demand. It is null
	/// until first built, and null again when the instantiator yields no objects.
	/// </summary>
	[System.NonSerialized]
	private List<TweenAnimationItem> instantiatedItems;


	/*RUNTIME VARIABLES*/

	private Vector3 originalPosition;
	private Quaternion originalRotation;

	private CanvasGroup canvasGroup;
	/// <summary>
	/// Keeps repeated SaveOriginalState calls from overwriting the true start pose with a mid-tween
	/// pose. Only ResetOriginalState clears it.
	/// </summary>
	private bool originalStateSaved;


	//Constructor
	public TweenAnimationItem(GameObject transitionObject, TweenAnimator.AnimationTypes animationType, LeanTweenType easeType, AnimationCurve animationCurve, float animationLength, float delayTime, 
		GameObject moveTargetObject, Vector3 rotation, Vector3 scale)
	{
		this.transitionObject = transitionObject;
		// Copies made here keep the default type AnimationItem (enum value 0) and a null name, so
		// they never recurse as instantiators.
		SetItemParameters(animationType, easeType, animationCurve, animationLength, delayTime, moveTargetObject, rotation, scale);
	}


	//Setters and Getters
	public string AnimationName
	{
		get { return animationName; }
	}

	public TweenItemTypes TweenItemType
	{
		get { return tweenItemType; }
	}

	public GameObject TransitionObject
	{
		get { return transitionObject; }
		set { transitionObject = value; }
	}

	public PrefabInstantiatorBase Instantiator
	{
		get { return instantiator; }
		set { instantiator = value; }
	}

	public GameObject MoveTargetObject
	{
		get { return moveTargetObject; }
		set { moveTargetObject = value; }
	}

	public RectTransform RectTransform
	{
		// The cast throws InvalidCastException unless the object carries a RectTransform, which
		// means it must be a UI element.
		get{ return (RectTransform)transitionObject.transform; }	
	}

	public Vector3 OriginalPosition
	{
		get { return originalPosition; }
	}

	public CanvasGroup CanvasGroup
	{
		get
		{
			// Unity's == also reports a destroyed component as null, so a stale cache is fetched
			// again. Reading this property adds a CanvasGroup when none exists.
			if (canvasGroup == null)
			{
				canvasGroup = transitionObject.GetComponent<CanvasGroup>();

				if (canvasGroup == null)
				{
					canvasGroup = transitionObject.AddComponent<CanvasGroup>();
				}
			}

			return canvasGroup;
		}
	}

	public TweenAnimator.AnimationTypes AnimationType
	{
		get { return animationType; }
	}

	public LeanTweenType EaseType
	{
		get { return easeType; }
	}

	public AnimationCurve AnimationCurve
	{
		get { return animationCurve; }
	}

	public float AnimationLength
	{
		get { return animationLength; }
	}

	public float DelayTime
	{
		get{ return delayTime; }
	}

	public Vector3 Rotation
	{
		get { return rotation; }
	}

	public Vector3 ScaleVector
	{
		get { return scaleVector; }
	}

	//Methods
	public void SaveOriginalState()
	{
		if (!originalStateSaved)
		{
			if (TweenItemType == TweenItemTypes.AnimationItem)
			{
				//Save original transform parameters
				originalPosition = transitionObject.transform.localPosition;
				// Position is saved in local space but rotation in world space, and ResetItem
				// restores each in the same space.
				originalRotation = transitionObject.transform.rotation;
			}
			else if (instantiatedItems != null)
			{
				foreach (TweenAnimationItem item in instantiatedItems)
				{
					item.SaveOriginalState();
				}
			}

			originalStateSaved = true;
		}
	}


	public void ResetItem()
	{
		if (originalStateSaved)
		{
			if (TweenItemType == TweenItemTypes.AnimationItem)
			{
				//Assign original transform parameters
				transitionObject.transform.localPosition = originalPosition;
				transitionObject.transform.rotation = originalRotation;
			}
			else if (instantiatedItems != null)
			{
				foreach (TweenAnimationItem item in instantiatedItems)
				{
					item.ResetItem();
				}
			}
		}

		// Cleared even when nothing was saved, so the next GetItemListFromInstantiator rebuilds
		// from the instantiator's current objects.
		ClearInstantiatedList();

		//Transition object may be deactivated and destroyed from outside
		if (transitionObject)
		{
			// Scale is never saved; it is always set back to one, whatever it was before playback.
			transitionObject.transform.localScale = Vector3.one;
		}

		// Only reached if CanvasGroup was read earlier. A destroyed group converts to false here.
		if (canvasGroup)
		{
			canvasGroup.alpha = 1.0f;
		}
	}


	//Clear the cache values, which will refresh on next playback
	public void ResetOriginalState()
	{
		originalStateSaved = false;
		// Dropping the cached group makes the next CanvasGroup read fetch it from the current
		// transition object.
		canvasGroup = null;
	}


	/*INSATNTIATOR CHECKES AND METHODS*/

	public List<TweenAnimationItem> GetItemListFromInstantiator()
	{
		// A non-empty list is reused as is. An instantiator of another type leaves the list
		// unchanged, possibly null.
		if (instantiatedItems == null || instantiatedItems.Count == 0)
		{
			if (instantiator is PrefabInstantiator)
			{
				UpdateItemListFromInstantiator(new List<GameObject> { ((PrefabInstantiator)instantiator).InstantiatedObject });
			}
			else if (instantiator is MultiPrefabInstantiator)
			{
				UpdateItemListFromInstantiator(((MultiPrefabInstantiator)instantiator).InstantiatedObjects);
			}
		}

		return instantiatedItems;
	}


	public void ClearInstantiatedList()
	{
		if (instantiatedItems != null)
		{
			instantiatedItems.Clear();
		}
	}

	private void UpdateItemListFromInstantiator(List<GameObject> instantiatedObjects)
	{
		List<TweenAnimationItem> newList = null;
		if (instantiatedObjects != null)
		{
			int count = instantiatedObjects.Count;
			if (count > 0)
			{
				newList = new List<TweenAnimationItem>();

				for (int i = 0; i < count; i++)
				{
					// With delayTime 0.2 and iterativeDelay set, four objects get delays 0, 0.2,
					// 0.4 and 0.6, so the first starts at once. Without iterativeDelay, all four
					// get 0.2.
					float delay = iterativeDelay ? (delayTime * i) : delayTime;
					TweenAnimationItem item = new TweenAnimationItem(instantiatedObjects[i], animationType, easeType, animationCurve, animationLength, delay, moveTargetObject, rotation, scaleVector);
					newList.Add(item);
				}
			}
		}

		// Replaces any previous list, including with null when no objects were given.
		instantiatedItems = newList;
	}

	private void SetItemParameters(TweenAnimator.AnimationTypes animationType, LeanTweenType easeType, AnimationCurve animationCurve, float animationLength, float delayTime, 
		GameObject moveTargetObject, Vector3 rotation, Vector3 scale)
	{
		this.animationType = animationType;
		this.easeType = easeType;
		this.animationCurve = animationCurve;
		this.animationLength = animationLength;
		this.delayTime = delayTime;

		//Cache the move target object only if necessary. Otherwise it's getting assigned as NULL.
		if (this.moveTargetObject == null || moveTargetObject != null)
		{
			// When called from the constructor the field is still null, so the argument is taken
			// as is.
			this.moveTargetObject = moveTargetObject;
		}

		this.rotation = rotation;
		this.scaleVector = scale;
	}
}
