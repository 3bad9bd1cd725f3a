using System.Collections.Generic;
using RichTextSubstringHelper;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = Utilities.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Plays UI tweens through LeanTween. The enter list plays on start or enable and the exit list on
/// disable when autoStart is set; named lists play on request. The tweens of one playback are
/// grouped in a TweenCollection whose completion drives the callbacks.
/// </summary>
public class TweenAnimator : MonoBehaviour
{
	//Must match the serlialized version inside "TweenAnimationItem"
	public enum AnimationTypes
	{
		None = 0,
		ScaleUp = 1,
		ScaleDown = 2,
		AlphaUp = 3,
		AlphaDown = 4,
		MoveFromTop = 5,
		MoveFromBottom = 6,
		MoveFromLeft = 7,
		MoveFromRight = 8,
		MoveToTop = 9,
		MoveToBottom = 10,
		MoveToLeft = 11,
		MoveToRight = 12,
		MoveToObject = 13,
		Rotate = 14,
		TypeWriter = 15,
		Popup = 16,
		ScaleIn = 17,
		MoveToObjectWithCurve = 18,
	}

	[SerializeField]
	private bool autoStart;

	[SerializeField]
	private bool singleAnimation;

	[SerializeField]
	private List<TweenAnimationItem> namedItemList;

	[SerializeField]
	private List<TweenAnimationItem> enterItemList;

	[SerializeField]
	private List<TweenAnimationItem> exitItemList;


	//Runtime registry
	private TweenCollection transitionTweenCollection;

	private Canvas canvas;
	private RectTransform canvasRect;

	private UnityAction onEnterTransitionCompleteAction;
	private UnityAction onExitTransitionCompleteAction;

	//Flag to avoid playing the same animation while playing
	private bool initialized;

	//Flag to keep track of Auto playback
	private bool started;

	//Flag to keep track of Named animtion and chained animations
	private bool isAnimating;

	public bool IsAnimating
	{
		get { return isAnimating; }
	}

	//Initialize all parameters necessary for Animation, like caching the RectTransform of the canvas
	public void Initialize()
	{
		//Initialize all member variables
		transitionTweenCollection = new TweenCollection();
		// Movement offsets are measured against the size of the root transform. The cast throws if
		// the root is not a RectTransform.
		canvasRect = (RectTransform)transform.root;

		initialized = true;
	}


	/* The names provided in the item list will be used for Playing animations. Multiple 
	 * items can lie in the same list with the same animation name. In that case they all would 
	 * be played together.
	 * 
	 * Use sourceObject to replace the actual source object in the item list, so a single 
	 * stored animation would be reused for several objects. Such as close button animation
	 * in dialog or popup.
	 
	 * On Complete action would be invoked when all the animations has been completed.
	*/
	public void PlayAnimationByName(string animationName, GameObject sourceObject = null,
		GameObject moveTargetObject = null, UnityAction onComplete = null)
	{
		if (!initialized)
		{
			Initialize();
		}

		// Each call gets a fresh collection, so a named animation never shares a completion
		// callback with the enter or exit transitions.
		TweenCollection newTweenCollection = new TweenCollection();

		// With a source object the items are copied, so retargeting them leaves the stored items
		// untouched.
		List<TweenAnimationItem> animationItemList = GetItemByName(animationName, (sourceObject != null));

		// When no entry has this name, the callback runs at once.
		if (animationItemList.Count <= 0)
		{
			onComplete.SafeInvoke();
			return;
		}

		foreach (TweenAnimationItem item in animationItemList)
		{
			if (sourceObject != null)
			{
				switch (item.TweenItemType)
				{
					case TweenAnimationItem.TweenItemTypes.AnimationItem:
						item.TransitionObject = sourceObject;
						break;
					case TweenAnimationItem.TweenItemTypes.Instantiator:
						item.Instantiator = sourceObject.GetComponent<PrefabInstantiatorBase>();
						break;
				}
			}

			if (moveTargetObject != null)
			{
				if (item.TweenItemType == TweenAnimationItem.TweenItemTypes.AnimationItem)
				{
					item.MoveTargetObject = moveTargetObject;
				}
				else
				{
					// Building the child list here lets the target reach the children, and
					// PlayAnimationForItem then reuses the same cached list.
					List<TweenAnimationItem> items = item.GetItemListFromInstantiator();

					if (items != null)
					{
						foreach (TweenAnimationItem childitem in items)
						{
							childitem.MoveTargetObject = moveTargetObject;
						}
					}
				}
			}

			PlayAnimationForItem(item, newTweenCollection);
		}

		UnityAction resetItemsAndComplete = () =>
		{
			//Reset tween animation items for next playback in case of named method.
			foreach (TweenAnimationItem item in animationItemList)
			{
				item.ResetOriginalState();

				//Reset the item when there is no source object present i.e normal playback
				//or a Instantiator item is being played that source object has not been deactivated and destroyed by now
				if (sourceObject == null || item.TweenItemType == TweenAnimationItem.TweenItemTypes.Instantiator)
				{
					item.ResetItem();
				}
			}

			onComplete.SafeInvoke();
		};

		// If no tween was added, completion runs synchronously and isAnimating is never set.
		if (newTweenCollection.Count > 0)
		{
			isAnimating = true;
			newTweenCollection.SetOnComplete(() =>
			{
				isAnimating = false;
				resetItemsAndComplete();
			});
		}
		else
		{
			resetItemsAndComplete();
		}
	}

	/* On Complete action would be invoked when all the transition animations has been completed, 
	 * basically the Enter animation list.
	*/
	public void PlayEnterAnimation(UnityAction onComplete = null)
	{
		onEnterTransitionCompleteAction = onComplete;
		PlayList(enterItemList);

		// Enter and exit share one collection, and PlayList calls Cancel on it before adding new
		// tweens.
		if (transitionTweenCollection.Count > 0)
		{
			transitionTweenCollection.SetOnComplete(OnEnterTransitionComplete);
		}
		else
		{
			OnEnterTransitionComplete();
		}
	}

	/* On Complete action would be invoked when all the transition animations has been completed, 
	 * basically the Exit animation list.
	*/
	public void PlayExitAnimation(UnityAction onComplete = null)
	{
		onExitTransitionCompleteAction = onComplete;
		PlayList(exitItemList);

		if (transitionTweenCollection.Count > 0)
		{
			transitionTweenCollection.SetOnComplete(OnExitTransitionComplete);
		}
		else
		{
			//Execute onExitTransition action if it has no item to play
			OnExitTransitionComplete();
		}
	}

	private List<TweenAnimationItem> GetItemByName(string animationName, bool newCopy)
	{
		List<TweenAnimationItem> newItemList = new List<TweenAnimationItem>();

		foreach (TweenAnimationItem item in namedItemList)
		{
			if (item.AnimationName == animationName)
			{
				if (!newCopy)
				{
					newItemList.Add(item);
				}
				else
				{
					// The copy takes the settings but not the name or the item type, so it is
					// always an AnimationItem.
					TweenAnimationItem newItem = new TweenAnimationItem(item.TransitionObject, item.AnimationType, item.EaseType, item.AnimationCurve, item.AnimationLength, item.DelayTime,
						item.MoveTargetObject, item.Rotation, item.ScaleVector);
					newItemList.Add(newItem);
				}
			}
		}

		return newItemList;
	}

	private void PlayList(List<TweenAnimationItem> items)
	{
		if (!initialized)
		{
			Initialize();
		}

		// This is set before knowing whether anything plays. The completion handlers clear it,
		// including when they are called directly.
		isAnimating = true;

		if (transitionTweenCollection != null)
			transitionTweenCollection.Cancel(false);

		foreach (var item in items)
		{
			PlayAnimationForItem(item, transitionTweenCollection);
		}

	}

	private void PlayAnimationForItem(TweenAnimationItem item, TweenCollection tweenCollection)
	{
		if (item.TweenItemType == TweenAnimationItem.TweenItemTypes.AnimationItem)
		{
			PlayAnimation(item, tweenCollection);
		}
		else
		{
			var items = item.GetItemListFromInstantiator();
			if (items != null)
			{
				foreach (TweenAnimationItem subitem in items)
				{
					// Children whose objects were destroyed compare equal to null and are skipped.
					if (subitem != null && subitem.TransitionObject != null)
					{
						PlayAnimation(subitem, tweenCollection);
					}
				}
			}
		}
	}

	private void PlayAnimation(TweenAnimationItem item, TweenCollection tweenCollection)
	{
		//Save the original state so we could find the original values for Position and Rotation even if altered.
		item.SaveOriginalState();

		switch (item.AnimationType)
		{
			case AnimationTypes.ScaleUp:
				PlayScaleUp(item, tweenCollection);
				break;
			case AnimationTypes.ScaleDown:
				PlayScaleDown(item, tweenCollection);
				break;
			case AnimationTypes.AlphaUp:
				PlayAlpha(item, tweenCollection, 0, 1);
				break;
			case AnimationTypes.AlphaDown:
				PlayAlpha(item, tweenCollection, 1, 0);
				break;
			case AnimationTypes.MoveFromTop:
				PlayFromVertical(item, tweenCollection, 1);
				break;
			case AnimationTypes.MoveFromBottom:
				PlayFromVertical(item, tweenCollection, -1);
				break;
			case AnimationTypes.MoveFromLeft:
				PlayFromHorizontal(item, tweenCollection, -1);
				break;
			case AnimationTypes.MoveFromRight:
				PlayFromHorizontal(item, tweenCollection, 1);
				break;
			case AnimationTypes.MoveToTop:
				PlayToVertical(item, tweenCollection, 1);
				break;
			case AnimationTypes.MoveToBottom:
				PlayToVertical(item, tweenCollection, -1);
				break;
			case AnimationTypes.MoveToLeft:
				PlayToHorizontal(item, tweenCollection, -1);
				break;
			case AnimationTypes.MoveToRight:
				PlayToHorizontal(item, tweenCollection, 1);
				break;
			case AnimationTypes.MoveToObject:
				PlayToTarget(item, tweenCollection);
				break;
			case AnimationTypes.Rotate:
				PlayRotate(item, tweenCollection);
				break;
			case AnimationTypes.TypeWriter:
				PlayTypeWriter(item, tweenCollection);
				break;
			case AnimationTypes.Popup:
				PlayPopup(item, tweenCollection);
				break;
			case AnimationTypes.ScaleIn:
				PlayScaleIn(item, tweenCollection);
				break;
			case AnimationTypes.MoveToObjectWithCurve:
				PlayToTargetWithCurve(item, tweenCollection);
				break;
		}
	}


	private void PlayScaleUp(TweenAnimationItem item, TweenCollection tweenCollection)
	{
		// Zero scale is set before the delay, so the object stays hidden until its tween starts.
		item.TransitionObject.transform.localScale = Vector3.zero;

		tweenCollection.Add(LeanTween.scale(item.TransitionObject, Vector3.one, item.AnimationLength)
			.setEase(item.EaseType)
			.setDelay(item.DelayTime));
	}

	private void PlayScaleDown(TweenAnimationItem item, TweenCollection tweenCollection)
	{
		tweenCollection.Add(LeanTween.scale(item.TransitionObject, Vector3.zero, item.AnimationLength)
			.setEase(item.EaseType)
			.setDelay(item.DelayTime));
	}

	/* We need to pass from and to alpha values explicitly instead of taking them 
	 * from the item, because same function is being used by both Up and Down combined.
	*/
	private void PlayAlpha(TweenAnimationItem item, TweenCollection tweenCollection, float from, float to)
	{
		CanvasGroup canvasGroup = item.CanvasGroup;

		if (canvasGroup)
		{
			// Alpha jumps to the start value at once and holds it through the delay.
			canvasGroup.alpha = from;
			tweenCollection.Add(LeanTween.value(item.TransitionObject, val => canvasGroup.alpha = val,
				from, to, item.AnimationLength)
				.setEase(item.EaseType)
				.setDelay(item.DelayTime));
		}
	}

	private void PlayFromVertical(TweenAnimationItem item, TweenCollection tweenCollection, int up)
	{
		Vector3 destinationPosition = item.OriginalPosition;
		// The start is one item height beyond half the canvas. Canvas height 1080, item height 200
		// and up = 1 give a local y of 540 + 200 = 740, and the item then moves back to its saved
		// position.
		Vector3 fromPosition = new Vector3(destinationPosition.x,
			up * (canvasRect.rect.height / 2f + item.RectTransform.rect.height), destinationPosition.z);

		item.TransitionObject.transform.localPosition = fromPosition;

		MovePosition(item, item.OriginalPosition, tweenCollection);
	}

	private void PlayFromHorizontal(TweenAnimationItem item, TweenCollection tweenCollection, int right)
	{
		Vector3 destinationPosition = item.OriginalPosition;
		// Canvas width 1920, item width 300 and right = -1 give x = -(960 + 300) = -1260.
		Vector3 fromPosition = new Vector3(
			right * (canvasRect.rect.width / 2f + item.RectTransform.rect.width), destinationPosition.y,
			destinationPosition.z);

		item.TransitionObject.transform.localPosition = fromPosition;

		MovePosition(item, item.OriginalPosition, tweenCollection);
	}

	private void PlayToVertical(TweenAnimationItem item, TweenCollection tweenCollection, int up)
	{
		// The move starts from wherever the object is now; the saved position only supplies x and
		// z.
		Vector3 originalPosition = item.OriginalPosition;
		Vector3 destination = new Vector3(originalPosition.x,
			up * (canvasRect.rect.height / 2f + item.RectTransform.rect.height), originalPosition.z);

		MovePosition(item, destination, tweenCollection);
	}

	private void PlayToHorizontal(TweenAnimationItem item, TweenCollection tweenCollection, int right)
	{
		Vector3 originalPosition = item.OriginalPosition;
		Vector3 destination = new Vector3(right * (canvasRect.rect.width / 2f + item.RectTransform.rect.width),
			originalPosition.y, originalPosition.z);

		MovePosition(item, destination, tweenCollection);
	}

	private void PlayToTarget(TweenAnimationItem item, TweenCollection tweenCollection)
	{
		// Scale shrinks the item to the target's height. A target 50 high and an item 200 high
		// give 0.25. A zero-height item would divide by zero, so it keeps scale 1.
		var scaleValue = item.RectTransform.rect.height > 0 ?
			((RectTransform)item.MoveTargetObject.transform).rect.height / item.RectTransform.rect.height : 1;

		// The move uses world positions because the target can sit under a different parent.
		MovePositionGlobalWithScale(item, item.MoveTargetObject.transform.position, tweenCollection, scaleValue);
	}

	private void PlayToTargetWithCurve(TweenAnimationItem item, TweenCollection tweenCollection)
	{
		var scaleValue = item.RectTransform.rect.height > 0 ?
			((RectTransform)item.MoveTargetObject.transform).rect.height / item.RectTransform.rect.height : 1;


		var targetPos = item.MoveTargetObject.transform.position;
		var myObjPos = item.TransitionObject.transform.position;

		var dir = targetPos - myObjPos;
		// This is dir turned a quarter turn in the XY plane with z dropped: dir (10, 0) gives (0,
		// -10).
		var perpendicular = new Vector3(dir.y, -dir.x);
		// Control points are random on every call, so each play takes a different arc from the
		// current position to the target.
		var next1 = myObjPos + dir * Random.Range(-0.3f, 0.3f) + perpendicular * Random.Range(-0.8f, 0.8f);
		var next2 = targetPos;

		var controlPos1 = targetPos + dir * Random.Range(-0.25f, 0f) + perpendicular * Random.Range(-0.2f, 0.2f);

		var path = new LTBezierPath(
			new Vector3[] { myObjPos, controlPos1, next1, next2 });

		MovePositionGlobalWithCurveAndScale(item, path, tweenCollection, scaleValue);
	}

	private void PlayRotate(TweenAnimationItem item, TweenCollection tweenCollection)
	{
		tweenCollection.Add(SetAnimationEase(item, LeanTween.rotate(item.TransitionObject, item.Rotation, item.AnimationLength)
			.setDelay(item.DelayTime)));
	}

	private void PlayTypeWriter(TweenAnimationItem item, TweenCollection tweenCollection)
	{
		var textComponent = item.TransitionObject.GetComponent<Text>();

		var fullString = textComponent.text;
		RichTextSubStringMaker richTextMaker = new RichTextSubStringMaker(fullString);
		var length = StringExt.RichTextLength(fullString);
		textComponent.text = string.Empty;

		// Duration scales with the text. AnimationLength 0.1 and a length of 40 give 0.1 × 40 / 2
		// = 2 seconds. The text is emptied first, so nothing shows during the delay.
		tweenCollection.Add(SetAnimationEase(item, LeanTween.value(item.TransitionObject, val => textComponent.text = richTextMaker.ConsumeAndGetRichTextUpto(Mathf.RoundToInt(val)),
			0f, length, (item.AnimationLength * length) / 2)
			.setDelay(item.DelayTime)));
	}

	private void PlayPopup(TweenAnimationItem item, TweenCollection tweenCollection)
	{
		item.TransitionObject.transform.localScale = Vector3.one;

		// The popup is played in two halves: growth to 1.4, then a second tween delayed by the
		// first one's duration. With length 1 and delay 0.5 it grows from 0.5 to 1.0 seconds and
		// shrinks from 1.0 to 1.5.
		tweenCollection.Add(SetAnimationEase(item, LeanTween.scale(item.TransitionObject, Vector3.one * 1.4f, item.AnimationLength / 2f)
			.setDelay(item.DelayTime)));

		tweenCollection.Add(SetAnimationEase(item, LeanTween.scale(item.TransitionObject, Vector3.one, item.AnimationLength / 2f)
			.setDelay(item.DelayTime + item.AnimationLength / 2f)));
	}

	private void PlayScaleIn(TweenAnimationItem item, TweenCollection tweenCollection)
	{
		CanvasGroup canvasGroup = item.CanvasGroup;
		if (canvasGroup)
		{
			canvasGroup.alpha = 0f;
			// The fade-in takes a quarter of the length with a fixed ease, while the scale tween
			// uses the item's ease.
			tweenCollection.Add(LeanTween.value(item.TransitionObject, val => canvasGroup.alpha = val,
				0f, 1f, item.AnimationLength / 4f)
				.setEase(LeanTweenType.easeOutExpo)
				.setDelay(item.DelayTime));
		}

		// The scale starts at ScaleVector and always ends at one, so a zero ScaleVector grows from
		// nothing.
		item.TransitionObject.transform.localScale = item.ScaleVector;

		tweenCollection.Add(SetAnimationEase(item, LeanTween.scale(item.TransitionObject, Vector3.one, item.AnimationLength)
			.setDelay(item.DelayTime)));
	}


	/*Common methods for private animators and custom animator*/
	private void MovePosition(TweenAnimationItem item, Vector3 destination, TweenCollection tweenCollection)
	{
		tweenCollection.Add(SetAnimationEase(item, LeanTween.moveLocal(item.TransitionObject, destination, item.AnimationLength)
			.setDelay(item.DelayTime)));
	}

	private void MovePositionGlobalWithScale(TweenAnimationItem item, Vector3 destination, TweenCollection tweenCollection, float scale)
	{
		CanvasGroup canvasGroup = item.CanvasGroup;
		if (canvasGroup)
		{
			canvasGroup.alpha = 1f;
			// The fade takes the last fifth of the move and ends with it. Length 1 and delay 0
			// fade from 0.8 to 1.0 seconds, and alpha only drops to 0.5.
			var fadeTime = item.AnimationLength / 5f;
			tweenCollection.Add(LeanTween.value(item.TransitionObject, val => canvasGroup.alpha = val,
				1f, 0.5f, fadeTime)
				.setDelay(item.DelayTime + fadeTime * 4)
				.setEase(LeanTweenType.easeOutExpo));
		}

		tweenCollection.Add(SetAnimationEase(item, LeanTween.scale(item.TransitionObject, Vector3.one * scale, item.AnimationLength)
			.setDelay(item.DelayTime)));

		tweenCollection.Add(SetAnimationEase(item, LeanTween.move(item.TransitionObject, destination, item.AnimationLength)
			.setDelay(item.DelayTime)));
	}

	private void MovePositionGlobalWithCurveAndScale(TweenAnimationItem item, LTBezierPath ltPath, TweenCollection tweenCollection, float scale)
	{
		var canvasGroup = item.CanvasGroup;
		if (canvasGroup)
		{
			canvasGroup.alpha = 1f;
			var fadeTime = item.AnimationLength / 5f;
			tweenCollection.Add(LeanTween.value(item.TransitionObject, val => canvasGroup.alpha = val,
				1f, 0.5f, fadeTime)
				.setDelay(item.DelayTime + fadeTime * 4)
				.setEase(LeanTweenType.easeOutExpo));
		}

		tweenCollection.Add(SetAnimationEase(item, LeanTween.scale(item.TransitionObject, Vector3.one * scale, item.AnimationLength)
			.setDelay(item.DelayTime)));

		tweenCollection.Add(SetAnimationEase(item, LeanTween.move(item.TransitionObject, ltPath, item.AnimationLength)
				.setOrientToPath2d(false)
			.setDelay(item.DelayTime)));
	}


	#region HELPER METHODS

	/// <summary>
	/// The animationCurve ease type selects the item's own curve; every other value is passed
	/// straight to LeanTween.
	/// </summary>
	private LTDescr SetAnimationEase(TweenAnimationItem item, LTDescr tween)
	{
		if (item.EaseType == LeanTweenType.animationCurve)
			tween.setEase(item.AnimationCurve);
		else
			tween.setEase(item.EaseType);

		return tween;
	}

	//Reset all the items, so that the Transition animation could be played next time from the same state.
	private void ResetItems(List<TweenAnimationItem> items)
	{
		foreach (TweenAnimationItem item in items)
		{
			item.ResetItem();
		}
	}

	#endregion


	#region TRANSITION CALLBACKS

	private void OnEnterTransitionComplete()
	{
		//If its a one time animation, don't duplicate the instantiate object list.
		if (!singleAnimation)
		{
			//Clear the instantiated item list since they have been consumed, so that new ones could be instantiated next time.
			foreach (TweenAnimationItem item in enterItemList)
			{
				item.ClearInstantiatedList();
			}
		}

		isAnimating = false;

		//Transition complete callback
		onEnterTransitionCompleteAction.SafeInvoke();
	}

	private void OnExitTransitionComplete()
	{
		//If its a one time animation, don't duplicate the instantiate object list which should be destroyed manualy 
		//or by the instantiator
		//Clear the instantiated item list since they have been destroyed, so that new ones could be instantiated 
		//next time.
		if (!singleAnimation)
		{
			// Exit also resets position, rotation, scale and alpha in addition to clearing the
			// list, while enter only clears the list.
			ResetItems(exitItemList);
		}

		isAnimating = false;

		onExitTransitionCompleteAction.SafeInvoke();
	}

	#endregion

	//Event Methods

	private void OnEnableOrStart()
	{
		//Play transition animation when opened
		if (autoStart)
		{
			//In case the animation is being played without initialization
			if (!initialized)
			{
				Initialize();
			}

			PlayEnterAnimation();
		}
	}

	/// <summary>
	/// On first activation OnEnable runs before Start while started is still false, so only Start
	/// plays the enter animation. Later re-enables play it from here.
	/// </summary>
	private void OnEnable()
	{
		//Because Start will be called before OnEnable when enabled from deactivated.
		if (started)
		{
			OnEnableOrStart();
		}
	}

	private void Start()
	{
		started = true;
		OnEnableOrStart();
	}

	private void OnDisable()
	{
		//Play transition animation when closed
		if (autoStart)
		{
			//In case the animation is being played without initialization
			if (!initialized)
			{
				Initialize();
			}

			PlayExitAnimation();
		}
	}
}
