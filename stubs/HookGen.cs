// Stand-in for MonoMod HookGen's On.* and IL.* hooks.
using System.Linq.Expressions;
using MonoMod.Cil;

namespace On {
	public class Hook {
		public Delegate[] hooks = [];
		public Delegate chain;
		/// <summary>
		/// Hooks can only be added in this stub, while HookGen's On events also take -= to remove a
		/// hook.
		/// </summary>
		public static Hook operator +(Hook h, Delegate hook) => new() { hooks = [.. h?.hooks ?? [], hook] };
	}
	public static class HookChain {
		// last added outermost
		public static O Run<O>(Hook hooks, O body) where O : Delegate {
			if (hooks == null) return body;
			if (hooks.chain == null) foreach (var h in hooks.hooks) {
				var ps = typeof(O).GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
				body = Expression.Lambda<O>(Expression.Invoke(Expression.Constant(h), [Expression.Constant(body), .. ps]), ps).Compile();
			}
			return (O)(hooks.chain ??= body);
		}
	}
	public class RainWorld {
		public delegate void orig_OnModsInit(global::RainWorld self);
		public delegate void orig_LoadResources(global::RainWorld self);
		public static Hook OnModsInit, LoadResources;
	}
	public class Player {
		public delegate void orig_ctor(global::Player self, AbstractCreature abstractCreature, World world);
		public delegate void orig_Update(global::Player self, bool eu);
		public delegate void orig_Jump(global::Player self);
		public delegate void orig_ThrowObject(global::Player self, int grasp, bool eu);
		public delegate void orig_ThrownSpear(global::Player self, Spear spear);
		public delegate void orig_MaulingUpdate(global::Player self, int graspIndex);
		public delegate bool orig_CanIPickThisUp(global::Player self, PhysicalObject obj);
		public static Hook ctor, Update, Jump, ThrowObject, MaulingUpdate, CanIPickThisUp;
	}
	public class Creature {
		public delegate void orig_Violence(global::Creature self, BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos hitAppendage, global::Creature.DamageType type, float damage, float stunBonus);
		public static Hook Violence;
	}
	public class Lizard {
		public delegate void orig_Bite(global::Lizard self, BodyChunk chunk);
		public delegate void orig_CarryObject(global::Lizard self, bool eu);
		public static Hook Bite, CarryObject;
	}
	public class DartMaggot {
		public delegate void orig_Update(global::DartMaggot self, bool eu);
		public static Hook Update;
	}
	public class AbstractPhysicalObject {
		public delegate void orig_Realize(global::AbstractPhysicalObject self);
		public static Hook Realize;
	}
	public class PlayerGraphics {
		public delegate void orig_Update(global::PlayerGraphics self);
		public delegate void orig_DrawSprites(global::PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
		public static Hook Update, DrawSprites;
	}
	public class SSOracleBehavior {
		public delegate void orig_SeePlayer(global::SSOracleBehavior self);
		public delegate void orig_NewAction(global::SSOracleBehavior self, global::SSOracleBehavior.Action nextAction);
		public static Hook SeePlayer, NewAction;
		public class PebblesConversation {
			public delegate void orig_AddEvents(global::SSOracleBehavior.PebblesConversation self);
			public static Hook AddEvents;
		}
	}
	namespace Menu {
		public class IntroRoll {
			public delegate void orig_ctor(global::Menu.IntroRoll self);
			public static Hook ctor;
		}
	}
}
namespace IL {
	public class Player {
		public static Action<global::Player> body = p => p.UpdateBodyMode();
		public static event Action<ILContext> UpdateBodyMode {
			add => body = ILContext.Patch<Action<global::Player>>(typeof(global::Player).GetMethod("UpdateBodyMode"), value);
			// Removing does nothing here, unlike MonoMod's IL hooks, where -= undoes the edit.
			remove { }
		}
	}
}
