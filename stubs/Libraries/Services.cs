// Plain stand-ins for the native plugins and services the game calls: the Skillz tournament SDK,
// Game Center, Vungle ads, Twitter, the web view, alerts, the rate prompt, wallpaper saving and the
// iCade controller. No server and no device: each logs what it is given or would show.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Skillz
{
	public static void StartSkillzActivity() { Debug.Log("Skillz: dashboard opened"); }

	/// <summary>The plugin's message: pairs "key=value" joined by '&amp;'.</summary>
	public static Dictionary<string, string> stringToDictionary(string message)
	{
		Dictionary<string, string> pairs = new Dictionary<string, string>();
		foreach (string pair in (message ?? "").Split('&')) {
			int eq = pair.IndexOf('=');
			if (eq > 0) pairs[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
		}
		return pairs;
	}

	static string Join(Dictionary<string, string> values) { return string.Join(", ", values); }

	public static void ReportScore(Dictionary<string, string> metrics) { Debug.Log("Skillz: ReportScore " + Join(metrics)); }
	public static void ReportStats(int score, Dictionary<string, string> stats) { Debug.Log("Skillz: ReportStats " + score + " " + Join(stats)); }
	public static void ReportFinalScore(Dictionary<string, string> metrics) { Debug.Log("Skillz: ReportFinalScore " + Join(metrics)); }
	public static void AbortGame(bool returnToSkillz) { Debug.Log("Skillz: AbortGame " + returnToSkillz); }

	/// <summary>The match's shared random sequence, from a seeded generator.</summary>
	public static class Random
	{
		static System.Random generator = new System.Random(1);
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
	}
}

public static class F84GameCenterBinding
{
	public static bool isPlayerAuthenticated { get; internal set; }
	public static void ShowLeaderboard() { Debug.Log("GameCenter: leaderboard shown"); }
	public static void ReportAchievement(string id, float percent) { Debug.Log("GameCenter: achievement " + id + " " + percent); }
}

public static class F84GameCenterManager
{
	public static event Action playerAuthenticated;

	/// <summary>The player signs in.</summary>
	public static void SignIn()
	{
		F84GameCenterBinding.isPlayerAuthenticated = true;
		if (playerAuthenticated != null) playerAuthenticated();
	}
}

public class VungleManager
{
	public static readonly VungleManager instance = new VungleManager();
	public bool rewardsAvailable;
	public bool hasAvailableRewards() { return rewardsAvailable; }
}

public static class F84Twitter
{
	public static void ShowTweetSheet(string tweet) { Debug.Log("Tweet sheet: " + tweet); }
}

public static class F84WebView
{
	public static void ShowURL(string url) { Debug.Log("Web view: " + url); }
}

public static class F84Utilities
{
	public static void ShowAlertView(string title, string message, string button) { Debug.Log("Alert: " + title + " - " + message + " [" + button + "]"); }
}

public static class F84RateOurApp
{
	public static event Action RatedYes, RatedNo, RatedLater;

	public static void Show(string appName) { Debug.Log("Rate prompt: " + appName); }

	/// <summary>The player's answer to the prompt: yes, no or later.</summary>
	public static void Answer(string answer)
	{
		Action handler = answer == "yes" ? RatedYes : answer == "no" ? RatedNo : answer == "later" ? RatedLater : null;
		if (handler != null) handler();
	}
}

public static class F84Wallpaper
{
	public static IEnumerator SaveTextureToAndroid(string id)
	{
		yield return null;
		Debug.Log("Wallpaper saved: " + id + ".png");
	}
}

public static class F84iCadeManager
{
	public enum iCadeState { D_PAD_CENTER, D_PAD_UP, D_PAD_UP_RIGHT, D_PAD_RIGHT, D_PAD_DOWN_RIGHT, D_PAD_DOWN, D_PAD_DOWN_LEFT, D_PAD_LEFT, D_PAD_UP_LEFT, BUTTON_A, BUTTON_B }

	public static event Action<iCadeState> buttonDown;
	static bool active;

	public static void InitializeICade() { active = true; }
	public static void SetIsActive(bool isActive) { active = isActive; }

	/// <summary>A press of the controller's button, raised only while the controller is active.</summary>
	public static void Press(iCadeState button)
	{
		if (active && buttonDown != null) buttonDown(button);
	}
}
