// Stand-in for the UI kit's localizer: string tables read from Resources/<language>.txt as
// "key = value" lines; changing the language raises onLanguageChanged, then tells every object.
using System.Collections.Generic;
using UnityEngine;

public class Localization
{
	public delegate void LanguageChanged();
	public static event LanguageChanged onLanguageChanged;

	static Localization _instance;
	readonly Dictionary<string, string> table = new Dictionary<string, string>();
	string language;

	public static Localization instance {
		get {
			if (_instance == null) { _instance = new Localization(); _instance.Load("English"); }
			return _instance;
		}
	}

	public string currentLanguage {
		get { return language; }
		set {
			Load(value);
			if (onLanguageChanged != null) onLanguageChanged();
			foreach (GameObject go in EngineHost.scene.ToArray())
				if (go.transform.parent == null) go.BroadcastMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Load(string name)
	{
		TextAsset asset = Resources.Load(name) as TextAsset;
		if (asset == null) { Debug.LogError("No language file " + name); return; }
		language = name;
		table.Clear();
		foreach (string line in asset.text.Split('\n')) {
			int eq = line.IndexOf('=');
			if (eq > 0) table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
		}
	}

	/// <summary>The text for the key, or the key itself where the table has none.</summary>
	public string Get(string key)
	{
		string value;
		return key != null && table.TryGetValue(key, out value) ? value : key;
	}
}
