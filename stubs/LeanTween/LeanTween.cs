// Stand-in for the LeanTween tweening add-on (LeanTween, LTDescr, LeanTweenType, LTBezierPath; not available here): tweens run on the engine's frame clock, call onUpdate with the eased value and onComplete at the end, and stop when their object is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
	easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc,
	easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, easeSpring, easeShake,
	punch, once, clamp, pingPong, animationCurve
}

// A cubic Bézier path; points come in fours: start, end control, start control, end.
public class LTBezierPath
{
	public Vector3[] pts;
	public LTBezierPath(Vector3[] pts_) { pts = pts_; }

	/// <summary>
	/// Each curve gets an equal share of the ratio and is walked by its raw Bézier parameter, so
	/// speed along the path changes with curve lengths and control points; LeanTween instead splits
	/// the ratio by the measured lengths of the curves.
	/// </summary>
	public Vector3 point(float ratio)
	{
		int curves = Mathf.Max(pts.Length / 4, 1);
		float f = Mathf.Clamp01(ratio) * curves;
		int i = Mathf.Min((int)f, curves - 1);
		float t = f - i, u = 1f - t;
		Vector3 p0 = pts[i * 4], c1 = pts[i * 4 + 2], c2 = pts[i * 4 + 1], p1 = pts[i * 4 + 3];
		return u * u * u * p0 + 3f * u * u * t * c1 + 3f * u * t * t * c2 + t * t * t * p1;
	}
}

public class LTDescr
{
	internal int m_Id;
	internal GameObject m_Target;
	internal Func<Vector3> m_GetFrom;
	internal Action<Vector3, float> m_Apply;
	internal Vector3 m_From, m_To;
	internal bool m_Started;
	internal float m_Passed;
	internal float m_Direction = 1f;
	internal int m_LoopCount;
	internal bool m_PingPong;
	internal bool m_OrientToPath2d;
	internal AnimationCurve m_Curve;
	internal LeanTweenType m_Ease = LeanTweenType.linear;

	public int id { get { return m_Id; } }
	public float time;
	public float delay;
	public Action onComplete;

	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setEase(LeanTweenType easeType) { m_Ease = easeType; return this; }
	public LTDescr setEase(AnimationCurve easeCurve) { m_Curve = easeCurve; m_Ease = LeanTweenType.animationCurve; return this; }
	public LTDescr setLoopPingPong(int loops) { m_PingPong = true; m_LoopCount = loops == -1 ? -1 : loops * 2; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setOrientToPath2d(bool doesOrient2d) { m_OrientToPath2d = doesOrient2d; return this; }

	// The eases the game asks for; any other runs linear.
	internal float Ease(float r)
	{
		switch (m_Ease)
		{
			case LeanTweenType.animationCurve: return m_Curve != null ? m_Curve.Evaluate(r) : r;
			case LeanTweenType.easeInQuad: return r * r;
			case LeanTweenType.easeOutQuad: return 1f - (1f - r) * (1f - r);
			case LeanTweenType.easeInOutQuad: return r < 0.5f ? 2f * r * r : 1f - Mathf.Pow(-2f * r + 2f, 2f) / 2f;
			case LeanTweenType.easeOutCubic: return 1f - Mathf.Pow(1f - r, 3f);
			case LeanTweenType.easeInOutCubic: return r < 0.5f ? 4f * r * r * r : 1f - Mathf.Pow(-2f * r + 2f, 3f) / 2f;
			case LeanTweenType.easeOutQuart: return 1f - Mathf.Pow(1f - r, 4f);
			case LeanTweenType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * r) - 1f) / 2f;
			case LeanTweenType.easeInExpo: return r <= 0f ? 0f : Mathf.Pow(2f, 10f * r - 10f);
			case LeanTweenType.easeOutExpo: return r >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * r);
			case LeanTweenType.easeInOutExpo: return r <= 0f ? 0f : r >= 1f ? 1f : r < 0.5f ? Mathf.Pow(2f, 20f * r - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * r + 10f)) / 2f;
			case LeanTweenType.easeInCirc: return 1f - Mathf.Sqrt(1f - r * r);
			case LeanTweenType.easeOutCirc: return Mathf.Sqrt(1f - (r - 1f) * (r - 1f));
			case LeanTweenType.easeInOutCirc: return r < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * r * r)) / 2f : (Mathf.Sqrt(1f - Mathf.Pow(-2f * r + 2f, 2f)) + 1f) / 2f;
			case LeanTweenType.easeOutBack: return 1f + 2.70158f * Mathf.Pow(r - 1f, 3f) + 1.70158f * Mathf.Pow(r - 1f, 2f);
			case LeanTweenType.easeInOutBack: return r < 0.5f ? (4f * r * r * (3.5949095f * 2f * r - 2.5949095f)) / 2f : (Mathf.Pow(2f * r - 2f, 2f) * (3.5949095f * (r * 2f - 2f) + 2.5949095f) + 2f) / 2f;
			default: return r;
		}
	}

	internal void CallOnComplete() { if (onComplete != null) onComplete(); }
}

public class LeanTween
{
	static readonly List<LTDescr> s_Tweens = new List<LTDescr>();
	static int s_NextId;

	static LeanTween() { Engine.AddUpdater(Update, () => s_Tweens.Clear()); }

	/// <summary>
	/// Tweens are kept in a list with no cap; LeanTween keeps a fixed pool (400 unless init sets
	/// another size) and reports an error when it is full.
	/// </summary>
	static LTDescr Add(GameObject target, float time, Func<Vector3> from, Vector3 to, Action<Vector3, float> apply)
	{
		// Ids here are a plain running count starting at 1; LeanTween's uniqueId also packs the
		// pool slot and a reuse counter.
		LTDescr d = new LTDescr { m_Id = ++s_NextId, m_Target = target, time = time, m_GetFrom = from, m_To = to, m_Apply = apply };
		s_Tweens.Add(d);
		return d;
	}

	// One frame of every tween: delay, eased value, ping-pong loops, completion.
	static void Update()
	{
		foreach (LTDescr d in s_Tweens.ToArray())
		{
			if (!s_Tweens.Contains(d)) continue;
			if ((object)d.m_Target != null && !d.m_Target) { s_Tweens.Remove(d); continue; }
			float dt = Time.deltaTime;
			if (d.delay > 0f)
			{
				d.delay -= dt;
				if (d.delay > 0f) continue;
				dt = -d.delay;
				d.delay = 0f;
			}
			if (!d.m_Started)
			{
				d.m_Started = true;
				if (d.m_GetFrom != null) d.m_From = d.m_GetFrom();
			}
			d.m_Passed += dt;
			bool end = d.m_Passed >= d.time;
			float r = d.time <= 0f ? 1f : Mathf.Clamp01(d.m_Passed / d.time);
			float e = d.Ease(d.m_Direction > 0f ? r : 1f - r);
			Engine.Guard(() => d.m_Apply(Vector3.LerpUnclamped(d.m_From, d.m_To, e), e));
			if (!end) continue;
			if (!d.m_PingPong || d.m_LoopCount == 0 || d.m_LoopCount == 1)
			{
				s_Tweens.Remove(d);
				Engine.Guard(d.CallOnComplete);
				continue;
			}
			if (d.m_LoopCount > 0) d.m_LoopCount--;
			d.m_Direction = -d.m_Direction;
			d.m_Passed = 0f;
		}
	}

	public static LTDescr descr(int uniqueId) { return s_Tweens.Find(t => t.m_Id == uniqueId); }

	public static void cancel(int uniqueId, bool callOnComplete)
	{
		LTDescr d = descr(uniqueId);
		if (d == null) return;
		s_Tweens.Remove(d);
		if (callOnComplete) d.CallOnComplete();
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Add(gameObject, time, () => new Vector3(from, 0f, 0f), new Vector3(to, 0f, 0f), (v, e) => callOnUpdate(v.x));
	}

	public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
	{
		return Add(gameObject, time, null, Vector3.zero, (v, e) => callOnUpdate(Color.LerpUnclamped(from, to, e)));
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => t.position, to, (v, e) => t.position = v);
	}

	public static LTDescr move(GameObject gameObject, LTBezierPath to, float time)
	{
		Transform t = gameObject.transform;
		LTDescr d = null;
		d = Add(gameObject, time, null, Vector3.zero, (v, e) =>
		{
			Vector3 p = to.point(e);
			if (d.m_OrientToPath2d)
			{
				Vector3 dir = to.point(Mathf.Min(e + 0.001f, 1f)) - to.point(Mathf.Max(e - 0.001f, 0f));
				t.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
			}
			t.position = p;
		});
		return d;
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => t.localPosition, to, (v, e) => t.localPosition = v);
	}

	// Catmull-Rom spline: the first and last points only shape the ends.
	public static LTDescr moveSplineLocal(GameObject gameObject, Vector3[] to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, null, Vector3.zero, (v, e) => t.localPosition = Spline(to, e));
	}

	/// <summary>
	/// Each segment between the inner points gets an equal share of the ratio: six points give
	/// three segments, so ratio 0.5 gives f 1.5, segment 1 (from p[2] to p[3]) at u 0.5.
	/// LeanTween's spline by default moves at constant speed by arc length.
	/// </summary>
	static Vector3 Spline(Vector3[] p, float ratio)
	{
		int segments = p.Length - 3;
		if (segments < 1) return p[p.Length - 1];
		float f = Mathf.Clamp01(ratio) * segments;
		int i = Mathf.Min((int)f, segments - 1);
		float u = f - i;
		Vector3 a = p[i], b = p[i + 1], c = p[i + 2], d = p[i + 3];
		return 0.5f * (2f * b + (-a + c) * u + (2f * a - 5f * b + 4f * c - d) * u * u + (-a + 3f * b - 3f * c + d) * u * u * u);
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => t.localScale, to, (v, e) => t.localScale = v);
	}

	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) { return scale(rectTrans.gameObject, to, time); }

	public static LTDescr scaleX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => t.localScale, new Vector3(to, 0f, 0f), (v, e) => t.localScale = new Vector3(v.x, t.localScale.y, t.localScale.z));
	}

	public static LTDescr scaleY(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => t.localScale, new Vector3(0f, to, 0f), (v, e) => t.localScale = new Vector3(t.localScale.x, v.y, t.localScale.z));
	}

	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => t.eulerAngles, to, (v, e) => t.eulerAngles = v);
	}

	// Tweens the color of the object's UI graphic, from its color when the tween starts.
	public static LTDescr color(RectTransform rectTrans, Color to, float time)
	{
		Graphic graphic = rectTrans.GetComponent<Graphic>();
		Color from = Color.white;
		return Add(rectTrans.gameObject, time, () => { if (graphic != null) from = graphic.color; return Vector3.zero; }, Vector3.zero,
			(v, e) => { if (graphic != null) graphic.color = Color.LerpUnclamped(from, to, e); });
	}
}
