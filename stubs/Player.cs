// Stand-in for Rain World's player, its graphics, the room camera and RWCustom.
using RWCustom;

public class Player : Creature {
	public InputPackage[] input = new InputPackage[2];
	public SlugcatStats.Name SlugCatClass;
	public SlugcatStats slugcatStats = new();
	public PlayerGraphics graphicsModule;
	public BodyModeIndex bodyMode = BodyModeIndex.Default;
	public AnimationIndex animation = AnimationIndex.None;
	public float[] dynamicRunSpeed = new float[2];
	public float jumpBoost, Adrenaline;
	public int flipDirection = 1, maulTimer, FoodInStomach, quarterFood;
	public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, 2) =>
		H.Run<On.Player.orig_ctor>(On.Player.ctor, (s, a, w) => (s.SlugCatClass, s.graphicsModule) = (w.game.StoryCharacter, new(s)))(this, abstractCreature, world);
	public struct InputPackage {
		public int x, y;
		public bool jmp, thrw, pckp;
		public bool AnyDirectionalInput => x != 0 || y != 0;
	}
	public class BodyModeIndex(string value, bool register = false) : ExtEnum(value, register) {
		public static readonly BodyModeIndex Default = new("Default", true), Stand = new("Stand", true), Crawl = new("Crawl", true), CorridorClimb = new("CorridorClimb", true);
	}
	public class AnimationIndex(string value) : ExtEnum(value, true) {
		public static readonly AnimationIndex None = new("None"), ClimbOnBeam = new("ClimbOnBeam"), RocketJump = new("RocketJump");
	}
	public bool HeavyCarry(PhysicalObject obj) => obj.TotalMass > TotalMass * 0.6f;
	public void AddQuarterFood() { if (++quarterFood == 4) (quarterFood, FoodInStomach) = (0, FoodInStomach + 1); }
	public void SubtractFood(int amount) => FoodInStomach = Math.Max(0, FoodInStomach - amount);
	public void Jump() => H.Run<On.Player.orig_Jump>(On.Player.Jump, s => {
		if (s.animation == AnimationIndex.ClimbOnBeam) s.animation = AnimationIndex.None;
		s.jumpBoost = 6;
		s.mainBodyChunk.vel.y = 4;
	})(this);
	public void ThrowObject(int grasp, bool eu) => H.Run<On.Player.orig_ThrowObject>(On.Player.ThrowObject, (s, g, e) => {
		s.grasps[g].grabbed.firstChunk.vel = new(s.flipDirection * 20, 2);
		s.grasps[g] = null;
	})(this, grasp, eu);
	public void MaulingUpdate(int graspIndex) => H.Run<On.Player.orig_MaulingUpdate>(On.Player.MaulingUpdate, (s, g) => {
		if (s.maulTimer % 15 == 0 && s.grasps[g].grabbed is Creature c) c.Violence(s.mainBodyChunk, null, c.mainBodyChunk, null, DamageType.Bite, 1, 10);
	})(this, graspIndex);
	public bool CanIPickThisUp(PhysicalObject obj) => H.Run<On.Player.orig_CanIPickThisUp>(On.Player.CanIPickThisUp, (s, o) => o is not Creature c || c.Stunned || c.dead)(this, obj);
	// IL.Player.UpdateBodyMode edits this
	public void UpdateBodyMode() {
		bodyMode = room.GetTile(mainBodyChunk.pos + new Vector2(0, 20)).Solid ? BodyModeIndex.CorridorClimb
			: !bodyChunks[1].contact ? BodyModeIndex.Default : input[0].y < 0 ? BodyModeIndex.Crawl : BodyModeIndex.Stand;
		if (bodyMode == BodyModeIndex.Crawl) {
			dynamicRunSpeed[0] = 1f;
			dynamicRunSpeed[1] = 1f;
		}
		else dynamicRunSpeed[0] = bodyMode == BodyModeIndex.CorridorClimb ? 2 * slugcatStats.corridorClimbSpeedFac : 4;
	}
	public override void Update(bool eu) => H.Run<On.Player.orig_Update>(On.Player.Update, (s, e) => s.Move(e))(this, eu);
	/// <summary>
	/// Movement here is a small model in which the body hangs below the head and lands on solid
	/// tiles, unlike the game's chunk physics and animations.
	/// </summary>
	void Move(bool eu) {
		var (i, head, body) = (input[0], bodyChunks[0], bodyChunks[1]);
		bool beam = room.GetTile(head.pos).verticalBeam;
		if (i.x != 0) flipDirection = i.x;
		IL.Player.body(this);
		if (beam && i.y > 0) animation = AnimationIndex.ClimbOnBeam;
		if (i.jmp && !input[1].jmp && (body.contact || animation == AnimationIndex.ClimbOnBeam)) Jump();
		head.vel.y += jumpBoost > 0 && i.jmp ? (jumpBoost -= 1.5f) * 0.6f + 0.6f : jumpBoost = 0;
		var held = grasps[0]?.grabbed;
		if (i.pckp && !input[1].pckp && held == null)
			grasps[0] = room.updateList.OfType<PhysicalObject>().Where(o => o != this && Custom.DistLess(o.firstChunk.pos, body.pos, 40) && CanIPickThisUp(o)).Select(o => new Grasp(this, o)).FirstOrDefault();
		if (i.thrw && !input[1].thrw && held != null) ThrowObject(0, eu);
		maulTimer = held is Creature && i.pckp ? maulTimer + 1 : 0;
		if (maulTimer > 0) MaulingUpdate(0);
		head.vel.x += (i.x * dynamicRunSpeed[0] - head.vel.x) * (body.contact ? 0.5f : 0.1f);
		if (!beam) animation = animation == AnimationIndex.ClimbOnBeam ? AnimationIndex.None : animation;
		else if (animation == AnimationIndex.ClimbOnBeam) head.vel = new(0, i.y * 2 + room.gravity);
		base.Update(eu);
		// the body hangs below the head
		(body.pos, body.vel) = (head.pos - new Vector2(0, 17), head.vel);
		float up = body.Floor();
		head.pos.y += up;
		body.pos.y += up;
		head.vel = body.vel;
		if (grasps[0] != null) grasps[0].grabbed.firstChunk.pos = head.pos;
		graphicsModule.Update();
	}
}
public interface IDrawable {
	void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
	void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
}
public class RoomCamera(Room room) {
	public Dictionary<IDrawable, SpriteLeaser> spriteLeasers = [];
	public void DrawUpdate() {
		foreach (var d in room.updateList.Select(o => o is Player p ? p.graphicsModule : o as IDrawable).OfType<IDrawable>()) {
			if (!spriteLeasers.TryGetValue(d, out var s)) spriteLeasers[d] = s = new(d, this);
			// Every drawable gets timeStacker 1 and camPos zero here, while the game's camera
			// passes the tick fraction and its own position.
			d.DrawSprites(s, this, 1, default);
		}
	}
	public class SpriteLeaser {
		public FSprite[] sprites;
		public SpriteLeaser(IDrawable obj, RoomCamera rCam) => obj.InitiateSprites(this, rCam);
	}
}
public class Limb {
	public Vector2 pos;
	public Mode mode;
	public class Mode(string value) : ExtEnum(value, true) { public static readonly Mode Retracted = new("Retracted"), HuntAbsolutePosition = new("HuntAbsolutePosition"); }
}
public class SlugcatHand : Limb { }
public class PlayerGraphics(Player player) : IDrawable {
	public Player player = player;
	public SlugcatHand[] hands = [new(), new()];
	public void Update() => H.Run<On.PlayerGraphics.orig_Update>(On.PlayerGraphics.Update, s => {
		foreach (var h in s.hands) (h.pos, h.mode) = (s.player.bodyChunks[1].pos, Limb.Mode.Retracted);
	})(this);
	/// <summary>
	/// Only a body and a face sprite are made here, while the game's PlayerGraphics makes many
	/// more, the face among them.
	/// </summary>
	public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) => sLeaser.sprites = [new("BodyA"), new("FaceA0")];
	public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) =>
		H.Run<On.PlayerGraphics.orig_DrawSprites>(On.PlayerGraphics.DrawSprites, (s, l, c, t, p) => {
			l.sprites[1].element = Futile.atlasManager.GetElementWithName("FaceA0");
		})(this, sLeaser, rCam, timeStacker, camPos);
}
namespace RWCustom {
	public static class Custom {
		public static Vector2 RNV() => new Vector2(UnityEngine.Random.value - 0.5f, UnityEngine.Random.value - 0.5f).normalized;
		public static float VecToDeg(Vector2 v) => MathF.Atan2(v.x, v.y) / Mathf.Deg2Rad;
		public static Vector2 DirVec(Vector2 a, Vector2 b) => (b - a).normalized;
		public static float Dist(Vector2 a, Vector2 b) => (b - a).magnitude;
		public static bool DistLess(Vector2 a, Vector2 b, float dist) => Dist(a, b) < dist;
	}
}
