// Stand-in for the iTween library: ValueTo and MoveTo tweens driven as a component on the target,
// with linear and easeOutCubic easing, unscaled time on request, Stop() and PointOnPath().
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutCubic }

	Hashtable args;
	bool isMove, isLocal, ignoreTimeScale;
	float from, to, duration, elapsed;
	Vector3 start, end;
	EaseType ease;

	public static Hashtable Hash(params object[] pairs)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < pairs.Length; i += 2) table[pairs[i]] = pairs[i + 1];
		return table;
	}

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, false); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, true); }

	static void Launch(GameObject target, Hashtable args, bool move)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.args = args;
		// Keys such as delay, speed and looptype are ignored here, unlike iTween, which honours
		// them.
		tween.isMove = move;
		tween.isLocal = args["islocal"] is bool local && local;
		tween.ignoreTimeScale = args["ignoretimescale"] is bool ignore && ignore;
		tween.duration = args["time"] is float time ? time : 1f;
		// Without an easetype this stub eases with easeOutCubic; iTween's default is easeOutExpo.
		tween.ease = args["easetype"] is EaseType e ? e : EaseType.easeOutCubic;
		if (move) {
			tween.start = tween.isLocal ? target.transform.localPosition : target.transform.position;
			tween.end = (Vector3)args["position"];
		} else {
			tween.from = (float)args["from"];
			tween.to = (float)args["to"];
		}
	}

	/// <summary>Stops every tween in the scene.</summary>
	public static void Stop()
	{
		foreach (GameObject go in EngineHost.scene.ToArray())
			foreach (iTween tween in go.GetComponents<iTween>()) Destroy(tween);
	}

	void Update()
	{
		elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1f;
		float eased = ease == EaseType.linear ? t : 1f + (t - 1f) * (t - 1f) * (t - 1f);
		if (isMove) {
			Vector3 p = Vector3.LerpUnclamped(start, end, eased);
			if (isLocal) transform.localPosition = p; else transform.position = p;
		} else if (args["onupdate"] is string onUpdate) {
			// onupdate always goes to the tweened object here; iTween sends it to onupdatetarget
			// when one is given.
			gameObject.SendMessage(onUpdate, from + (to - from) * eased, SendMessageOptions.DontRequireReceiver);
		}
		if (t < 1f) return;
		Destroy(this);
		if (args["oncomplete"] is string onComplete) {
			GameObject target = args["oncompletetarget"] as GameObject ?? gameObject;
			target.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>The point that far (0 to 1) along a Catmull-Rom curve through the path's points.</summary>
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		if (path.Length < 2) return path[0];
		int n = path.Length, sections = n - 1;
		Vector3[] p = new Vector3[n + 2];
		System.Array.Copy(path, 0, p, 1, n);
		p[0] = path[0] + (path[0] - path[1]);
		p[n + 1] = path[n - 1] + (path[n - 1] - path[n - 2]);
		int i = Mathf.Clamp01(percent) >= 1f ? sections - 1 : (int)(Mathf.Clamp01(percent) * sections);
		float u = Mathf.Clamp01(percent) * sections - i;
		Vector3 a = p[i], b = p[i + 1], c = p[i + 2], d = p[i + 3];
		return 0.5f * ((-1 * a + 3 * b - 3 * c + d) * (u * u * u) + (2 * a - 5 * b + 4 * c - d) * (u * u) + (c - a) * u + 2 * b);
	}
}
