/*
 * Builds LeanTween animations for UI: fades, scale pops, straight and spline moves, counting text,
 * card flips and slider values. Most methods return the started LTDescr or a TweenCollection of
 * the tweens they start, so callers can track them. Multi-step effects are timed either by delays
 * worked out as fractions of the total time, or by queues whose next step starts from the previous
 * tween's onComplete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public static class LeanTweenHelper
{
  /// <summary>
  /// Formatter delegates over TextFormatter, held once so the count overloads can take them as
  /// Func&lt;long, string&gt;; they differ only in the arguments passed on.
  /// </summary>
  private static Func<long, string> FormatWithSpace = (count) => TextFormatter.Count(count);
  private static Func<long, string> FormatNoSpace = (count) => TextFormatter.Count(count, false);
  private static Func<long, string> FormatAbbreviatedNoSpace = (count) => TextFormatter.AbbreviatedCount(count, false);
  private static Func<long, string> FormatCash = (cashValue) => TextFormatter.Cash(cashValue);
  private static Func<long, string> FormatCashNoSpace = (cashValue) => TextFormatter.Cash(cashValue, 2, false);
  private static Func<long, string> FormatCashWithCommas = (cashValue) => TextFormatter.Commas(cashValue);

  public static float CardFlipTime
  {
    get
    {
      return 0.75F;
    }
  }

  /// <summary>
  /// Tweens only the alpha, rereading r, g and b each frame so color changes made during the tween
  /// survive. A null fromAlpha starts from the current alpha.
  /// </summary>
  public static LTDescr ImageAlpha(Image image, float toAlpha, float time, float? fromAlpha = null)
  {
    return LeanTween.value(image.gameObject, alpha => {
      image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
    }, fromAlpha.HasValue ? fromAlpha.Value : image.color.a, toAlpha, time);
  }

  public static LTDescr ImageColor(Image image, Color toColor, float time)
  {
    return LeanTween.value(image.gameObject, val => {
      image.color = val;
    }, image.color, toColor, time);
  }

  /// <summary>
  /// Returns a RunningTween built from the tween id instead of the LTDescr, so no further settings
  /// can be chained onto it.
  /// </summary>
  public static RunningTween TextColor(Text text, Color toColor, float time, float delay = 0F)
  {
    return new RunningTween(LeanTween.value(text.gameObject, val => {
      text.color = val;
    }, text.color, toColor, time).setDelay(delay).id);
  }

  /// <summary>
  /// Changes only the height; the width is reread each frame so concurrent width changes are kept.
  /// </summary>
  public static LTDescr SizeDeltaY(RectTransform rectTransform, float to, float time)
  {
    float from = rectTransform.sizeDelta.y;
    return LeanTween.value(rectTransform.gameObject, (y) => {
      rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, y);
    }, from, to, time)
    .setEase(LeanTweenType.easeInOutCubic);
  }

  /// <summary>
  /// Grows to 1.2 and back through one ping-pong loop while alpha fades from 1 to 0, starting after
  /// half of time. Only the fade tween is returned.
  /// </summary>
  public static LTDescr ScaleUpAndFadeImage(ImageOrCanvasGroup image, float time = 0.2F)
  {
    LeanTween.scale(image.GameObject, new Vector3(1.2F, 1.2F, 1), time)
      .setLoopPingPong(1);

    return LeanTweenHelper.Alpha(image, 0F, 1F, time)
      .setEase(LeanTweenType.easeInExpo)
      .setDelay(time / 2);
  }

  public static TweenCollection ScaleAndFadeImage(Image image, float alpha, Vector3 scale, float time)
  {
    return new TweenCollection()
    {
      ImageAlpha(image, alpha, time),
      LeanTween.scale(image.gameObject, scale, time)
    };
  }

  public static TweenCollection GrowAndTweenText(GameObject objToGrow, Text text,
                                                  long startCount, long endCount,
                                                  Vector3 scale, float time,
                                                  Func<long, string> countFormatter = null,
                                                  UnityAction onComplete = null)
  {
    return GrowAndTweenText(
      objToGrow,
      (count) => text.text = countFormatter(count),
      startCount, endCount, scale, time,
      onComplete);
  }

  /// <summary>
  /// Plays grow, count and shrink one after another in quarters of time: with time 2, grow 0.5,
  /// count 1.0, shrink 0.5, then onComplete. Each tween joins the returned collection only when its
  /// step starts, so later steps are absent from it until reached.
  /// </summary>
  public static TweenCollection GrowAndTweenText(GameObject objToGrow, UnityAction<long> setText,
                                                  long startCount, long endCount,
                                                  Vector3 scale, float time,
                                                  UnityAction onComplete = null)
  {
    TweenCollection collection = new TweenCollection();
    ActionQueue queue = new ActionQueue();
    float unitTime = time / 4;

    queue.Enqueue(resume => {
      collection.Add(
        LeanTween.scale(
          objToGrow,
          scale,
          unitTime)
        .setEase(LeanTweenType.easeOutQuad)
        .setOnComplete(() => resume())
      );
    });

    queue.Enqueue(resume => {
      collection.Add(TweenCount(
        objToGrow,
        setText,
        startCount, endCount,
        unitTime * 2,
        resume));
    });

    queue.Enqueue(resume => {
      collection.Add(LeanTween.scale(
        objToGrow, Vector3.one, unitTime)
        .setEase(LeanTweenType.easeInQuad)
        .setOnComplete(() => resume()));
    });

    queue.EnqueueImmediateConsuming(() => onComplete.SafeInvoke());
    queue.Start();
    return collection;
  }

  /// <summary>
  /// finalPosition goes to moveLocal, so it is a position in start's parent space. Without
  /// onComplete, start snaps back to its original position and unit scale at the end, making the
  /// move transient; with onComplete the object stays at the target.
  /// </summary>
  public static TweenCollection MoveToPositionWhileScaling(RectTransform finish,
                                                            RectTransform start, float time,
                                                            Vector3 scale, UnityAction onComplete = null)
  {
    TweenCollection retval = new TweenCollection();
    Vector3 finalPosition = Gilbert.ConvertCenterOfRectToLocalPoint(finish, start);
    Vector3 originalPosition = start.localPosition;

    retval.Add(LeanTween.scale(start.gameObject, scale, time));
    retval.Add(
      LeanTween.moveLocal(start.gameObject, finalPosition, time)
      .setEase(LeanTweenType.easeOutExpo)
      .setOnComplete(() => {
        if (onComplete == null)
        {
          start.localPosition = originalPosition;
          start.localScale = Vector3.one;
        }
        else
          onComplete();
      })
    );
    return retval;
  }

  /// <summary>
  /// Same as the overload above, but the local destination is given directly and the move eases
  /// in-out cubic.
  /// </summary>
  public static TweenCollection MoveToPositionWhileScaling(Vector3 destination,
                                                            RectTransform start, float time,
                                                            Vector3 scale, UnityAction onComplete = null)
  {
    TweenCollection retval = new TweenCollection();
    Vector3 originalPosition = start.localPosition;
    retval.Add(LeanTween.scale(start.gameObject, scale, time));
    retval.Add(
      LeanTween.moveLocal(start.gameObject, destination, time)
      .setEase(LeanTweenType.easeInOutCubic)
      .setOnComplete(() => {
        if (onComplete == null)
        {
          start.localPosition = originalPosition;
          start.localScale = Vector3.one;
        }
        else
          onComplete();
      })
    );
    return retval;
  }

  /// <summary>
  /// Moves along a spline through a computed midpoint so the path bows sideways, with the same
  /// snap-back rule as the straight moves when onComplete is null.
  /// </summary>
  public static TweenCollection CurvyMoveToPositionWhileScaling(RectTransform finish,
                                                                RectTransform start, float time,
                                                                Vector3 scale, UnityAction onComplete = null)
  {
    TweenCollection retval = new TweenCollection();
    Vector3 finalPosition = Gilbert.ConvertCenterOfRectToLocalPoint(finish, start);
    Vector3 originalPosition = start.localPosition;
    retval.Add(LeanTween.scale(start.gameObject, scale, time));

    Vector3 midPosition;

    // Nearly vertical moves bow 50 units sideways, toward +x when moving up: from (0,0) to (5,200)
    // the midpoint is (50,100). Mathf.Sign returns 1 for zero, so equal y also bows to +x.
    if (Gilbert.ApproximatelyWithinRange(finalPosition.x, originalPosition.x, 10))
    {
      midPosition = new Vector3(
        originalPosition.x + 50 * Mathf.Sign(finalPosition.y - originalPosition.y),
        (originalPosition.y + finalPosition.y) / 2,
        finalPosition.z
      );
    }
    else
    {
      // Otherwise the midpoint keeps 90 percent of the start x, so the path first runs mostly
      // vertically: from x 0 to x 300 the mid x is 30.
      midPosition = new Vector3(
        0.9F * originalPosition.x + 0.1F * finalPosition.x,
        (originalPosition.y + finalPosition.y) / 2,
        finalPosition.z
      );
    }

    // The end points are repeated because LeanTween uses the first and last spline points only as
    // control points.
    Vector3[] path =
    {
      originalPosition,
      originalPosition,
      midPosition,
      finalPosition,
      finalPosition
    };

    retval.Add(
      LeanTween.moveSplineLocal(start.gameObject, path, time)
      .setEase(LeanTweenType.easeInOutCubic)
      .setOnComplete(() => {
        if (onComplete == null)
        {
          start.localPosition = originalPosition;
          start.localScale = Vector3.one;
        }
        else
          onComplete();
      })
    );
    return retval;
  }

  public static LTDescr FloatTextUp(Text text, float floatDistance, float animationTime)
  {
    Vector3 finalPosition = text.transform.localPosition + new Vector3(0, floatDistance, 0);
    return LeanTween.moveLocal(text.gameObject, finalPosition, animationTime)
      .setEase(LeanTweenType.easeOutCubic);
  }

  /// <summary>
  /// Alpha goes from 0 to 1 over the first half while PopIn runs across the full time.
  /// </summary>
  public static TweenCollection PopAndFadeInImage(ImageOrCanvasGroup image, float maxScale, float animationTime)
  {
    TweenCollection retval = new TweenCollection();
    retval.Add(LeanTweenHelper.Alpha(image, 1, 0, animationTime/2));

    retval.AddRange(PopIn(image.GameObject, maxScale, animationTime));

    return retval;
  }

  /// <summary>
  /// Both tweens start at once and the delay orders them. With the defaults the object grows to
  /// 1.15 over 0.16 s, then settles to unit scale over 0.08 s from 0.16 s.
  /// </summary>
  public static TweenCollection PopIn(GameObject obj, float maxScale = 1.15f, float animationTime = 0.24f)
  {
    TweenCollection retval = new TweenCollection();
    float unitTime = animationTime / 3;

    retval.Add(
      LeanTween.scale(obj, Vector3.one * maxScale, unitTime * 2)
    );

    retval.Add(
      LeanTween.scale(obj, Vector3.one, unitTime)
      .setDelay(unitTime * 2)
    );

    return retval;
  }

  /// <summary>
  /// Two halves; easeOutBack overshoots its target, adding bounce to each.
  /// </summary>
  public static TweenCollection PopForAttention(GameObject obj, float maxScale = 1.15f, float animationTime = 0.24f)
  {
    TweenCollection retval = new TweenCollection();
    float unitTime = animationTime * 0.5f;
    retval.Add(
      LeanTween.scale(obj, Vector3.one * maxScale, unitTime)
      .setEase(LeanTweenType.easeOutBack)
    );
    retval.Add(
      LeanTween.scale(obj, Vector3.one, unitTime)
      .setDelay(unitTime)
      .setEase(LeanTweenType.easeOutBack)
    );
    return retval;
  }

  /// <summary>
  /// Swells over the first third, then shrinks to zero over the other two thirds, leaving the
  /// object at zero scale.
  /// </summary>
  public static TweenCollection PopOut(GameObject obj, float maxScale = 1.15f, float animationTime = 0.24f)
  {
    TweenCollection retval = new TweenCollection();
    float unitTime = animationTime / 3;

    retval.Add(
      LeanTween.scale(obj, Vector3.one * maxScale, unitTime)
    );

    retval.Add(
      LeanTween.scale(obj, Vector3.zero, unitTime * 2)
      .setDelay(unitTime)
    );

    return retval;
  }

  /// <summary>
  /// In sixths: swell over one, shrink to zero over two, then swell and settle back to unit scale.
  /// onPoppedOut runs at the halfway point while the object is at zero scale, at 0.6 s for
  /// animationTime 1.2. The pop-back tweens are timed by delay alone.
  /// </summary>
  public static TweenCollection PopOutDoSomethingAndPopBackIn(GameObject obj,
                                                              float maxScale,
                                                              float animationTime,
                                                              UnityAction onPoppedOut)
  {
    TweenCollection retval = new TweenCollection();
    float sixth = animationTime / 6;

    retval.Add(
      LeanTween.scale(obj, Vector3.one * maxScale, sixth)
    );

    retval.Add(
      LeanTween.scale(obj, Vector3.zero, sixth * 2)
      .setDelay(sixth)
      .setOnComplete(() => { onPoppedOut(); })
    );

    retval.Add(
      LeanTween.scale(obj, Vector3.one * maxScale, sixth)
      .setDelay(sixth * 3)
    );

    retval.Add(
      LeanTween.scale(obj, Vector3.one, sixth * 2)
      .setDelay(sixth * 4)
    );
    return retval;
  }

  /// <summary>
  /// Runs grow, count and shrink in sequence, each step consuming the queue when its tween
  /// completes, then onComplete. tweenCount is called only when its step is reached, so the count
  /// tween is created after the grow finishes.
  /// </summary>
  public static void PopAndIncreaseCount(Text text, Func<LTDescr> tweenCount, float maxScale, float scaleTime = 0.2F, UnityAction onComplete = null)
  {
    Queue<UnityAction> animQueue = new Queue<UnityAction>();
    animQueue.Enqueue(() =>
      LeanTween.scale(text.rectTransform, Vector3.one * maxScale, scaleTime)
        .setEase(LeanTweenType.easeInExpo)
        .setOnComplete(() => animQueue.Consume())
    );

    animQueue.Enqueue(() =>
      tweenCount().SetOnComplete(() => animQueue.Consume())
    );

    animQueue.Enqueue(() =>
      LeanTween.scale(text.rectTransform, Vector3.one, scaleTime)
        .setEase(LeanTweenType.easeOutExpo)
        .SetOnComplete(() => animQueue.Consume())
    );

    animQueue.EnqueueImmediateConsuming(() => onComplete.SafeInvoke());
    animQueue.Consume();
  }

  /// <summary>
  /// Tweens a 0 to 1 fraction and interpolates the ticks as long through Gilbert.LerpLong: a float
  /// holds integers exactly only up to 16,777,216, less than two seconds of ticks.
  /// </summary>
  public static LTDescr TweenTimespan(GameObject obj, UnityAction<TimeSpan> onUpdate,
                                      TimeSpan currentTime, TimeSpan newTime,
                                      float animationTime)
  {

    return LeanTween.value(obj, val => {
        onUpdate(TimeSpan.FromTicks(Gilbert.LerpLong(currentTime.Ticks, newTime.Ticks, val, true)));
    }, 0, 1, animationTime);
  }

  /// <summary>
  /// While animating, shows comma-expanded cash when expandOnAnimate is true, else the compact
  /// no-space form; the final value always uses the compact no-space form.
  /// </summary>
  public static LTDescr TweenCash(Text cashText, long currentCash, long newCash, float animationTime, bool expandOnAnimate = true)
  {
    Func<long, string> formatter = (val) => FormatCashNoSpace(val);
    if (expandOnAnimate) formatter = FormatCashWithCommas;
    return TweenCount(cashText, currentCash,
                      newCash, animationTime,
                      formatter, FormatCashNoSpace);
  }

  /// <summary>
  /// No final formatter, so the end value keeps the same points formatting.
  /// </summary>
  public static LTDescr TweenPoints(Text pointsText, int currentPoints, int newPoints, float animationTime, TextType pointsTextSize)
  {
    return TweenCount(pointsText, currentPoints,
                      newPoints, animationTime,
                      (val) => TextFormatter.PointsFormattedWithCommas(val, pointsTextSize));
  }

  public static LTDescr TweenCountNoSpace(Text cashText, int currentCash, int newCash, float animationTime)
  {
    return TweenCount(cashText, currentCash, newCash, animationTime, FormatNoSpace);
  }

  public static LTDescr TweenAbbreviatedCountNoSpace(Text cashText, int currentCash, int newCash, float animationTime)
  {
    return TweenCount(cashText, currentCash, newCash, animationTime, FormatAbbreviatedNoSpace);
  }

  public static LTDescr TweenCount(Text text, long startingCount, long endingCount, float animationTime,
                                  Func<long, string> countFormatter, Func<long, string> finalFormatter = null)
  {
    return TweenCount(text.gameObject, (str) => text.text = str, startingCount, endingCount, animationTime, countFormatter, finalFormatter);
  }

  public static LTDescr TweenCount(TextMeshProUGUI text, long startingCount, long endingCount, float animationTime,
                                  Func<long, string> countFormatter, Func<long, string> finalFormatter = null)
  {
    return TweenCount(text.gameObject, (str) => text.text = str, startingCount, endingCount, animationTime, countFormatter, finalFormatter);
  }

  /// <summary>
  /// Counts tween as float, so values above 16,777,216 move in float steps and the cast to long
  /// truncates. On completion the exact endingCount is written before onComplete runs.
  /// </summary>
  public static LTDescr TweenCount(GameObject obj, UnityAction<long> setCount, long startingCount, long endingCount, float animationTime,
                                   UnityAction onComplete = null)
  {
    return LeanTween.value(obj, (count) => setCount((long)count), (float)startingCount, (float)endingCount, animationTime)
             .setEase(LeanTweenType.easeOutCubic).setOnComplete(() => {
                setCount(endingCount);
                onComplete.SafeInvoke();
              });
  }

  /// <summary>
  /// On completion, finalFormatter formats endingCount when given, otherwise countFormatter does.
  /// </summary>
  public static LTDescr TweenCount(GameObject obj, UnityAction<string> setCount, long startingCount, long endingCount, float animationTime,
                                  Func<long, string> countFormatter, Func<long, string> finalFormatter = null)
  {
    return LeanTween.value(obj, (count) => setCount(countFormatter((long)count)),
                          (float)startingCount, (float)endingCount, animationTime)
             .setEase(LeanTweenType.easeOutCubic).setOnComplete(
               () => {
                 if (finalFormatter == null)
                  setCount(countFormatter(endingCount));
                 else
                  setCount(finalFormatter(endingCount));
               });
  }

  public static LTDescr TweenCashWithComma(Text cashText, long currentCash, long newCash, float animationTime)
  {
    Func<long, string> formatter = FormatCashWithCommas;
    return TweenCount(cashText, currentCash, newCash, animationTime, formatter);
  }

  public static LTDescr TweenSlider(Slider slider, float startingValue, float newValue, float animationTime)
  {
    return LeanTween.value(slider.gameObject, val => { slider.value = val; }, startingValue, newValue, animationTime);
  }

  public enum CardFaceType
  {
    Back, Front
  }

  public static void SetUnFlipped(GameObject gameObject)
  {
    gameObject.transform.rotation = Quaternion.identity;
  }

  /// <summary>
  /// ToHalfFlipped turns from flat to edge-on; FromHalfFlipped turns from edge-on back to flat. Two
  /// calls with a face swap between make a full flip.
  /// </summary>
  public enum FlipOverType
  {
    ToHalfFlipped, FromHalfFlipped
  }

  /// <summary>
  /// With toggleCameraMode true the main camera goes to perspective for the turn so the rotation
  /// shows depth; completion sets it back to orthographic either way. The start angle is set first,
  /// overwriting any current rotation. easeInCirc speeds into the edge-on pose and easeOutCirc
  /// slows out of it.
  /// </summary>
  public static LTDescr FlipOver(FlipOverType flipType, GameObject gameObject, float time,
                                 UnityAction onComplete = null, bool toggleCameraMode = true)
  {
    Camera.main.orthographic = !toggleCameraMode;
    Vector3 fromRotationVector = flipType == FlipOverType.FromHalfFlipped ? new Vector3(0, 90, 0) : Vector3.zero;
    gameObject.transform.rotation = Quaternion.Euler(fromRotationVector);
    return LeanTween
      .rotate(gameObject, flipType == FlipOverType.FromHalfFlipped ?
                          Vector3.zero : new Vector3(0, -90, 0), time)
      .setEase(flipType == FlipOverType.ToHalfFlipped ? LeanTweenType.easeInCirc : LeanTweenType.easeOutCirc)
      .setOnComplete(() => {
        Camera.main.orthographic = true;
        onComplete.SafeInvoke();
      });
  }

  /// <summary>
  /// Like FlipOver, but the face picks the direction: Front turns toward -90 degrees on y, Back
  /// toward +90.
  /// </summary>
  public static LTDescr Flip(FlipOverType flipType, CardFaceType face, GameObject gameObject, float time,
                             UnityAction onComplete = null, bool toggleCameraMode = true)
  {
    Camera.main.orthographic = !toggleCameraMode;
    float yDelta = face == CardFaceType.Front ? -90 : 90;
    Vector3 fromRotationVector = flipType == FlipOverType.FromHalfFlipped ? new Vector3(0, yDelta, 0) : Vector3.zero;
    gameObject.transform.rotation = Quaternion.Euler(fromRotationVector);
    return LeanTween
        .rotate(gameObject, flipType == FlipOverType.FromHalfFlipped ?
                            Vector3.zero : new Vector3(0, yDelta, 0), time)
        .setEase(LeanTweenType.easeInOutSine)
        .setOnComplete(() =>  {
          Camera.main.orthographic = true;
          onComplete.SafeInvoke();
        });
  }

  /// <summary>
  /// Resets alpha and scale, then in sixths of time: moves to the world-space destination over
  /// four, fires justBeforeReachPosition at three, then onReachPosition, then pulses to 1.2 scale
  /// while fading out over two. With time 1.2 the early callback fires at 0.6 s, the move ends at
  /// 0.8 s and the fade at 1.2 s.
  /// </summary>
  public static TweenCollection TweenToPositionAndPopOut(ImageOrCanvasGroup imgOrCanvasGroup, Vector3 destination, LeanTweenType movementEase, float time,
    UnityAction justBeforeReachPosition = null, UnityAction onReachPosition = null)
  {
    TweenCollection tweenCollection = new TweenCollection();
    Queue<UnityAction> animQueue = new Queue<UnityAction>();
    float unitTime = time / 6;
    imgOrCanvasGroup.Alpha = 1;

    imgOrCanvasGroup.RectTransform.localScale = Vector3.one;
    animQueue.Enqueue(() =>
    {
      // The early callback is scheduled on the object's first MonoBehaviour component, so the
      // object needs one.
      imgOrCanvasGroup.GameObject.GetComponent<MonoBehaviour>()
        .Schedule(
          unitTime * 3,
          () => justBeforeReachPosition.SafeInvoke()
        );
      tweenCollection.Add(
        LeanTween.move(imgOrCanvasGroup.GameObject, destination, unitTime * 4)
          .setEase(movementEase)
          .setOnComplete(() =>
          {
            onReachPosition.SafeInvoke();
            animQueue.Consume();
          })
      );
    });

    animQueue.Enqueue(() =>
    {
      tweenCollection.Add(
        LeanTween.scale(imgOrCanvasGroup.GameObject, Vector3.one * 1.2f, unitTime)
          .setLoopPingPong(1)
      );

      tweenCollection.Add(
        LeanTween.value(imgOrCanvasGroup.GameObject, (float val) => imgOrCanvasGroup.Alpha = val, 1, 0, unitTime * 2)
          .setOnComplete(() => animQueue.Consume())
      );
    });

    animQueue.Consume();
    return tweenCollection;
  }

  /// <summary>
  /// Parameters are toAlpha then fromAlpha, the reverse of the from, to order LeanTween.value
  /// takes.
  /// </summary>
  public static LTDescr Alpha(ImageOrCanvasGroup imgOrCanvasGroup, float toAlpha, float fromAlpha, float time)
  {
    return LeanTween.value(imgOrCanvasGroup.GameObject, (float val) => imgOrCanvasGroup.Alpha = val, fromAlpha, toAlpha, time);
  }
}
