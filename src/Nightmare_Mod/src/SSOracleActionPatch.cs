/*
 * Gives oracles their own meeting with the mod's character. SeePlayer is turned into the
 * MeetNightmare action. NewAction handles only that action itself: it builds a conversation ID
 * from the oracle and whether a conversation was had before, then starts that conversation.
 * AddEvents fills conversations named in the table with their lines and leaves the rest to the
 * game.
 */
namespace Nightmare;

public static class SSOracleActionPatch {
	private static readonly Dictionary<string, string[]> lines = new() {
		["Pebbles_Nightmare_FirstMeet"] = ["A creature of needles, in my chamber.", "I did not make you. Leave."],
		["Pebbles_Nightmare_AfterMet"] = ["You again. Go."],
		["Moon_Nightmare_FirstMeet"] = ["Hello, little one. Your eyes are so dark."],
		["Moon_Nightmare_AfterMet"] = ["You came back!"],
	};
	public static void Patch() {
		On.SSOracleBehavior.SeePlayer += SSOracleBehavior_SeePlayer;
		On.SSOracleBehavior.NewAction += SSOracleBehavior_NewAction;
		On.SSOracleBehavior.PebblesConversation.AddEvents += PebblesConversation_AddEvents;
	}
	private static void SSOracleBehavior_SeePlayer(On.SSOracleBehavior.orig_SeePlayer orig, SSOracleBehavior self) {
		if (Plugin.IsMyCat.TryGet(self.player, out var isnight) && isnight)
			self.NewAction(Plugin.NightmareEnums.MeetNightmare);
		else
			orig(self);
	}
	private static void SSOracleBehavior_NewAction(On.SSOracleBehavior.orig_NewAction orig, SSOracleBehavior self, SSOracleBehavior.Action nextAction) {
		if (nextAction != Plugin.NightmareEnums.MeetNightmare) {
			orig(self, nextAction);
			return;
		}
		self.action = nextAction;
		// SS gives Pebbles and any other oracle gives Moon. The counter is read and then raised,
		// and both oracles share it: meeting SS first gives Pebbles_Nightmare_FirstMeet and sets
		// it to 1, so a later meeting with the other oracle gives Moon_Nightmare_AfterMet.
		var id = new Conversation.ID((self.oracle.ID == Oracle.OracleID.SS ? "Pebbles" : "Moon")
			+ (self.oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad++ == 0 ? "_Nightmare_FirstMeet" : "_Nightmare_AfterMet"));
		var behavior = new SSOracleBehavior.ConversationBehavior(self, Plugin.NightmareEnums.Meet_Nightmare, id);
		self.currSubBehavior = behavior;
		self.InitateConversation(id, behavior);
	}
	private static void PebblesConversation_AddEvents(On.SSOracleBehavior.PebblesConversation.orig_AddEvents orig, SSOracleBehavior.PebblesConversation self) {
		// Each table line becomes a text event with no wait or linger, in table order.
		if (!lines.TryGetValue(self.id.value, out var text))
			orig(self);
		else foreach (var line in text)
			self.events.Add(new Conversation.TextEvent(self, 0, line, 0));
	}
}
