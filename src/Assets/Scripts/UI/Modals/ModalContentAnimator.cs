using System.Collections;
using UnityEngine;
using UnityEngine.Events;

// Pops a modal's content in (scale up) and out (scale down). A new animation replaces the running one, whose end is then never reported.
public class ModalContentAnimator : MonoBehaviour
{
	private const float DURATION = 0.2f;
	private const float HIDDEN_SCALE = 0.8f;

	public void Show(UnityAction onComplete)
	{
		Play(HIDDEN_SCALE, 1f, onComplete);
	}

	public void Hide(UnityAction onComplete)
	{
		Play(1f, HIDDEN_SCALE, onComplete);
	}

	private void Play(float from, float to, UnityAction onComplete)
	{
		StopAllCoroutines();
		if (!isActiveAndEnabled)
		{
			transform.localScale = Vector3.one * to;
			onComplete();
			return;
		}
		StartCoroutine(Scale(from, to, onComplete));
	}

	private IEnumerator Scale(float from, float to, UnityAction onComplete)
	{
		for (float time = 0f; time < DURATION; time += Time.deltaTime)
		{
			transform.localScale = Vector3.one * Mathf.Lerp(from, to, time / DURATION);
			yield return null;
		}
		transform.localScale = Vector3.one * to;
		onComplete();
	}
}
