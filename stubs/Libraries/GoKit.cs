// Stand-in for the GoKit tween library: Go.to scales a transform over time with a TweenConfig
// (ease, update type, delay, completion callback), driven by a Go object in the scene.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only two ease types exist in this stub; GoKit offers many more.
/// </summary>
public enum EaseType { Linear, EaseOutElastic }
public enum UpdateType { Update, TimeScaleIndependentUpdate }

public class TweenConfig
{
	internal Vector3 scaleTo;
	internal bool relative;
	internal EaseType easeType;
	internal UpdateType updateType;
	internal float delay;
	internal Action<AbstractTween> completed;

	/// <summary>
	/// Only scale can be tweened in this stub; GoKit's config can also tween position, rotation and
	/// other properties.
	/// </summary>
	public TweenConfig scale(Vector3 target, bool isRelative) { scaleTo = target; relative = isRelative; return this; }
	public TweenConfig setEaseType(EaseType type) { easeType = type; return this; }
	public TweenConfig setUpdateType(UpdateType type) { updateType = type; return this; }
	public TweenConfig setDelay(float seconds) { delay = seconds; return this; }
	public TweenConfig onComplete(Action<AbstractTween> action) { completed = action; return this; }
}

public abstract class AbstractTween
{
	public bool isComplete { get; protected set; }
	internal abstract void Tick(float unscaled, float scaled);
}

public class Tween : AbstractTween
{
	readonly Transform target;
	readonly float duration;
	readonly TweenConfig config;
	Vector3 start, end;
	float elapsed = -1f;

	internal Tween(Transform target, float duration, TweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		this.config = config;
	}

	internal override void Tick(float unscaled, float scaled)
	{
		float dt = config.updateType == UpdateType.TimeScaleIndependentUpdate ? unscaled : scaled;
		if (elapsed < 0) {
			config.delay -= dt;
			if (config.delay > 0) return;
			elapsed = 0;
			start = target.localScale;
			end = config.relative ? start + config.scaleTo : config.scaleTo;
			dt = 0;
		}
		elapsed += dt;
		float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1f;
		float eased = config.easeType == EaseType.EaseOutElastic && t > 0 && t < 1
			? (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3) + 1) : t;
		if (target) target.localScale = Vector3.LerpUnclamped(start, end, eased);
		if (t < 1f) return;
		isComplete = true;
		if (config.completed != null) config.completed(this);
	}
}

public class Go : MonoBehaviour
{
	static Go instance;
	readonly List<AbstractTween> tweens = new List<AbstractTween>();

	public static Tween to(Transform target, float duration, TweenConfig config)
	{
		if (!instance) instance = new GameObject("Go").AddComponent<Go>();
		Tween tween = new Tween(target, duration, config);
		instance.tweens.Add(tween);
		return tween;
	}

	void Update()
	{
		foreach (AbstractTween tween in tweens.ToArray()) tween.Tick(Time.unscaledDeltaTime, Time.deltaTime);
		tweens.RemoveAll(t => t.isComplete);
	}
}
