/*
 * Checks the eagle that a new game shows with the gear saved in Play. It starts high and settles
 * at 1.75. Its sideways swing narrows and widens with runner events. It climbs on each death and
 * returns when the chopper goes idle. It glides and dives in a base jump. With gear slot 0 emptied
 * it stays hidden and holds no static runner or chopper handlers. Every check drives the game with
 * console commands through Game.Run.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EagleTests
{
	static Transform Bird { get { return Game.Find("Eagle").transform; } }
	static bool Anim(string clip) { return Game.Find<Animation>("EagleMesh").IsPlaying(clip); }
	static bool ColliderOn { get { return Game.Find<Collider>("EagleTrigger").enabled; } }

	/// <summary>
	/// The check allows 0.05 either side, so Height(1.75f) passes for any y from 1.70 to 1.80.
	/// </summary>
	static void Height(float y) { Assert.InRange(Bird.position.y, y - 0.05f, y + 0.05f); }

	/// <summary>
	/// Each test starts from fresh saved data with only these two keys, then sends the play
	/// button's message.
	/// </summary>
	static void Play() { Game.Start("GearSquirrelSuit=1", "GearSlot0=12"); Game.Run("send MainMenuPanel OnPlayNowPressed"); }

	// Largest |x| the bird reaches over three seconds, once it has settled.
	static float Swing()
	{
		Game.Run("wait 0.5");
		return Enumerable.Range(0, 30).Max(i => { Game.Run("wait 0.1"); return Math.Abs(Bird.position.x); });
	}

	[Fact]
	public void NewGameWithLuckyEagleFliesInAndSwingsAndWithoutItHidesTheBird()
	{
		Play();
		AudioSource sound = Game.Find<AudioSource>("AudioMgr");
		Assert.True(Game.Find("Eagle").activeInHierarchy);
		Assert.True(sound.isPlaying && sound.clip.name == "Eagle");
		Assert.True(Anim("fly"));
		Assert.True(Bird.position.y > 5f);
		Game.Run("wait 2");
		Height(1.75f);
		float wide = Swing();
		// On open ground the swing peaks between about 0.6 and 0.76. Inside a gully, or from the
		// river end to the river start, it narrows to about 0.15 to 0.26.
		Assert.InRange(wide, 0.6f, 0.76f);
		Game.Run("send Runner FireEventEnterGully");
		Assert.InRange(Swing(), 0.15f, 0.26f);
		Game.Run("send Runner FireEventExitGully", "send Runner FireEventEnterRiverEnd");
		Assert.InRange(Swing(), 0.15f, 0.26f);
		Game.Run("send Runner FireEventEnterRiverStart");
		Assert.InRange(Swing(), 0.6f, 0.76f);

		Game.State.SetGearAtIndex(0, StoreItem.Gear.None);
		Game.Run("send UIPanelManager BringIn MainMenuPanel", "send MainMenuPanel OnPlayNowPressed");
		Assert.True(Game.Find("GameplayPanel").activeInHierarchy);
		Assert.False(Game.Find("Eagle").activeInHierarchy);
		// The hidden bird has let go of every runner and chopper event it took in OnEnable.
		foreach (var f in typeof(Adventurer).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Concat(typeof(Chopper).GetFields(BindingFlags.Static | BindingFlags.NonPublic)))
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) Assert.Null(f.GetValue(null));
	}

	[Fact]
	public void RunnerEventsMoveTheBird()
	{
		Play();
		Game.Run("wait 2", "send Runner FireEventEnterSlideBox", "wait 0.45");
		// 0.45 s after a slide box the bird is near the ground, between 0.1 and 0.3, and a second
		// later it is back at 1.75.
		Assert.InRange(Bird.position.y, 0.1f, 0.3f);
		Game.Run("wait 1");
		Height(1.75f);

		Game.Run("send Runner FireEventEnterDivider");
		Assert.True(Swing() < 0.05f);
		Game.Run("send Runner FireEventExitDivider");
		Assert.True(Swing() > 0.6f);

		foreach (string death in new[] { "BeginCrash", "BeginEaten", "BeginFall" }) {
			Game.Run("send Runner FireEvent" + death, "wait 2");
			Height(6f);
			// Each death sends the bird up to 6. It returns to 1.75 only after the chopper goes
			// through RefuelingAfterRescue and back to Idle.
			Game.Run("send Chopper ChangeState RefuelingAfterRescue", "wait 2", "send Chopper ChangeState Idle");
			Height(1.75f);
		}

		Game.Run("send Runner FireEventEnterBaseJumpStart", "send Runner FireEventExitBaseJumpStart");
		Assert.True(ColliderOn && Anim("glide") && Bird.rotation.Equals(Quaternion.Euler(-30, 0, 0)));
		// During a base jump, a crash and a rescue state leave the glide clip, the enabled trigger
		// and the -30 degree pitch as they were. Only the base jump end restores the fly clip.
		Game.Run("send Runner FireEventBeginCrash", "send Chopper ChangeState RefuelingAfterRescue");
		Assert.True(ColliderOn && Anim("glide") && Bird.rotation.Equals(Quaternion.Euler(-30, 0, 0)));
		Assert.True(Bird.position.y > 5f);
		Game.Run("send Runner FireEventEnterBaseJumpEnd");
		Assert.True(!ColliderOn && Anim("fly") && Bird.rotation.Equals(Quaternion.identity));
	}

	[Fact]
	public void WhatEntersTheTriggerInABaseJumpDrawsADiveToItsSide()
	{
		Play();
		GameObject coin = new GameObject("Coin");
		Collider other = coin.AddComponent<Collider>();
		Game.Run("wait 2", "send Runner FireEventEnterBaseJumpStart", "send Runner FireEventExitBaseJumpStart");
		foreach (float side in new[] { 3f, -3f }) {
			coin.transform.position = new Vector3(side, 0, 0);
			Game.Find("Eagle").SendMessage("OnTriggerEnter", other);
			Assert.True(Anim("dive"));
			Game.Run("wait 0.45");
			// Precision 0 compares both values rounded to whole numbers, so for side 3 any x from
			// about 4.5 to 5.5 matches 5.
			Assert.Equal(Math.Sign(side) * 5f, Bird.position.x, 0);
			Game.Run("wait 1");
			Assert.True(Anim("glide"));
			Height(1.75f);
			Assert.True(Math.Abs(Bird.position.x) < 0.8f);
		}
	}
}
