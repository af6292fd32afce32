/*
 * Hooks resource loading so that, after the game's own resources, the needle and face images are
 * loaded into Futile's atlas manager.
 */
namespace Nightmare;

public static class AddNewImagine {
	public const string NeedleImage = "atlases/MyNeedle", FaceImage = "atlases/NightstrikerFace";
	public static void Hook() => On.RainWorld.LoadResources += RainWorld_LoadResources;
	private static void RainWorld_LoadResources(On.RainWorld.orig_LoadResources orig, RainWorld self) {
		orig(self);
		Futile.atlasManager.LoadImage(NeedleImage);
		Futile.atlasManager.LoadImage(FaceImage);
	}
}
