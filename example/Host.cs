// The start's host: does BepInEx's and Rain World's part, no more.
using System.Reflection;
using BepInEx;

public class Host {
	/// <summary>
	/// Shared by every Host, so its mod init and resource loading run only on the first Boot.
	/// </summary>
	public static RainWorld rainWorld = new();
	public static BaseUnityPlugin plugin;
	public static Menu.IntroRoll intro;
	public RainWorldGame game;
	public Room room;
	public RoomCamera camera;
	public Player player;
	public Lizard lizard;

	public static void Boot() {
		// A second Host returns here, so OnEnable is not called again and the mod's += hooks are
		// not added twice.
		if (plugin != null) return;
		var dir = AppContext.BaseDirectory;
		// The base directory becomes an active mod, so AssetManager.ResolveFilePath finds files
		// placed beside the program.
		ModManager.ActiveMods.Add(dir);
		// First throws if no loaded type carries BepInPlugin.
		var type = Assembly.LoadFrom(dir + "Nightmare.dll").GetTypes().First(t => t.IsDefined(typeof(BepInPlugin)));
		plugin = (BaseUnityPlugin)Activator.CreateInstance(type);
		// OnEnable runs before OnModsInit and LoadResources, so whatever it hooks on them is in
		// place when they run.
		type.GetMethod("OnEnable").Invoke(plugin, null);
		rainWorld.OnModsInit();
		rainWorld.LoadResources();
		intro = new();
	}
	// a room with a back wall, a beam and a lizard
	public Host(string character) {
		Boot();
		game = new(new(character));
		var world = new World(game) { abstractRooms = [new()] };
		// Rows run top first, so the last row is the floor at y 0 to 20, the 'W' block covers x 80
		// to 200 and y 40 to 80, and the beam covers x 320 to 340 and y 20 to 80.
		room = new(game, world, world.abstractRooms[0], ["....................", "....WWWWWW......|...", "....WWWWWW......|...", "................|...", "####################"]);
		// RealizeInRoom finds the room through this link.
		world.abstractRooms[0].realizedRoom = room;
		camera = new(room);
		// Tile x 2 on row 1 puts the player's chunks at (50, 30), just above the floor, and the
		// lizard at x 18 starts at (370, 30).
		player = Spawn<Player>(CreatureTemplate.Type.Slugcat, 2);
		lizard = Spawn<Lizard>(CreatureTemplate.Type.GreenLizard, 18);
	}
	public T Spawn<T>(CreatureTemplate.Type type, int x) where T : Creature {
		var abs = new AbstractCreature(room.world, new(type), null, new(0, x, 1, -1), game.GetNewID());
		room.abstractRoom.AddEntity(abs);
		// The constructor sets abs.realizedObject, which realizedCreature returns below, so T
		// needs an (AbstractCreature, World) constructor.
		room.AddObject((T)Activator.CreateInstance(typeof(T), abs, room.world));
		return (T)abs.realizedCreature;
	}
	public void Tick(string keys) {
		// Keeping the last tick's input lets press checks such as jump fire once per press.
		player.input[1] = player.input[0];
		int Key(char c) => keys.Contains(c) ? 1 : 0;
		// Letters are matched by case: "RJ" gives x 1 with jump, and "LR" cancels to x 0.
		player.input[0] = new() { x = Key('R') - Key('L'), y = Key('U') - Key('D'), jmp = Key('J') > 0, thrw = Key('T') > 0, pckp = Key('P') > 0 };
		room.Update();
		camera.DrawUpdate();
	}
	public override string ToString() => $"{player.mainBodyChunk.pos} {player.bodyMode} {player.animation} food {player.FoodInStomach} |"
		+ string.Concat(room.updateList.GroupBy(o => o.GetType().Name).Select(g => $" {g.Count()} {g.Key}"));
}
