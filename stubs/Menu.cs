// Stand-in for Rain World's Remix options and intro roll.
using Menu.Remix.MixedUI;

public class OptionInterface {
	public ConfigHolder config = new();
	public OpTab[] Tabs;
	public virtual void Initialize() { }
	/// <summary>
	/// Bind only wraps the default here, while Remix's ConfigHolder also saves and loads the value.
	/// </summary>
	public class ConfigHolder { public Configurable<T> Bind<T>(string key, T defaultValue) => new() { Value = defaultValue }; }
}
public class Configurable<T> { public T Value; }
public static class MachineConnector {
	static Dictionary<string, OptionInterface> registered = [];
	public static void SetRegisteredOI(string modID, OptionInterface oi) => registered[modID] = oi;
	public static OptionInterface GetRegisteredOI(string modID) => registered[modID];
}
namespace Menu.Remix.MixedUI {
	public class UIelement { }
	public class OpTab(OptionInterface owner, string name) { public List<UIelement> items = []; public void AddItems(params UIelement[] elements) => items.AddRange(elements); }
	public class OpCheckBox(Configurable<bool> config, Vector2 pos) : UIelement {
		public Configurable<bool> cfgEntry = config;
		public void SetValueBool(bool value) => cfgEntry.Value = value;
	}
	/// <summary>
	/// Position and text are dropped here, while Remix's OpLabel shows the text.
	/// </summary>
	public class OpLabel(float posX, float posY, string text) : UIelement { }
}
namespace Menu {
	public class Menu { }
	public class IntroRoll : Menu {
		public MenuIllustration[] illustrations;
		public IntroRoll() => H.Run<On.Menu.IntroRoll.orig_ctor>(On.Menu.IntroRoll.ctor, s => s.illustrations = [new(s, "", "Intro_Roll_A"), new(s, "", "Intro_Roll_B"), new(s, "", "Intro_Roll_C")])(this);
	}
	// loads folderName/fileName.png unless the atlas has it
	public class MenuIllustration {
		public string fileName;
		public MenuIllustration(Menu menu, string folderName, string fileName) {
			this.fileName = fileName;
			if (!Futile.atlasManager.elements.ContainsKey(fileName)) Futile.atlasManager.Load(fileName, Path.Combine(folderName, fileName + ".png"));
		}
	}
}
