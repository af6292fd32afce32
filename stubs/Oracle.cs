// Stand-in for Rain World's oracles, their conversations and dialog box.
using HUD;

public class Oracle(Oracle.OracleID ID) : UpdatableAndDeletable {
	public OracleID ID = ID;
	public class OracleID(string value) : ExtEnum(value, true) { public static readonly OracleID SS = new("SS"), DM = new("DM"); }
}
public class SSOracleBehavior(Oracle oracle) {
	public Oracle oracle = oracle;
	public Player player;
	public Action action;
	public SubBehavior currSubBehavior;
	public PebblesConversation conversation;
	public DialogBox dialogBox = new();
	public void Update() {
		if (player == null && (player = oracle.room.updateList.OfType<Player>().FirstOrDefault()) != null) SeePlayer();
		conversation?.Update();
		dialogBox.Update();
	}
	public void SeePlayer() => H.Run<On.SSOracleBehavior.orig_SeePlayer>(On.SSOracleBehavior.SeePlayer, s => s.NewAction(Action.MeetWhite_Shocked))(this);
	public void NewAction(Action nextAction) => H.Run<On.SSOracleBehavior.orig_NewAction>(On.SSOracleBehavior.NewAction, (s, a) => s.action = a)(this, nextAction);
	public void InitateConversation(Conversation.ID convoId, ConversationBehavior convBehav) => conversation = new(convoId, dialogBox);
	public class Action(string value, bool register = false) : ExtEnum(value, register) { public static readonly Action MeetWhite_Shocked = new("MeetWhite_Shocked", true); }
	public class SubBehavior(SubBehavior.SubBehavID ID) {
		public SubBehavID ID = ID;
		public class SubBehavID(string value, bool register = false) : ExtEnum(value, register) { }
	}
	public class ConversationBehavior(SSOracleBehavior owner, SubBehavior.SubBehavID ID, Conversation.ID convoID) : SubBehavior(ID) { }
	public class PebblesConversation : Conversation {
		public PebblesConversation(ID id, DialogBox dialogBox) : base(id, dialogBox) => AddEvents();
		public void AddEvents() => H.Run<On.SSOracleBehavior.PebblesConversation.orig_AddEvents>(On.SSOracleBehavior.PebblesConversation.AddEvents, s => { })(this);
	}
}
public class Conversation(Conversation.ID id, DialogBox dialogBox) {
	public ID id = id;
	public DialogBox dialogBox = dialogBox;
	public List<TextEvent> events = [];
	public void Update() {
		if (events.Count == 0 || dialogBox.messages.Count > 0) return;
		events[0].Activate();
		events.RemoveAt(0);
	}
	public class ID(string value, bool register = false) : ExtEnum(value, register) { }
	/// <summary>
	/// initialWait is ignored, so each event starts as soon as the box is empty, unlike the game's
	/// conversations, which wait first.
	/// </summary>
	public class TextEvent(Conversation owner, int initialWait, string text, int textLinger) {
		public void Activate() => owner.dialogBox.NewMessage(text, textLinger);
	}
}
namespace HUD {
	public class DialogBox {
		public Queue<string> messages = [];
		public string CurrentMessage;
		/// <summary>
		/// extraLinger is ignored here, while the game's dialog box keeps the message up longer by
		/// it.
		/// </summary>
		public void NewMessage(string text, int extraLinger) => messages.Enqueue(text);
		public void Update() => CurrentMessage = messages.TryDequeue(out var m) ? m : CurrentMessage;
	}
}
