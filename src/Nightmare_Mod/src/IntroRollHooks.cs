/*
 * After the intro roll builds its illustrations, the third one is replaced by the mod's title
 * image from the illustrations folder.
 */
namespace Nightmare;

public static class IntroRollHooks {
	public const string TitleImage = "Nightmare_Title";
	public static void Init() => On.Menu.IntroRoll.ctor += IntroRoll_ctor;
	private static void IntroRoll_ctor(On.Menu.IntroRoll.orig_ctor orig, Menu.IntroRoll self) {
		orig(self);
		self.illustrations[2] = new Menu.MenuIllustration(self, "illustrations", TitleImage);
	}
}
