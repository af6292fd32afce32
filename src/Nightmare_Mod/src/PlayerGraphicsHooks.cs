/*
 * Runs after the game draws the player. For the mod's character only, it points every sprite whose
 * element name begins with Face at the mod's face image, on every draw.
 */
using UnityEngine;

namespace Nightmare;

public static class PlayerGraphicsHooks {
	public static void Init() => On.PlayerGraphics.DrawSprites += PlayerGraphics_DrawSprites;
	private static void PlayerGraphics_DrawSprites(On.PlayerGraphics.orig_DrawSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) {
		orig(self, sLeaser, rCam, timeStacker, camPos);
		if (Plugin.IsMyCat.TryGet(self.player, out var isnight) && isnight)
			foreach (var sprite in sLeaser.sprites.Where(s => s.element.name.StartsWith("Face")))
				sprite.element = Futile.atlasManager.GetElementWithName(AddNewImagine.FaceImage);
	}
}
