/*
 * Lets the mod's character cling to background walls. The Player.Update hook records each chunk
 * position and runs the normal update. Then, while pick-up is held over a wall-behind tile, it
 * sets the climb body mode, counts ticks in the player module and overrides the update's movement.
 * Otherwise a nonzero count is cleared and the body mode is reset to Default.
 */
using UnityEngine;

namespace Nightmare.Abilities;

public static class NightmareModEnum {
	public static class PlayerBodyModeIndex {
		public static readonly Player.BodyModeIndex ClimbBackWall = new("ClimbBackWall", true);
	}
}
// pick-up held before a background wall: cling and climb
public class ClimbWallFeature {
	private static ClimbWallFeature instance;
	public static ClimbWallFeature Instance() => instance ??= new();
	public void OnModsInit(RainWorld rainWorld) => On.Player.Update += Player_Update;
	private void Player_Update(On.Player.orig_Update orig, Player self, bool eu) {
		Vector2[] held = [.. self.bodyChunks.Select(c => c.pos)];
		orig(self, eu);
		if (!(Plugin.IsMyCat.TryGet(self, out var isnight) && isnight)) return;
		var module = Plugin.GetPlayerModule(self);
		if (self.input[0].pckp && self.room.GetTile(self.mainBodyChunk.pos).wallbehind) {
			self.bodyMode = NightmareModEnum.PlayerBodyModeIndex.ClimbBackWall;
			module.hasClimbTime++;
			Vector2 vel = new Vector2(self.input[0].x, self.input[0].y) * 2f;
			// Input (1, 0) puts each chunk 2 px right of its spot before the update, with velocity
			// (2, 0), undoing gravity and the normal step.
			for (int i = 0; i < held.Length; i++)
				(self.bodyChunks[i].pos, self.bodyChunks[i].vel) = (held[i] + vel, vel);
		}
		else if (module.hasClimbTime > 0) {
			module.hasClimbTime = 0;
			self.bodyMode = Player.BodyModeIndex.Default;
		}
	}
}
