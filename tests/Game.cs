// Test helper: starts the game in-process as the example does (scene built, loaded, first frame
// stepped), with its own saved data, after resetting what a new process would start without.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	public static string DataPath { get; private set; }

	public static void Start(params string[] saved) { Start(RuntimePlatform.LinuxPlayer, saved); }

	/// <summary>The program's start on new saved data holding the given "key=value" lines.</summary>
	public static void Start(RuntimePlatform platform, params string[] saved)
	{
		DataPath = Path.Combine(Path.GetTempPath(), "runner-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		File.WriteAllLines(Path.Combine(DataPath, "PlayerPrefs.txt"), saved);
		EngineHost.SetDataPath(DataPath);
		Restart(platform, false);
	}

	/// <summary>Quits as the player does and starts the program again on the same saved data.</summary>
	public static void Restart(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, bool quit = true)
	{
		if (quit) Application.Quit();
		EngineHost.Clear();
		foreach (Type type in new[] { typeof(GameState), typeof(EngineHost) }.SelectMany(t => t.Assembly.GetTypes()))
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly) f.SetValue(null, null);
		Set(typeof(GameState), "instance", null);
		Set(typeof(SessionStats), "instance", null);
		Set(typeof(Localization), "_instance", null);
		Set(typeof(PopupQueue), "isShowing", false);
		Set(typeof(PopupQueue), "queue", Activator.CreateInstance(typeof(PopupQueue).GetField("queue", BindingFlags.Static | BindingFlags.NonPublic).FieldType));
		Set(typeof(InGameNotification), "_showing", false);
		Set(typeof(F84GameCenterBinding), "<isPlayerAuthenticated>k__BackingField", false);
		Set(typeof(Adventurer), "isInBaseJump", false);
		StoreCounter.storeItems.Clear();
		StoreCounter.lastCoinCheckValue = StoreCounter.lastPremiumCheckValue = -1;
		StorePanel.IsScrollingToGear = false;
		VungleManager.instance.rewardsAvailable = false;
		GameState.NOOK = GameState.AMAZON = false;
		EngineHost.SetPlatform(platform);
		Scene.Build();
		EngineHost.LoadScene();
		EngineHost.Step();
	}

	static void Set(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
	}

	/// <summary>Runs the example's commands and gives what they printed.</summary>
	public static string Run(params string[] commands)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			foreach (string command in commands) Program.Run(command);
		} finally {
			Console.SetOut(console);
		}
		return output.ToString();
	}

	/// <summary>An object by name, or by a path of names such as "GearKayak/Price".</summary>
	public static GameObject Find(string path)
	{
		string[] names = path.Split('/');
		Transform t = EngineHost.Find(names[0]).transform;
		foreach (string name in names.Skip(1))
			t = Enumerable.Range(0, t.GetChildCount()).Select(t.GetChild).First(c => c.name == name);
		return t.gameObject;
	}

	public static T Find<T>(string path) where T : Component { return Find(path).GetComponent<T>(); }
	public static string Text(string name) { return Find<SpriteText>(name).Text; }
	public static GameState State { get { return GameState.Instance; } }
}
