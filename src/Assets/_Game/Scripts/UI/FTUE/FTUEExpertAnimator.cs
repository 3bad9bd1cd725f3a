/*
 * Keeps an animator blinking at random intervals for as long as its object stays enabled.
 */
using System.Collections;
using UnityEngine;

public class FTUEExpertAnimator : MonoBehaviour
{
  [SerializeField]
  private Animator animator;

  private int blinkId = Animator.StringToHash("Blink");

  private void OnEnable()
  {
    StartCoroutine(Blink());
  }

  private IEnumerator Blink()
  {
    while(true)
    {
      animator.SetTrigger(blinkId);
      // The integer overload of Random.Range excludes 5, so each wait is a whole 2, 3 or 4
      // seconds.
      yield return new WaitForSeconds(Random.Range(2,5));
    }
  }
}
