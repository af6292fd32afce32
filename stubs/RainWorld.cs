// Stand-in for Rain World's game: a world, a room of tiles and objects that fall and land.
using RWCustom;

public class ExtEnum {
	public static HashSet<string> registered = [];
	public string value;
	public ExtEnum(string value, bool register) {
		this.value = value;
		if (register) registered.Add(Key);
	}
	string Key => GetType().FullName + "." + value;
	public void Unregister() => registered.Remove(Key);
	public static bool operator ==(ExtEnum a, ExtEnum b) => a?.value == b?.value;
	public static bool operator !=(ExtEnum a, ExtEnum b) => !(a == b);
	public override bool Equals(object o) => o is ExtEnum e && this == e;
	public override int GetHashCode() => value.GetHashCode();
	public override string ToString() => value;
}
public class SoundID(string value) : ExtEnum(value, true) {
	public static readonly SoundID Slugcat_From_Vertical_Pole_Jump = new("Slugcat_From_Vertical_Pole_Jump"), Slugcat_Rocket_Jump = new("Slugcat_Rocket_Jump"),
		Big_Spider_Spit = new("Big_Spider_Spit"), Drop_Bug_Grab_Creature = new("Drop_Bug_Grab_Creature");
}
public static class ModManager { public static bool MMF; public static List<string> ActiveMods = []; }
public static class AssetManager {
	public static string ResolveFilePath(string path) => ModManager.ActiveMods.Select(m => Path.Combine(m, path)).FirstOrDefault(File.Exists) ?? path;
}
public class RainWorld : MonoBehaviour {
	public void OnModsInit() => H.Run<On.RainWorld.orig_OnModsInit>(On.RainWorld.OnModsInit, s => { })(this);
	public void LoadResources() => H.Run<On.RainWorld.orig_LoadResources>(On.RainWorld.LoadResources, s => {
		// Only these five names go into the atlas here, as bare elements, while the game's
		// LoadResources loads its atlases from files.
		foreach (var n in "BodyA FaceA0 Intro_Roll_A Intro_Roll_B Intro_Roll_C".Split()) Futile.atlasManager.elements[n] = new(n);
	})(this);
}
public class RainWorldGame(SlugcatStats.Name character) {
	public StoryGameSession GetStorySession = new() { saveStateNumber = character };
	public SlugcatStats.Name StoryCharacter => GetStorySession.saveStateNumber;
	int ids;
	public EntityID GetNewID() => new(-1, ids++);
}
public class StoryGameSession { public SlugcatStats.Name saveStateNumber; public SaveState saveState = new(); }
public class SaveState { public MiscWorldSaveData miscWorldSaveData = new(); }
public class MiscWorldSaveData { public int SSaiConversationsHad; }
public class SlugcatStats {
	public float corridorClimbSpeedFac = 1;
	public class Name(string value, bool register = false) : ExtEnum(value, register) { }
}
public struct EntityID(int spawner, int number);
public struct WorldCoordinate(int room, int x, int y, int abstractNode) { public int room = room, x = x, y = y; }
public class World(RainWorldGame game) {
	public RainWorldGame game = game;
	public List<AbstractRoom> abstractRooms = [];
	public AbstractRoom GetAbstractRoom(WorldCoordinate pos) => abstractRooms[pos.room];
}
public class AbstractRoom {
	public Room realizedRoom;
	public List<AbstractCreature> creatures = [];
	/// <summary>
	/// Only creatures are kept here, while the game's AbstractRoom also lists every other entity it
	/// is given.
	/// </summary>
	public void AddEntity(AbstractPhysicalObject entity) { if (entity is AbstractCreature c) creatures.Add(c); }
}
// map: rows of 20 px tiles, top first; '#' solid, 'W' wall behind, '|' beam
public class Room(RainWorldGame game, World world, AbstractRoom abstractRoom, string[] map) {
	public RainWorldGame game = game;
	public World world = world;
	public AbstractRoom abstractRoom = abstractRoom;
	public List<UpdatableAndDeletable> updateList = [];
	public float gravity = 0.9f;
	public struct Tile { public bool Solid, wallbehind, verticalBeam; }
	public Tile GetTile(Vector2 pos) {
		int x = (int)MathF.Floor(pos.x / 20), y = map.Length - 1 - (int)MathF.Floor(pos.y / 20);
		var c = y >= 0 && y < map.Length && x >= 0 && x < map[y].Length ? map[y][x] : '.';
		return new() { Solid = c == '#', wallbehind = c == 'W', verticalBeam = c == '|' };
	}
	public void AddObject(UpdatableAndDeletable obj) {
		obj.room = this;
		updateList.Add(obj);
	}
	/// <summary>
	/// This plays nothing, unlike the game's room, which plays the sound at the chunk.
	/// </summary>
	public void PlaySound(SoundID soundId, BodyChunk chunk, bool loop = false, float vol = 1, float pitch = 1) { }
	public void Update() {
		foreach (var o in updateList.ToList()) o.Update(true);
		updateList.RemoveAll(o => o.slatedForDeletetion);
	}
}
public class UpdatableAndDeletable {
	public Room room;
	public bool slatedForDeletetion;
	public virtual void Update(bool eu) { }
	public void Destroy() => slatedForDeletetion = true;
}
public class AbstractPhysicalObject(World world, AbstractPhysicalObject.AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID) {
	public AbstractObjectType type = type;
	public PhysicalObject realizedObject = realizedObject;
	public WorldCoordinate pos = pos;
	public void Realize() => H.Run<On.AbstractPhysicalObject.orig_Realize>(On.AbstractPhysicalObject.Realize, s => { })(this);
	public void RealizeInRoom() {
		Realize();
		world.GetAbstractRoom(pos).realizedRoom.AddObject(realizedObject);
	}
	public class AbstractObjectType(string value, bool register = false) : ExtEnum(value, register) { }
}
public class AbstractCreature(World world, CreatureTemplate creatureTemplate, Creature realizedCreature, WorldCoordinate pos, EntityID ID)
	: AbstractPhysicalObject(world, null, realizedCreature, pos, ID) {
	public CreatureTemplate creatureTemplate = creatureTemplate;
	public Creature realizedCreature => realizedObject as Creature;
}
public class CreatureTemplate(CreatureTemplate.Type type) {
	public Type type = type;
	public class Type(string value) : ExtEnum(value, true) {
		public static readonly Type Slugcat = new("Slugcat"), GreenLizard = new("GreenLizard"), RedLizard = new("RedLizard"), Centipede = new("Centipede"), RedCentipede = new("RedCentipede");
	}
}
public class BodyChunk(PhysicalObject owner, Vector2 pos) {
	public PhysicalObject owner = owner;
	public Vector2 pos = pos, vel;
	public float rad = 8, mass = 0.3f;
	public bool contact;
	// how far up to stand on the solid tile it is in
	public float Floor() {
		if (!(contact = owner.room.GetTile(pos).Solid)) return 0;
		vel = new(vel.x * 0.8f, 0);
		return (MathF.Floor(pos.y / 20) + 1) * 20 - pos.y;
	}
}
public class PhysicalObject : UpdatableAndDeletable {
	public BodyChunk[] bodyChunks;
	public BodyChunk firstChunk => bodyChunks[0];
	public BodyChunk mainBodyChunk => bodyChunks[0];
	public float TotalMass => bodyChunks.Sum(c => c.mass);
	public PhysicalObject(AbstractPhysicalObject abstr, int chunks = 1) {
		abstr.realizedObject = this;
		bodyChunks = [.. Enumerable.Range(0, chunks).Select(i => new BodyChunk(this, new(abstr.pos.x * 20 + 10, abstr.pos.y * 20 + 10)))];
	}
	public override void Update(bool eu) {
		foreach (var c in bodyChunks) {
			c.vel.y -= room.gravity;
			c.pos += c.vel;
			c.pos.y += c.Floor();
		}
	}
	public class Appendage { public class Pos { } }
}
public class Spear(AbstractPhysicalObject abstr) : PhysicalObject(abstr) { public int throwModeFrames; public float spearDamageBonus; }
public class Rock(AbstractPhysicalObject abstr) : PhysicalObject(abstr) { }
public class CosmeticSprite(int life) : UpdatableAndDeletable { public override void Update(bool eu) => slatedForDeletetion = --life < 0; }
public class Spark(Vector2 pos, Vector2 vel, Color color, object lizard, int standardLifeTime, int exceptionalLifeTime) : CosmeticSprite(exceptionalLifeTime) { }
public class WaterDrip(Vector2 pos, Vector2 vel, bool waterColor) : CosmeticSprite(20) { }
public class HealthState { public float health = 1; }
public class Creature(AbstractCreature abstractCreature, int chunks) : PhysicalObject(abstractCreature, chunks) {
	public AbstractCreature abstractCreature = abstractCreature;
	public HealthState State = new();
	public Grasp[] grasps = new Grasp[2];
	public bool dead, safariControlled;
	public int stun;
	public bool Stunned => stun > 0;
	public void LoseAllGrasps() => Array.Clear(grasps);
	public override void Update(bool eu) {
		stun = Math.Max(0, stun - 1);
		base.Update(eu);
	}
	public void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos hitAppendage, DamageType type, float damage, float stunBonus) =>
		H.Run<On.Creature.orig_Violence>(On.Creature.Violence, (s, so, d, hit, ap, t, dmg, st) => {
			s.dead |= (s.State.health -= dmg) <= 0;
			s.stun = Math.Max(s.stun, (int)st);
		})(this, source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);
	public class Grasp(Creature grabber, PhysicalObject grabbed) { public PhysicalObject grabbed = grabbed; }
	public class DamageType(string value) : ExtEnum(value, true) { public static readonly DamageType Bite = new("Bite"), Stab = new("Stab"); }
}
public class Centipede(AbstractCreature abstractCreature, World world) : Creature(abstractCreature, 2) { }
public class Cicada(AbstractCreature abstractCreature, World world) : Creature(abstractCreature, 2) { }
public class Lizard(AbstractCreature abstractCreature, World world) : Creature(abstractCreature, 3) {
	public LizardBreedParams lizardParams = new();
	public class LizardBreedParams { public float biteDamageChance = 0.5f; }
	public override void Update(bool eu) {
		base.Update(eu);
		// The lizard here has no AI: it bites any player whose main chunk is within 30, unlike the
		// game, where its AI decides.
		if (grasps[0] != null) CarryObject(eu);
		else if (!Stunned && !dead && room.updateList.OfType<Player>().FirstOrDefault(p => Custom.DistLess(p.mainBodyChunk.pos, mainBodyChunk.pos, 30)) is Player p) Bite(p.mainBodyChunk);
	}
	public void Bite(BodyChunk chunk) => H.Run<On.Lizard.orig_Bite>(On.Lizard.Bite, (s, c) => {
		s.grasps[0] = new(s, c.owner);
		(c.owner as Creature).dead |= UnityEngine.Random.value < s.lizardParams.biteDamageChance;
	})(this, chunk);
	public void CarryObject(bool eu) => H.Run<On.Lizard.orig_CarryObject>(On.Lizard.CarryObject, (s, e) => {
		foreach (var c in s.grasps[0].grabbed.bodyChunks) c.pos = s.mainBodyChunk.pos;
	})(this, eu);
}
public class DartMaggot(AbstractPhysicalObject abstr, World world) : PhysicalObject(abstr) {
	public Mode mode = Mode.Free;
	public BodyChunk stuckInChunk;
	public override void Update(bool eu) => H.Run<On.DartMaggot.orig_Update>(On.DartMaggot.Update, (s, e) => s.Move(e))(this, eu);
	void Move(bool eu) {
		if (mode == Mode.StuckInChunk) firstChunk.pos = stuckInChunk.pos;
		else base.Update(eu);
	}
	public class Mode(string value) : ExtEnum(value, true) { public static readonly Mode Free = new("Free"), StuckInChunk = new("StuckInChunk"); }
}
