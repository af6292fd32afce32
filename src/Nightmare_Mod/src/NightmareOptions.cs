/*
 * A Remix options page. The constructor binds two flags that default to true. Initialize, which
 * needs them already bound, lays them out as checkboxes with labels on one tab.
 */
using Menu.Remix.MixedUI;
using UnityEngine;

namespace Nightmare;

public class NightmareOptions : OptionInterface {
	public Configurable<bool> buffImmuneLizardBiteDamage, debuffLostFood;
	public NightmareOptions() {
		buffImmuneLizardBiteDamage = config.Bind("buffImmuneLizardBiteDamage", true);
		debuffLostFood = config.Bind("debuffLostFood", true);
	}
	public override void Initialize() {
		Tabs = [new OpTab(this, "Options")];
		Tabs[0].AddItems(new OpCheckBox(buffImmuneLizardBiteDamage, new Vector2(50f, 500f)), new OpLabel(90f, 500f, "Immune to lizard bites"),
			new OpCheckBox(debuffLostFood, new Vector2(50f, 460f)), new OpLabel(90f, 460f, "Lose food over time"));
	}
}
