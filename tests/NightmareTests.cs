/*
 * Drives the Nightstriker mod through a Host that ticks a test room, and checks what players,
 * needles, sparks, creatures, food, options and oracles do. Night makes the mod's character and
 * Cat a plain White slugcat, each with all body chunks at one point and three idle ticks already
 * run. Run passes one key string to Host.Tick per tick and returns the Host so calls chain.
 * Parallel runs are off because tests share static state such as Host.plugin, ExtEnum.registered
 * and PlayerSkills.OnSlash.
 */
using Nightmare;
using Nightmare.Abilities;
using RWCustom;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class NightmareTests {
	static Host Night(float x = 50f, float y = 30f) => At(new("Nightstriker"), x, y);
	static Host Cat(float x = 50f) => At(new("White"), x, 50f);
	static Host At(Host h, float x, float y) {
		foreach (var c in h.player.bodyChunks) c.pos = new(x, y);
		return Run(h, "", 3);
	}
	static Host Run(Host h, string keys, int ticks = 1) {
		for (int i = 0; i < ticks; i++) h.Tick(keys);
		return h;
	}
	static PlayerModule Module(Host h) => Plugin.GetPlayerModule(h.player);
	static List<MyNeedles> Needles(Host h) => [.. h.room.updateList.OfType<MyNeedles>()];
	static AbstractPhysicalObject Abstract(Host h) => new(h.room.world, null, null, new(0, 2, 1, -1), default);
	static Creature Centipede(Host h, CreatureTemplate.Type type = null) => h.Spawn<Centipede>(type ?? CreatureTemplate.Type.Centipede, 3);

	[Fact]
	public void PluginLoadsOnceAndUnregistersItsEnumsWhenDisabled() {
		Host.Boot();
		Host.rainWorld.OnModsInit();
		// The count is read right after OnModsInit, so applying the hooks a second time would push
		// it past six.
		Assert.Equal(6, On.Player.Update.hooks.Length);
		((Plugin)Host.plugin).OnDisable();
		Assert.DoesNotContain("Conversation+ID.Pebbles_Nightmare_FirstMeet", ExtEnum.registered);
		// Registers the enums again because later tests, sharing the static registry, need them
		// back after OnDisable removed them.
		Plugin.NightmareEnums.RegisterValues();
	}

	[Fact]
	public void OnlyTheNightstrikerGetsAModuleAndAPlainSlugcatIsUntouched() {
		var w = Cat(150f);
		Assert.NotNull(Module(Night()));
		Assert.Null(Module(w));
		foreach (var keys in new[] { "P", "TR", "JD" }) Run(w, keys, 3);
		Assert.DoesNotContain(w.room.updateList, o => o is MyNeedles || o is Spark);
	}

	[Fact]
	public void ThrowWithADirectionFiresThreeSpreadNeedlesFasterWhenFedNotWithAFullHand() {
		var h = Night();
		float x = h.player.mainBodyChunk.pos.x;
		// VecToDeg counts from straight up, so these are a centre needle at 90 and two spread ten
		// degrees either side; the body recoils against the shot.
		Assert.Equal([90f, 100f, 80f], Needles(Run(h, "TR", 5)).Select(n => MathF.Round(Custom.VecToDeg(n.firstChunk.vel))));
		Assert.True(h.player.mainBodyChunk.pos.x < x);
		h = Night();
		h.player.FoodInStomach = 7; // six once the drain has taken its pip
		Assert.Equal(40f, Needles(Run(h, "TR"))[0].firstChunk.vel.magnitude, 0.01f);
		h.player.grasps[0] = new(h.player, new Spear(Abstract(h)));
		Assert.Equal(3, Needles(Run(h, "TR", 30)).Count);
		// With canShoot forced on, throwing the held spear must leave it in grasp 0.
		Module(h).canShoot = true;
		h.player.ThrowObject(0, true);
		Assert.NotNull(h.player.grasps[0]);
	}

	[Fact]
	public void NeedlesAimAtANearCreatureAndStabIt() {
		var h = Night();
		var c = Centipede(h);
		c.mainBodyChunk.pos = h.player.mainBodyChunk.pos + new UnityEngine.Vector2(20f, 5f);
		// The centipede sits 20 right and 5 up, and VecToDeg of (20, 5) is about 75.96, rounded to
		// 76 instead of the straight 90.
		Assert.Equal(76f, MathF.Round(Custom.VecToDeg(Needles(Run(h, "TR"))[0].firstChunk.vel)));
		Assert.Empty(Needles(Run(h, "", 2)));
		Assert.True(c.State.health < 1f && c.stun > 0);
	}

	[Fact]
	public void JumpAndDownSlashesAndStunsACreatureAhead() {
		var h = Night();
		var c = Centipede(h);
		var slashers = new List<Player>();
		// OnSlash is static, so the handler is detached before the slash assertions to keep it out
		// of later tests.
		PlayerSkills.OnSlash += slashers.Add;
		Assert.Equal(Player.AnimationIndex.RocketJump, Run(h, "JD").player.animation);
		Assert.Equal(10, h.room.updateList.OfType<Spark>().Count());
		Run(h, "JD", 10);
		PlayerSkills.OnSlash -= slashers.Add;
		// Eleven JD ticks in all raise one slash event, so holding the keys does not repeat the
		// slash within that span.
		Assert.Equal([h.player], slashers);
		Assert.True(c.stun > 0 && c.State.health < 1f);
	}

	[Fact]
	public void ClingsOnlyToABackWallClimbsAndSlashesOffIt() {
		// At the default spawn P starts no climb; at (150, 50) the test room has a back wall to
		// cling to.
		Assert.Equal(0, Module(Run(Night(), "P", 3)).hasClimbTime);
		var h = Run(Night(150f, 50f), "P", 3);
		Assert.Equal(NightmareModEnum.PlayerBodyModeIndex.ClimbBackWall, h.player.bodyMode);
		float y = h.player.mainBodyChunk.pos.y;
		Assert.Equal(y + 6f, Run(h, "PU", 3).player.mainBodyChunk.pos.y, 0.01f);
		Assert.Equal(Player.AnimationIndex.RocketJump, Run(h, "J").player.animation);
		Assert.Equal(0, Module(h).hasClimbTime);
	}

	[Fact]
	public void JumpsHalfAgainHigherAndLeapsSidewaysOffABeam() {
		var h = Night(330f, 50f);
		h.player.Jump();
		Assert.Equal(9f, h.player.jumpBoost);
		// At x = 330 holding U for two ticks catches a beam; R with J then leaves it with sideways
		// speed over 5.
		Assert.Equal(Player.AnimationIndex.ClimbOnBeam, Run(h, "U", 2).player.animation);
		Assert.Equal(Player.AnimationIndex.None, Run(h, "RJ").player.animation);
		Assert.True(h.player.mainBodyChunk.vel.x > 5f);
	}

	[Fact]
	public void CrawlsThreeTimesFasterAndClimbsCorridorsHalfAgainFaster() {
		var hosts = new[] { Run(Night(), "D"), Run(Cat(), "D", 4) };
		Assert.Equal([3f, 1f], hosts.Select(h => h.player.dynamicRunSpeed[0]));
		Assert.Equal([1.5f, 1f], hosts.Select(h => h.player.slugcatStats.corridorClimbSpeedFac));
	}

	[Fact]
	public void RemixCheckboxesSetWhatTheBiteAndFoodHooksRead() {
		var options = (NightmareOptions)MachineConnector.GetRegisteredOI("Telnoro.Nightmare");
		options.Initialize();
		var boxes = options.Tabs[0].items.OfType<Menu.Remix.MixedUI.OpCheckBox>().ToList();
		Assert.Equal(2, boxes.Count);
		foreach (var on in new[] { false, true }) {
			boxes.ForEach(b => b.SetValueBool(on));
			var h = Night();
			h.lizard.lizardParams.biteDamageChance = 1f;
			h.lizard.Bite(h.player.mainBodyChunk);
			// A bite sure to wound (chance 1) kills the Nightstriker only while the boxes are off;
			// a centipede dies either way.
			Assert.Equal(!on, h.player.dead);
			var c = Centipede(h);
			h.lizard.Bite(c.mainBodyChunk);
			Assert.True(c.dead);
			h.player.FoodInStomach = 3;
			// Boxes on: food drops from 3 to 2 within 1000 idle ticks, then to 1 on the next tick;
			// boxes off: it stays at 3.
			Assert.Equal(on ? 2 : 3, Run(h, "", 1000).player.FoodInStomach);
			Assert.Equal(on ? 1 : 3, Run(h, "").player.FoodInStomach);
		}
	}

	[Fact]
	public void AStunnedLizardDropsTheNightstriker() {
		var h = Night(370f);
		// Placed at x = 370 the player starts held by the host's lizard; one tick with the lizard
		// stunned empties that grasp.
		Assert.Same(h.player, h.lizard.grasps[0].grabbed);
		h.lizard.stun = 10;
		Assert.Null(Run(h, "").lizard.grasps[0]);
	}

	[Fact]
	public void DartMaggotsDoNotStayStuckInTheNightstriker() {
		foreach (var h in new[] { Night(), Cat() }) {
			var maggot = new DartMaggot(Abstract(h), null) { mode = DartMaggot.Mode.StuckInChunk, stuckInChunk = h.player.mainBodyChunk, room = h.room };
			// One Update frees the stuck maggot only for the player that has a module.
			maggot.Update(true);
			Assert.Equal(Module(h) != null, maggot.mode == DartMaggot.Mode.Free);
		}
	}

	[Fact]
	public void BitesHitHarderAndStunRedLizardsAndRedCentipedesLonger() {
		var h = Night();
		var bitten = new[] { h.lizard, h.Spawn<Lizard>(CreatureTemplate.Type.RedLizard, 5), Centipede(h, CreatureTemplate.Type.RedCentipede) };
		foreach (var c in bitten) c.Violence(h.player.mainBodyChunk, null, c.mainBodyChunk, null, Creature.DamageType.Bite, 1f, 10f);
		// The same bite, damage 1 and stun 10, gives the plain lizard stun 10 but the red lizard
		// 90 and the red centipede 60.
		Assert.Equal([10, 90, 60], bitten.Select(c => c.stun));
		Assert.InRange(h.lizard.State.health, -3f, -2f);
	}

	[Fact]
	public void MaulingFeedsAQuarterPipEveryTwentyTicks() {
		var h = Night();
		h.player.grasps[0] = new(h.player, Centipede(h));
		Assert.Equal(1, Run(h, "P", 35).player.quarterFood);
		Assert.Equal(2, Run(h, "P").player.quarterFood);
	}

	[Fact]
	public void SpearsAndRocksCannotBePickedUp() {
		foreach (var h in new[] { Night(), Cat() })
			foreach (var obj in new PhysicalObject[] { new Spear(Abstract(h)), new Rock(Abstract(h)) }) {
				h.room.AddObject(obj);
				Assert.Equal(Module(h) == null, Run(h, "P").player.grasps[0] != null);
				h.player.grasps[0] = null;
				Run(h, "");
			}
	}

	[Fact]
	public void HandsReachOutWhileShootingThenRest() {
		var h = Run(Night(), "TR");
		var hands = h.player.graphicsModule.hands;
		Assert.Contains(hands, hand => hand.mode == Limb.Mode.HuntAbsolutePosition && hand.pos.x > h.player.mainBodyChunk.pos.x + 5f);
		Run(h, "", 20);
		Assert.All(hands, hand => Assert.Equal(Limb.Mode.Retracted, hand.mode));
	}

	/// <summary>
	/// Builds the oracle's behavior in the host's room and runs one Update so the meeting starts.
	/// </summary>
	static SSOracleBehavior Meet(Host h, Oracle.OracleID id) {
		var behavior = new SSOracleBehavior(new(id) { room = h.room });
		behavior.Update();
		return behavior;
	}

	[Fact]
	public void OraclesMeetTheNightstrikerWithTheirOwnConversations() {
		var h = Night();
		var first = Meet(h, Oracle.OracleID.SS);
		Assert.Equal("A creature of needles, in my chamber.", first.dialogBox.CurrentMessage);
		first.Update();
		Assert.Equal("I did not make you. Leave.", first.dialogBox.CurrentMessage);
		// A second Meet with SS on the same host picks the after-meeting conversation; Moon on a
		// fresh host opens its own first one.
		Assert.Equal(Plugin.NightmareEnums.Pebbles_Nightmare_AfterMet, Meet(h, Oracle.OracleID.SS).conversation.id);
		Assert.Equal(Plugin.NightmareEnums.Moon_Nightmare_FirstMeet, Meet(Night(), Oracle.OracleID.DM).conversation.id);
		var other = Meet(Cat(), Oracle.OracleID.SS);
		Assert.Equal(SSOracleBehavior.Action.MeetWhite_Shocked, other.action);
		Assert.Null(other.conversation);
	}

	[Fact]
	public void TheNightstrikersFaceNeedlesAndTheIntroRollsTitleAreTheMods() {
		var (n, w) = (Run(Night(), "TR"), Cat());
		// Sprite 1 of the player's leaser is the face, checked against the game's FaceA0 for the
		// plain slugcat.
		Assert.Equal(AddNewImagine.FaceImage, n.camera.spriteLeasers[n.player.graphicsModule].sprites[1].element.name);
		Assert.Equal("FaceA0", w.camera.spriteLeasers[w.player.graphicsModule].sprites[1].element.name);
		Assert.Equal(AddNewImagine.NeedleImage, n.camera.spriteLeasers[Needles(n)[0]].sprites[0].element.name);
		Assert.Equal(IntroRollHooks.TitleImage, Host.intro.illustrations[2].fileName);
	}
}
