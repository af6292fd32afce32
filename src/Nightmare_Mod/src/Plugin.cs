/*
 * Wires the mod's hooks into the game and keeps one PlayerModule of skill timers per player.
 * OnEnable resets the module table, builds the options, starts the graphics hooks and subscribes
 * to RainWorld.OnModsInit. The first OnModsInit call then registers the options interface, the
 * extensible enum values and every other hook; isLoaded stops later calls from hooking twice.
 * Nearly every hook first checks IsMyCat for the player involved and otherwise falls through to
 * orig, so other slugcats keep vanilla behaviour. Player_ctor fills Modules, and the timers are
 * read through GetPlayerModule.
 */
using BepInEx;
#pragma warning disable CS0618

using SlugBase.Features;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using UnityEngine;
using static Nightmare.AddNewImagine;
using static Nightmare.MyNeedles;
using static SlugBase.Features.FeatureTypes;

using System;
using MonoMod.Cil;
using Mono.Cecil.Cil;
using SlugBase;
using Nightmare.Abilities;
using Random = UnityEngine.Random;

namespace Nightmare;

    [BepInPlugin("Telnoro.Nightmare", "Nightmare", "0.1.0")]
    class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Used as the key when the options interface is registered.
        /// </summary>
        private const string MOD_ID = "Telnoro.Nightmare";
        /// <summary>
        /// Guards the hook setup in RainWorld_OnModsInit, so handlers are added only once per
        /// plugin instance even if OnModsInit runs again.
        /// </summary>
        bool isLoaded = false;
        /// <summary>
        /// Read per player; the hooks act only when TryGet succeeds and the value is true.
        /// </summary>
        public static readonly PlayerFeature<bool> IsMyCat = PlayerBool("Nightmare/isNightmare");
        public static readonly SlugcatStats.Name Nightmare = new SlugcatStats.Name("Nightstriker", false);

        /// <summary>
        /// Maps each Player to its timers without keeping the Player alive; an entry goes away once
        /// its Player is collected.
        /// </summary>
        public static ConditionalWeakTable<Player, PlayerModule> Modules = new();
        public NightmareOptions option;
        /// <summary>
        /// Holds the extensible enum values for the oracle meeting and two conversations per
        /// oracle; they stay null until RegisterValues runs.
        /// </summary>
        public class NightmareEnums
        {
        // Meeting Nightmare dialog
            public static bool registed;
            public static SSOracleBehavior.Action MeetNightmare;
            public static SSOracleBehavior.SubBehavior.SubBehavID Meet_Nightmare;

            public static Conversation.ID Pebbles_Nightmare_FirstMeet;
            public static Conversation.ID Pebbles_Nightmare_AfterMet;

            public static Conversation.ID Moon_Nightmare_FirstMeet;
            public static Conversation.ID Moon_Nightmare_AfterMet;


            public static void RegisterValues()
            {
                // registed makes repeated calls return early, so each value is created once.
                if (registed) return;
                MeetNightmare = new SSOracleBehavior.Action("MeetNightmare", true);
                Meet_Nightmare = new SSOracleBehavior.SubBehavior.SubBehavID("Meet_Nightmare", true);

                Pebbles_Nightmare_FirstMeet = new Conversation.ID("Pebbles_Nightmare_FirstMeet", true);
                Pebbles_Nightmare_AfterMet = new Conversation.ID("Pebbles_Nightmare_AfterMet", true);

                Moon_Nightmare_FirstMeet = new Conversation.ID("Moon_Nightmare_FirstMeet", true);
                Moon_Nightmare_AfterMet = new Conversation.ID("Moon_Nightmare_AfterMet", true);
                registed = true;
            }
            public static void UnregisterValues()
            {
                // Each value is unregistered and its field nulled, and registed is cleared so a
                // later RegisterValues can create them again.
                if (registed)
                {
                    MeetNightmare.Unregister();
                    NightmareEnums.MeetNightmare = null;
                    Meet_Nightmare.Unregister();
                    NightmareEnums.Meet_Nightmare = null;

                    Pebbles_Nightmare_FirstMeet.Unregister();
                    NightmareEnums.Pebbles_Nightmare_FirstMeet = null;
                    Pebbles_Nightmare_AfterMet.Unregister();
                    NightmareEnums.Pebbles_Nightmare_AfterMet = null;

                    Moon_Nightmare_FirstMeet.Unregister();
                    NightmareEnums.Moon_Nightmare_FirstMeet = null;
                    Moon_Nightmare_AfterMet.Unregister();
                    NightmareEnums.Moon_Nightmare_AfterMet = null;
                    registed = false;
                }
            }

        }
        public void OnEnable()
        {
            // Replaced on every enable, dropping modules from an earlier enable.
            Modules = new();
            // option must exist before OnModsInit, which hands it to MachineConnector.
            option = new();
            PlayerGraphicsHooks.Init();
            On.RainWorld.OnModsInit += RainWorld_OnModsInit;
        }
        public void OnDisable() => NightmareEnums.UnregisterValues();

        void RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            // The game's own mod init runs first, then the hooks are added.
            orig.Invoke(self);
            if (!isLoaded)
            {
                this.isLoaded = true;
                MachineConnector.SetRegisteredOI(MOD_ID, option);
                On.Player.ctor += Player_ctor;
                //Player Stats things
                AddNewImagine.Hook();
                MyNeedles.Hooks();
                ClimbWallFeature.Instance().OnModsInit(self);
                PlayerSkills.Hook();
                On.Player.Update += Player_ReduceFood;
                On.Player.CanIPickThisUp += Player_CanIPickThisUp;
                //mute dartmaggot
                On.DartMaggot.Update += DartMaggot_Update;

                On.Player.MaulingUpdate += Player_MaulingUpdate;

                //更高的伤害倍率
                On.Creature.Violence += Creature_Violence;

                //更高的攀爬跳跃
                On.Player.Jump += Player_Jump;
                On.Player.Jump += Player_ClimbJump;//攀爬跳跃

                On.Player.ctor += Player_CrawlSpeedAdd;
                IL.Player.UpdateBodyMode += Player_UpdateBodyMode;
                
                //免疫啃咬
                On.Lizard.Bite += Lizard_Bite;
                //免疫被蜥蜴咬走
                On.Lizard.CarryObject += Lizard_CarryObject;

                On.PlayerGraphics.Update += PlayerGraphics_Hands;
                //防止手上有矛时扔针
                On.Player.ThrowObject += Player_ThrowObject;

                Plugin.NightmareEnums.RegisterValues();
                SSOracleActionPatch.Patch();
                IntroRollHooks.Init();
            }
        }
        /// <summary>
        /// Skips the vanilla throw on the same input that fires needles while canShoot is true, so
        /// one press does not do both.
        /// </summary>
        private void Player_ThrowObject(On.Player.orig_ThrowObject orig, Player self, int grasp, bool eu){
            if(Plugin.IsMyCat.TryGet(self, out var isnight) && isnight){
                var module = Plugin.GetPlayerModule(self);
                if (self.input[0].thrw && self.input[0].AnyDirectionalInput && module.canShoot){
                    return;
                }
            }
            orig(self, grasp, eu);
        }
        private void Player_ClimbJump(On.Player.orig_Jump orig, Player self){
            if (Plugin.IsMyCat.TryGet(self, out var isnight) && isnight){
                // Adrenaline 0 to 1 gives a multiplier of 1 to 1.15. A heavy carried object other
                // than a Cicada adds (mass - 0.2) * 1.5, capped at 1.3, so mass 0.6 adds 0.6 and
                // gives 1.6 with no adrenaline.
                float multiplier = Mathf.Lerp(1f, 1.15f, self.Adrenaline);
                if (self.grasps[0] != null && self.HeavyCarry(self.grasps[0].grabbed) && !(self.grasps[0].grabbed is Cicada)){
                    multiplier += Mathf.Min(Mathf.Max(0f, self.grasps[0].grabbed.TotalMass - 0.2f) * 1.5f, 1.3f);
                }
                // Any beam-climb jump clears jumpBoost. Only with horizontal input does it replace
                // the jump with fixed velocities scaled by the multiplier: 9 and 8 upward, and 9
                // and 7 toward the facing side. The early return then skips the vanilla jump;
                // every other case goes to orig.
                if (self.animation == Player.AnimationIndex.ClimbOnBeam){
                    self.jumpBoost = 0f;
                    if(self.input[0].x != 0){
                        self.animation = Player.AnimationIndex.None;
                        self.bodyChunks[0].vel.y = 9f * multiplier;
			            self.bodyChunks[1].vel.y = 8f * multiplier;
			            self.bodyChunks[0].vel.x = 9f * self.flipDirection * multiplier;
			            self.bodyChunks[1].vel.x = 7f * self.flipDirection * multiplier;
			            self.room.PlaySound(SoundID.Slugcat_From_Vertical_Pole_Jump, self.mainBodyChunk, false, 0.3f, 1f);
                        return;
                    }
                }
            }
            orig(self);
        }
        private void Player_ctor(On.Player.orig_ctor orig, Player self, AbstractCreature abstractCreature, World world){
            // Runs after orig so the player is fully built; a module is added only once and only
            // for this slugcat.
            orig.Invoke(self, abstractCreature, world);
            if(Plugin.IsMyCat.TryGet(self, out var isnight) && isnight){
                if (!Modules.TryGetValue(self, out _)){
                    Modules.Add(self, new(self));
                }
            }
        }
        /// <summary>
        /// Returns null for any player without a module, including every player that failed the
        /// IsMyCat check in Player_ctor.
        /// </summary>
        public static PlayerModule GetPlayerModule(Player player){
            if (Modules.TryGetValue(player, out PlayerModule module))
                return module;
            return null;
        }
        private void Lizard_Bite(On.Lizard.orig_Bite orig, Lizard self, BodyChunk chunk){
            // The lizard's bite chance is saved and restored after orig, so setting it to 0 only
            // affects this one bite; safari-controlled lizards are left unchanged.
            float oldBiteDamageChance = self.lizardParams.biteDamageChance;
            if (!self.safariControlled){
                // Save the damage multiplier of the lizard because we want to overwrite it to 0 for the player.
                // Otherwise, a Lizard could still damage the player by adding to its damage multipliers at run-time in LizardBiteAttacks
                //对玩家新建一个乘算为0的单项
                if (ModManager.MMF){
                    if (chunk.owner is Player && IsMyCat.TryGet(chunk.owner as Player, out var isnight) && isnight){
                        // The option decides whether this slugcat ignores bite damage; when it is
                        // off, the saved value is written back unchanged.
                        if (option.buffImmuneLizardBiteDamage.Value){
                            self.lizardParams.biteDamageChance = 0f;
                        }
                        else{
                            self.lizardParams.biteDamageChance = oldBiteDamageChance;
                        }
                    }
                }
                else{
                    if (chunk.owner is Player && IsMyCat.TryGet(chunk.owner as Player, out var isnight) && isnight){
                        if (option.buffImmuneLizardBiteDamage.Value){
                            self.lizardParams.biteDamageChance = 0f;
                        }
                        else{
                            self.lizardParams.biteDamageChance = oldBiteDamageChance;
                        }
                    }
                }
            }
            orig(self, chunk);
            self.lizardParams.biteDamageChance = oldBiteDamageChance;
        }
        private void Player_Jump(On.Player.orig_Jump orig, Player self){
            orig(self);
            if (IsMyCat.TryGet(self, out var isnight) && isnight){
                // Runs after orig, so it scales whatever jumpBoost the vanilla jump set; for
                // example, 6 becomes 9.
                self.jumpBoost *= 1.5f;
            }
        }
        private void Lizard_CarryObject(On.Lizard.orig_CarryObject orig, Lizard self, bool eu){
            // A stunned lizard holding this slugcat drops everything and skips its carry logic for
            // that update.
            if(self.grasps[0].grabbed is Player && IsMyCat.TryGet(self.grasps[0].grabbed as Player, out var isnight) && isnight){
                if (self.Stunned){
                    self.LoseAllGrasps();
                    return;
                }
            }
            orig(self, eu);
        }
        private static void Player_UpdateBodyMode(ILContext il)
        {
            // Fixes walking and running speed
            ILCursor c = new(il);
            // Finds the Crawl body-mode check, then the next store of 1.0 into an array element
            // followed by ldarg.0, and inserts code right after it. GotoNext throws if either
            // pattern is not found.
            c.GotoNext(
                i => i.MatchLdsfld<Player.BodyModeIndex>("Crawl"),
                i => i.Match(OpCodes.Call)
            );
            c.GotoNext(MoveType.After,
                i => i.MatchLdcR4(1f),
                i => i.MatchStelemR4(),
                i => i.MatchLdarg(0)
            );

            // Ldarg_0 pushes the player for the delegate, which triples dynamicRunSpeed[0] right
            // after the matched store.
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate<Action<Player>>((self) =>
            {
                if (IsMyCat.TryGet(self, out var isnight) && isnight)
                {
                    self.dynamicRunSpeed[0] *= 3f;
                }
            });
        }
        private void Creature_Violence(On.Creature.orig_Violence orig, Creature self, BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos hitAppendage, Creature.DamageType type, float damage, float stunBonus)
        {
            // Only bites from this slugcat are changed; source is checked for null before its
            // owner is read.
            if (!(source is null) && source.owner is Player && IsMyCat.TryGet(source.owner as Player, out var isnight) && isnight){
                if(type == Creature.DamageType.Bite){
                    if (hitChunk.owner is Creature && (hitChunk.owner as Creature).State != null){
                        // A bite on a creature with a State uses base damage 2. Above 0.4 health
                        // it is multiplied by 1.5 to 2, giving 3 to 4; otherwise 0.2 to 0.5 is
                        // added, giving 2.2 to 2.5.
                        damage = 2f;
                        float health =((hitChunk.owner as Creature).State as HealthState).health;
                        if (health > 0.4f){
                            damage *= Random.Range(1.5f, 2f);
                        }
                        else{
                            damage += Random.Range(0.2f, 0.5f);
                        }
                    }
                    // Red lizards and red centipedes get a fixed stun of 90 and 60, set before
                    // orig applies the bite.
                    if (hitChunk.owner is Lizard){
                        var abs = (hitChunk.owner as Lizard).abstractCreature;
                        //红蜥蜴更疼一点
                        if (abs.creatureTemplate.type == CreatureTemplate.Type.RedLizard){
                            (hitChunk.owner as Lizard).stun = 90;
                        }
                    }
                    if (hitChunk.owner is Centipede){
                        var abs = (hitChunk.owner as Centipede).abstractCreature;
                        //蜈蚣更疼一点
                        if (abs.creatureTemplate.type == CreatureTemplate.Type.RedCentipede){
                            (hitChunk.owner as Centipede).stun = 60;
                        }
                    }
                }
            } 
            orig(self, source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);
        }
        private void Player_CrawlSpeedAdd(On.Player.orig_ctor orig, Player self, AbstractCreature abstractCreature, World world){
            orig.Invoke(self, abstractCreature, world);
            if (IsMyCat.TryGet(self, out var isnight) && isnight){
                // Applied once per constructed player, after orig has set up slugcatStats, raising
                // corridor climb speed by half.
                self.slugcatStats.corridorClimbSpeedFac *= 1.5f;
            }
        }
        private void PlayerGraphics_Hands(On.PlayerGraphics.orig_Update orig, PlayerGraphics self){
            orig(self);
            if (IsMyCat.TryGet(self.player, out var isnight) && isnight){
                var module = Plugin.GetPlayerModule(self.player);
                // direction resets to 1 each graphics update and only follows the sign of velocity
                // x during the first three updates of a shot or slash cooldown (20 down to 18).
                // hand keeps its last value otherwise, and zero horizontal velocity changes
                // neither.
                module.direction = 1;
                if ((module.shootCoolTime <= 20 && module.shootCoolTime >= 18) || (module.slashCoolTime <= 20 && module.slashCoolTime >= 18)){
                    if (self.player.mainBodyChunk.vel.normalized.x > 0){
                        module.direction = 1;
                        module.hand = 1;
                    }
                    if (self.player.mainBodyChunk.vel.normalized.x < 0){
                        module.direction = -1;
                        module.hand = 0;
                    }
                }
                if(module.shootCoolTime > 0){
                    // (3, 2) normalised times 30 is about (25, 17). extend is the cooldown
                    // fraction, so at 20 the hand is at full reach and at 10 halfway, pulling back
                    // to the body as the timer runs out.
                    Vector2 reach = new Vector2(3 * module.direction, 2).normalized;
                    reach *= 30;
                    
                    float extend = Mathf.Clamp01(module.shootCoolTime / 20f);
                    Vector2 origin = self.player.bodyChunks[0].pos;

                    self.hands[module.hand].pos = Vector2.Lerp(origin, origin + reach, extend);
                    self.hands[module.hand].mode = Limb.Mode.HuntAbsolutePosition;
                }
                // The slash pose moves both hands and runs after the shot pose, so it wins when
                // both timers are active.
                if(module.slashCoolTime > 0){
                    Vector2 reach = new Vector2(3 * module.direction, 2).normalized;
                    reach *= 30;
                    float extend = Mathf.Clamp01(module.slashCoolTime / 20f);
                    Vector2 origin = self.player.bodyChunks[0].pos;

                    self.hands[0].pos = Vector2.Lerp(origin, origin + reach, extend);
                    self.hands[0].mode = Limb.Mode.HuntAbsolutePosition;

                    self.hands[1].pos = Vector2.Lerp(origin, origin + reach, extend);
                    self.hands[1].mode = Limb.Mode.HuntAbsolutePosition;
                }
            }
        }

        //免疫刺吸，用作标记以停止吸卡在腿上的
        private void DartMaggot_Update(On.DartMaggot.orig_Update orig, DartMaggot self, bool eu){
            // A dart maggot stuck in this slugcat is freed before its own update runs.
            if (self.mode == DartMaggot.Mode.StuckInChunk && self.stuckInChunk.owner is Player && IsMyCat.TryGet(self.stuckInChunk.owner as Player, out var isnight) && isnight){
                self.stuckInChunk = null;
                self.mode = DartMaggot.Mode.Free;
            }
            orig(self, eu);
        }

        //投矛，没有进行适配
        private void Player_ThrownSpear(On.Player.orig_ThrownSpear orig, Player self, Spear spear)
        {
            spear.throwModeFrames = 18;
            spear.spearDamageBonus = 0.6f + 0.3f * Mathf.Pow(Random.value, 4f);
            spear.firstChunk.vel.x *= 0.77f;
            orig(self, spear);
        }
 
        //以下是猫同体终端保命技能
        private void Player_MaulingUpdate(On.Player.orig_MaulingUpdate orig, Player self, int graspIndex){
            if (IsMyCat.TryGet(self, out var isnight) && isnight){
                var module = Plugin.GetPlayerModule(self);
                // Without a creature in that grasp, the method returns before orig, so the vanilla
                // mauling update is skipped for that grasp.
                if(self.grasps[graspIndex] == null || !(self.grasps[graspIndex].grabbed is Creature)){
                    return;
                }
                //碰到target才开始算timer
                if(self.maulTimer > 15){
                    if(module.maulFoodTime == 0){
                        module.maulFoodTime = 20;
                        self.AddQuarterFood();
                    }
                }
                if (module.maulFoodTime != 0)
                    module.maulFoodTime--;
            }
            orig(self, graspIndex);
        }

        //下面代码不让自己能抓矛杆
        public bool Player_CanIPickThisUp(On.Player.orig_CanIPickThisUp orig, Player self, PhysicalObject obj){
            if (IsMyCat.TryGet(self, out var isnight) && isnight){
                // Spears and rocks can never be picked up by this slugcat; every other object uses
                // the vanilla rule.
                if (obj is Spear || obj is Rock){
                    return false;
                }
            }
            return orig(self, obj);
        }
    private void Player_ReduceFood(On.Player.orig_Update orig, Player self, bool eu){
        if(Plugin.IsMyCat.TryGet(self, out var isnight) && isnight){
            var module = Plugin.GetPlayerModule(self);
            // With the option on, one pip is taken every 1000 updates while at least one pip is
            // stored, since the timer is set to 1000 and decremented in the same update. With it
            // off, the timer stays 0 and nothing is taken.
            if (module.reduceFoodTime == 0 && self.FoodInStomach >= 1){
                if (option.debuffLostFood.Value){
                    module.reduceFoodTime = 1000;
                    self.SubtractFood(1);
                }
            }
            if (module.reduceFoodTime != 0)
                module.reduceFoodTime--;
        }
        orig(self, eu);
    }
}
