/*
 * Gives players for whom Plugin.IsMyCat is true three skills: a dash, a short melee hit that
 * follows the dash, and a three-needle spread shot. Each skill is a Player.Update hook that runs
 * its logic and then calls orig. All state lives in the PlayerModule from Plugin.GetPlayerModule,
 * as countdown timers decremented once per update. The dash and the hit share slashCoolTime: the
 * dash sets it to 20, and the hit is only checked while it is between 6 and 19. Needles need
 * module.canShoot, which the throw check sets only while both grasps are empty.
 */
using BepInEx;
using RWCustom;
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using MonoMod.Cil;
using SlugBase;
using Color = UnityEngine.Color;
using Nightmare.Abilities;

namespace Nightmare;

 class PlayerSkills {
    private static float minSpeed = 0.5f; // 这是一个常数，决定了针的最小速度。
    private static float maxSpeed = 0.8f; // 这是一个常数，决定了针的最大速度。
    // 定义一个方法Rotate，这个方法的主要目的是将一个给定的向量旋转指定的度数。这个方法使用了矩阵的旋转公式来实现旋转效果。
    internal static Vector2 Rotate(Vector2 vector, float degrees) {
        //度数转为弧度：这是因为在数学中，三角函数（如sin和cos）通常使用弧度作为参数
        float radians = degrees * Mathf.Deg2Rad;
        //计算弧度的cos值和sin值
        float cosineRotation = Mathf.Cos(radians);
        // Example: rotating (1, 0) by 90 degrees gives cos 0 and sin 1, so the result is (0, 1);
        // positive degrees turn counterclockwise.
        float sineRotation = Mathf.Sin(radians);
        //通过矩阵乘法来实现旋转
        return new Vector2(vector.x * cosineRotation - vector.y * sineRotation, vector.x * sineRotation + vector.y * cosineRotation);
    }
    public static void Hook(){
        On.Player.Update += Player_ShootingNeedles;
        On.Player.Update += Player_ThrowDetect;
        On.Player.Update += Player_Slash;
        On.Player.Update += Player_SlashDetect;
    }
    public static event Action<Player> OnSlash;
    private static void Player_Slash(On.Player.orig_Update orig, Player self, bool eu){
        if (Plugin.IsMyCat.TryGet(self, out var isnight) && isnight){
            var module = Plugin.GetPlayerModule(self);
            // Triggers on jump while holding down, or on jump without pickup while clinging to a
            // back wall once hasClimbTime is above 5, and only after the cooldown has run out.
            if (module.slashCoolTime == 0 && 
                ((self.input[0].jmp && self.input[0].y < 0) || (!self.input[0].pckp && module.hasClimbTime > 5 && self.input[0].jmp && self.bodyMode == NightmareModEnum.PlayerBodyModeIndex.ClimbBackWall)) )
            {
                OnSlash?.Invoke(self);
                module.slashCoolTime = 20;
                // The boost follows the current velocity, not the input, so a player at rest gets
                // a zero vector and no push; otherwise the head chunk gains 15 and the lower chunk
                // 9 units of speed.
                Vector2 dir = self.mainBodyChunk.vel.normalized;
                self.bodyChunks[0].vel += dir * 30f * 0.5f;
                self.bodyChunks[1].vel += dir * 30f * 0.3f;
                for (int i = 0; i < 10; i++)
                {
                    Vector2 d = Custom.RNV();
                    self.room.AddObject(new Spark(self.firstChunk.pos + d * 10f, d * Mathf.Lerp(4f, 30f, Random.value), Color.red, null, 8, 24));
                }
                self.animation = Player.AnimationIndex.RocketJump;
                self.room.PlaySound(SoundID.Slugcat_Rocket_Jump, self.mainBodyChunk);
            }
            // Also counts down on the dash update itself, so the value is 19 after a dash and the
            // next dash is possible 20 updates later.
            if (module.slashCoolTime != 0)
                module.slashCoolTime--;
        }
        orig(self, eu);
    }
    private static void Player_SlashDetect(On.Player.orig_Update orig, Player self, bool eu){
        if (Plugin.IsMyCat.TryGet(self, out var isnight) && isnight){
            var module = Plugin.GetPlayerModule(self);
            // Hits are only looked for while slashCoolTime is 6 to 19, a window of 14 updates
            // after a dash, and not while slashAttackTime from an earlier hit is still counting.
            if (module.slashCoolTime < 20 && module.slashCoolTime > 5 && module.slashAttackTime == 0){
                Vector2 pos = self.mainBodyChunk.pos;
                // The hit point sits 25 units ahead in the facing direction, and any body chunk
                // within 25 units of it counts.
                pos.x += self.flipDirection * 25f;
                foreach(var abscr in self.room.abstractRoom.creatures){
                    if (abscr.realizedCreature is null || abscr.realizedCreature is Player || abscr.realizedCreature.dead) continue;
                    var c = abscr.realizedCreature;
                    foreach(var chunk in c.bodyChunks){
                        if (Custom.DistLess(pos, chunk.pos, 25f)){
                            // Only the first chunk found is hit; slashAttackTime of 40 then blocks
                            // further hits for longer than the rest of the 14-update window.
                            module.slashAttackTime = 40;
                            // crit only changes how fast the spray particles fly, not the damage.
                            bool crit = Random.value < 0.2f;
                            c.stun = 60;
                            Vector2 dir = new(self.flipDirection * 10, Random.Range(-3f, 3f));
                            c.Violence(self.mainBodyChunk, dir, chunk, null, Creature.DamageType.Stab, 0.1f, 0f);
                            for (int j = 0; j < 5; j++)
                            {
                                self.room.AddObject(new WaterDrip(Vector2.Lerp(self.mainBodyChunk.pos, c.mainBodyChunk.pos, Random.value), Custom.RNV() * Random.value * (crit ? 24f : 14f), false));
                            }
                            self.room.PlaySound(SoundID.Drop_Bug_Grab_Creature, self.mainBodyChunk);
                            // Returns early, so the hit update skips the slashAttackTime countdown
                            // below while still updating the player once.
                            orig(self, eu);
                            return;
                        }
                    }
                }
            }
            if (module.slashAttackTime != 0)
                module.slashAttackTime--;
        }
        orig(self, eu);
    }

    private static void Player_ThrowDetect(On.Player.orig_Update orig, Player self, bool eu){
        if (Plugin.IsMyCat.TryGet(self, out var isnight) && isnight){
            var module = Plugin.GetPlayerModule(self);
            if ((self.grasps[0] is null || self.grasps[0].grabbed is null) && 
                (self.grasps[1] is null || self.grasps[1].grabbed is null)
            ){
                // The timer is armed only when it is 0 on an empty-handed update: it is set to 50
                // and canShoot turns on. While holding something, the timer is frozen, so after
                // letting go canShoot stays off until the leftover time counts down to 0.
                if (module.throwCoolTime == 0){
                    module.throwCoolTime = 50;
                    module.canShoot = true;
                }
                if (module.throwCoolTime != 0)
                    module.throwCoolTime--;
            }
            else{
                module.canShoot = false;
            }
        }
        orig(self, eu);
    }
    //射针
    private static void Player_ShootingNeedles(On.Player.orig_Update orig, Player self, bool eu)
    {
        if (Plugin.IsMyCat.TryGet(self, out var isnight) && isnight)
        {
            var module = Plugin.GetPlayerModule(self);

            if (module.shootCoolTime == 0)
            {
                if(self.input[0].thrw && self.input[0].AnyDirectionalInput && module.canShoot){
                    module.shootCoolTime = 20;
                    
                    Vector2 dir = new Vector2(self.input[0].x, self.input[0].y).normalized;
                    for (int j = 0; j < 3; j++){
                        Vector2 v;
                        // Speed grows with food: 0 pips gives 0.5, 3 pips gives 0.65, and 6 or
                        // more gives 0.8, because Lerp clamps its factor to 1.
                        float speed = Mathf.Lerp(minSpeed, maxSpeed, self.FoodInStomach / 6f);

                        v = dir.normalized * speed;


                        //prefer way
                        Vector2 vector = self.mainBodyChunk.pos;
                        float detectRange = 25f; // 这可以是任何你想检测的距离
                        float detectAngle = 22.5f; // 这可以是任何你想检测的角度
                        Creature nearestCreature = null;
                        float nearestDistance = float.MaxValue;
                        // Repeated for each needle, this finds the closest creature within 25
                        // units whose direction lies within 22.5 degrees of the input direction;
                        // dead creatures are not excluded here.
                        foreach (var c in self.room.abstractRoom.creatures)
                        {
                            if (c == self.abstractCreature || c.realizedCreature == null || c.realizedCreature is Player)
                            {
                                continue;
                            }

                            var creature = c.realizedCreature;

                            Vector2 directionToCreature = Custom.DirVec(vector, creature.mainBodyChunk.pos);
                            float angle = Custom.VecToDeg(directionToCreature);
                            float distance = Custom.Dist(vector, creature.mainBodyChunk.pos);

                            float playerAngle = Custom.VecToDeg(new Vector2(self.input[0].x, self.input[0].y).normalized);

                            if (Mathf.Abs(Mathf.DeltaAngle(playerAngle, angle)) <= detectAngle && distance < detectRange && distance < nearestDistance)
                            {
                                nearestDistance = distance;
                                nearestCreature = creature;
                            }
                        }

                        if (nearestCreature != null)
                        {
                            // 如果找到了最近的生物，设置发射方向为该生物
                            v = Custom.DirVec(vector, nearestCreature.mainBodyChunk.pos).normalized * speed;
                        }


                        AbstractPhysicalObject u = new(self.room.world, MyNeedles.MyNeedlesType, null, self.abstractCreature.pos, self.room.game.GetNewID());
                        u.RealizeInRoom();
                        // The rotation comes after aiming, so the needles leave at 0, -10 and +10
                        // degrees from the chosen line, all at the same speed.
                        if (j == 1) { // 如果当前索引是1（也就是发射第2根针），那么向量会被旋转-10度（顺时针旋转10度）
                            v = Rotate(v, -10);
                            v = v.normalized * speed;
                        }
                        else if (j == 2) { // 如果当前索引是2（也就是发射第3根针），那么向量会被旋转10度（逆时针旋转10度）
                            v = Rotate(v, 10);
                            v = v.normalized * speed;
                        }
                        (u.realizedObject as MyNeedles).Shoot(self.mainBodyChunk.pos, v, self); // 最后，这段代码发射一根针，并从玩家的位置向被旋转后的向量方向发射出去。

                        // Each needle nudges the head chunk 8 units opposite the input, 24 units
                        // per volley.
                        self.bodyChunks[0].pos += -dir.normalized * 8;
                    }
                    self.room.PlaySound(SoundID.Big_Spider_Spit, self.mainBodyChunk);
                }
            }
            // Also counts down on the firing update, so the value is 19 after a shot; Plugin's
            // hand pose reads this timer.
            if (module.shootCoolTime != 0)
                module.shootCoolTime--;
        }
        orig(self, eu);
    }
}
