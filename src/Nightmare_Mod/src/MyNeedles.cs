/*
 * A needle projectile. The Realize hook turns an abstract object of MyNeedlesType into a
 * MyNeedles, and Shoot places it and scales its velocity by 50. Each update moves it in four
 * steps, stabbing the first living chunk in reach that is not the thrower's and then destroying
 * itself. Without a hit it expires when lifeTime runs out.
 */
using RWCustom;
using UnityEngine;

namespace Nightmare;

public class MyNeedles(AbstractPhysicalObject abstr) : PhysicalObject(abstr), IDrawable {
	public static readonly AbstractPhysicalObject.AbstractObjectType MyNeedlesType = new("MyNeedles", true);
	public const float SpeedFactor = 50f; // to a dart's speed
	public Player thrower;
	public int lifeTime = 40;
	public static void Hooks() => On.AbstractPhysicalObject.Realize += AbstractPhysicalObject_Realize;
	private static void AbstractPhysicalObject_Realize(On.AbstractPhysicalObject.orig_Realize orig, AbstractPhysicalObject self) {
		orig(self);
		// The null check leaves an object that orig already realized untouched.
		if (self.type == MyNeedlesType && self.realizedObject == null)
			new MyNeedles(self);
	}
	public void Shoot(Vector2 pos, Vector2 vel, Player thrower) {
		firstChunk.pos = pos;
		firstChunk.vel = vel * SpeedFactor;
		this.thrower = thrower;
	}
	public override void Update(bool eu) {
		for (int i = 0; i < 4; i++) {
			// A unit velocity becomes 12.5 px per step, less than the 20 px window that a radius-8
			// chunk's reach of 10 spans, so no chunk is stepped over.
			firstChunk.pos += firstChunk.vel / 4f;
			var hit = room.abstractRoom.creatures.Select(a => a.realizedCreature).Where(c => c != null && c != thrower && !c.dead)
				.SelectMany(c => c.bodyChunks).FirstOrDefault(chunk => Custom.DistLess(firstChunk.pos, chunk.pos, chunk.rad + 2f));
			if (hit != null) {
				(hit.owner as Creature).Violence(firstChunk, firstChunk.vel, hit, null, Creature.DamageType.Stab, 0.2f, 10f);
				Destroy();
				return;
			}
		}
		// Starting at 40, a needle that hits nothing is destroyed on its 41st update.
		if (--lifeTime < 0) Destroy();
	}
	public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) => sLeaser.sprites = [new FSprite(AddNewImagine.NeedleImage)];
	public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) {
		sLeaser.sprites[0].SetPosition(firstChunk.pos - camPos);
	}
}
