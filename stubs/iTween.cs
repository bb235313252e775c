// Stand-in for the iTween animation plug-in (outside code, not served by any registry): MoveTo, ScaleTo,
// ScaleFrom and PunchScale over "time" after "delay" with the named ease, then "oncomplete" sent with
// "oncompleteparams" to "oncompletetarget" (or the tweened object) through SendMessage. Written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInBack, easeOutBack, linear, punch }

	Action<float> apply;
	Dictionary<string, object> args;
	Coroutine routine;

	/// <summary>
	/// Any ease type without its own case, such as easeOutQuad (the default here), the quad eases,
	/// easeInCubic or punch, uses the smoothstep curve t*t*(3-2t) in this stub, unlike iTween,
	/// where each type has its own curve.
	/// </summary>
	static float Ease(EaseType type, float t)
	{
		const float s = 1.70158f;
		switch (type)
		{
			case EaseType.easeOutCubic: t -= 1; return t * t * t + 1;
			case EaseType.easeInBack: return t * t * ((s + 1) * t - s);
			case EaseType.easeOutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
			case EaseType.linear: return t;
			default: return t * t * (3 - 2 * t);
		}
	}

	static T Arg<T>(Dictionary<string, object> args, string key, T fallback)
	{
		object v;
		return args.TryGetValue(key, out v) ? (T)v : fallback;
	}

	static void Launch(GameObject target, Dictionary<string, object> args, Action<float> apply)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.apply = apply;
		tween.args = args;
		tween.routine = tween.StartCoroutine(tween.Run());
	}

	IEnumerator Run()
	{
		float delay = Convert.ToSingle(Arg<object>(args, "delay", 0f));
		if (delay > 0) yield return new WaitForSeconds(delay);
		float time = Convert.ToSingle(Arg<object>(args, "time", 1f)), elapsed = 0;
		EaseType ease = Arg(args, "easetype", EaseType.easeOutQuad);
		apply(0);
		while (elapsed < time)
		{
			yield return null;
			elapsed += Time.deltaTime;
			apply(Ease(ease, Mathf.Clamp01(elapsed / time)));
		}
		apply(1);
		Destroy(this);
		string oncomplete = Arg<string>(args, "oncomplete", null);
		if (oncomplete != null)
			Arg(args, "oncompletetarget", gameObject).SendMessage(oncomplete, Arg<object>(args, "oncompleteparams", null));
	}

	public static void MoveTo(GameObject target, Dictionary<string, object> args)
	{
		Transform t = target.transform;
		bool local = Arg(args, "islocal", false);
		Vector3 to = Arg(args, "position", Vector3.zero), from = Vector3.zero;
		Launch(target, args, k =>
		{
			if (k == 0) from = local ? t.localPosition : t.position;
			Vector3 p = from + (to - from) * k;
			if (local) t.localPosition = p; else t.position = p;
		});
	}

	public static void ScaleTo(GameObject target, Dictionary<string, object> args)
	{
		Transform t = target.transform;
		Vector3 to = Arg(args, "scale", Vector3.one), from = Vector3.one;
		Launch(target, args, k => { if (k == 0) from = t.localScale; t.localScale = from + (to - from) * k; });
	}

	public static void ScaleFrom(GameObject target, Dictionary<string, object> args)
	{
		Transform t = target.transform;
		Vector3 to = t.localScale, from = Arg(args, "scale", Vector3.one);
		t.localScale = from;
		Launch(target, args, k => t.localScale = from + (to - from) * k);
	}

	public static void PunchScale(GameObject target, Dictionary<string, object> args)
	{
		Transform t = target.transform;
		Vector3 amount = Arg(args, "amount", Vector3.zero), rest = t.localScale;
		args["easetype"] = EaseType.linear;
		Launch(target, args, k => t.localScale = rest + amount * (Mathf.Sin(k * Mathf.PI * 4) * (1 - k)));
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.StopCoroutine(tween.routine);
			Destroy(tween);
		}
	}
}
