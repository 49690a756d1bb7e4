// The start: does the engine host's part. It builds the scene, loads it, steps frames of 1/60 s and
// reads a player's or a plugin's commands from standard input, one a line (see README).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// One frame lasts 1/60 s. Every command steps the engine by one frame, and wait turns seconds
	/// into a count of these frames.
	/// </summary>
	const float Frame = 1f / 60f;

	public static int Main(string[] args)
	{
		// The invariant culture is set for every thread, so float.Parse and long.Parse in Run read
		// "0.5" the same way on any machine locale.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Arguments are read in flag and value pairs. A trailing flag with no value is ignored,
		// and an unknown flag is skipped together with its value.
		for (int i = 0; i + 1 < args.Length; i += 2) {
			// Any value other than android or iphone selects LinuxPlayer.
			if (args[i] == "--platform") EngineHost.SetPlatform(args[i + 1] == "android" ? RuntimePlatform.Android : args[i + 1] == "iphone" ? RuntimePlatform.IPhonePlayer : RuntimePlatform.LinuxPlayer);
			else if (args[i] == "--data") EngineHost.SetDataPath(args[i + 1]);
			else if (args[i] == "--build") { GameState.NOOK = args[i + 1] == "nook"; GameState.AMAZON = args[i + 1] == "amazon"; }
		}
		// The scene must be built before it is loaded. One frame is stepped before the first
		// command is read, so commands act on a scene that is already running.
		Scene.Build();
		EngineHost.LoadScene();
		EngineHost.Step(Frame);
		string line;
		// Reading stops when the game has quit or when standard input ends.
		while (!EngineHost.HasQuit && (line = Console.ReadLine()) != null) {
			// Blank lines are skipped, and so are lines whose first character is #.
			if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
			// A failing command, such as one missing a word or naming an unknown object, prints
			// its message, and the loop goes on with the next line.
			try {
				Run(line.Trim());
			} catch (Exception e) {
				Console.WriteLine("Error: " + e.Message);
			}
		}
		// Input ran out without a quit command, so the game is quit here.
		if (!EngineHost.HasQuit) Application.Quit();
		return 0;
	}

	/// <summary>
	/// Each command runs and then one frame is stepped. The show, quit and unknown commands return
	/// before that step.
	/// </summary>
	public static void Run(string line)
	{
		string[] words = line.Split(' ');
		switch (words[0]) {
			// The words after the method name are joined back with single spaces into one
			// argument. With no such words the message is sent with null.
			case "send": Send(Find(words[1]), words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null); break;
			case "tap": Find(words[1]).GetComponentInChildren<UIActionBtn>().Tap(float.Parse(words[2])); break;
			case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
			case "pad": F84iCadeManager.Press((F84iCadeManager.iCadeState)Enum.Parse(typeof(F84iCadeManager.iCadeState), words[1], true)); break;
			case "rate": F84RateOurApp.Answer(words[1].ToLowerInvariant()); break;
			case "signin": F84GameCenterManager.SignIn(); break;
			case "run":
				GameState.Instance.CurrentDistance = int.Parse(words[1]);
				GameState.Instance.CurrentCoins = int.Parse(words[2]);
				GameState.Instance.CurrentScore = long.Parse(words[3]);
				break;
			case "wait":
				// Run steps the last frame after the switch, so this loop stops one short. For
				// example, wait 0.5 gives round(0.5 × 60) = 30 frames: 29 here and 1 after.
				for (int frames = (int)Math.Round(float.Parse(words[1]) / Frame); frames > 1; frames--) EngineHost.Step(Frame);
				break;
			// The object's name is all the remaining words, so it may contain spaces.
			case "show": Show(Find(string.Join(" ", words.Skip(1)))); return;
			case "quit": Application.Quit(); return;
			default: Console.WriteLine("Unknown command: " + words[0]); return;
		}
		EngineHost.Step(Frame);
	}

	/// <summary>
	/// A missing object becomes an exception that names it, and Main prints that message.
	/// </summary>
	static GameObject Find(string name)
	{
		GameObject go = EngineHost.Find(name);
		if (go == null) throw new ArgumentException("no object named " + name);
		return go;
	}

	/// <summary>Sends the message as a button or a native plugin does, the argument read as the method's parameter type.</summary>
	static void Send(GameObject target, string method, string arg)
	{
		object value = arg;
		foreach (MonoBehaviour c in target.GetComponents<MonoBehaviour>()) {
			// Every method is searched, public or not, instance or static, and the first one with
			// this name and exactly one parameter is taken.
			MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == 1);
			Type type = m?.GetParameters()[0].ParameterType;
			// The original string is converted again for each component that has such a method, so
			// the last matching component's parameter type decides the value. A string parameter
			// or a missing argument leaves the string or null unchanged.
			if (arg != null && type != null && type != typeof(string))
				value = type.IsEnum ? Enum.Parse(type, arg, true) : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
		}
		target.SendMessage(method, value);
	}

	static void Show(GameObject go)
	{
		SpriteText text = go.GetComponent<SpriteText>();
		Console.WriteLine(go.name + ": " + (go.activeInHierarchy ? "active" : "inactive") + " at " + go.transform.position + (text != null ? " " + text.Text : ""));
		foreach (AudioSource source in go.GetComponents<AudioSource>())
			Console.WriteLine("  sound " + (source.clip != null ? source.clip.name : "-") + ": " + (source.isPlaying ? "playing" : "stopped"));
		ShowTexts(go.transform, "");
	}

	static void ShowTexts(Transform parent, string path)
	{
		// Walks all descendants depth-first but prints only those that carry a SpriteText, each
		// named by its slash-separated path below the shown object, for example Button/Label.
		for (int i = 0; i < parent.GetChildCount(); i++) {
			Transform child = parent.GetChild(i);
			string name = path + child.name;
			SpriteText text = child.GetComponent<SpriteText>();
			if (text != null) Console.WriteLine("  " + name + ": " + text.Text);
			ShowTexts(child, name + "/");
		}
	}
}
