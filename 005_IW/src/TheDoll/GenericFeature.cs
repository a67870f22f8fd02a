/*
 * Gives the IW slugcat its gameplay traits through game hooks that Hook registers. A shield stored
 * in each player's module absorbs violence and deflects spears while its duration is positive.
 * Swallowed objects turn into food, breath never runs out, and Miros birds and Miros vultures
 * ignore the player. Most handlers look the player up in Plugin.IWmodule and act only when _IsIW
 * is set, writing the result into the shared iWModule field, while a few check slugcatStats.name
 * instead. Foodpoint, warned and durationHUD live on this one instance, so every player it hooks
 * shares them.
 */
using UnityEngine;
using RWCustom;
using System.Runtime.CompilerServices;



namespace TheDoll;

public class GenericFeature
{
    /// <summary>
    /// Shared output slot for the TryGetValue lookups in the hooks. Each lookup overwrites it, so
    /// read it only right after the handler's own lookup.
    /// </summary>
    public IWModule? iWModule;
    /// <summary>
    /// Fractional food carried between meals. Each small item adds 0.125, and a quarter pip is paid
    /// out once the total reaches 0.25.
    /// </summary>
    public float Foodpoint;
    /// <summary>
    /// Set after the SB_L01 warning is shown. Nothing in this class clears it, so the dialog
    /// appears once for this instance.
    /// </summary>
    public bool warned;
    /// <summary>
    /// The only duration meter this class keeps. HUD_InitSinglePlayerHud replaces it and HUD_Update
    /// advances it.
    /// </summary>
    public IW.DurationHUD durationHUD;

    public GenericFeature() { }
    /// <summary>
    /// Subscribes every handler. Call it once, because a second call would subscribe each handler
    /// again and run it twice per event.
    /// </summary>
    public void Hook()
    {
        On.Spear.HitSomething += Spear_HitSomething;
        On.DartMaggot.Update += DartMaggot_Update;
        On.Creature.Violence += Creature_Violence;

        //Visual effects
        On.HUD.HUD.InitSinglePlayerHud += HUD_InitSinglePlayerHud;
        On.HUD.HUD.Update += HUD_Update;

        //player function
        On.Player.Update += Food_Update;
        On.Player.Update += Travel_Update;
        On.Player.UpdateMSC += Player_UpdateMSC;
        On.Player.DeathByBiteMultiplier += Player_DeathByBiteMultiplier;

        //AI
        On.MirosBirdAI.IUseARelationshipTracker_UpdateDynamicRelationship += MirosBirdAI_IUseARelationshipTracker_UpdateDynamicRelationship;
        On.VultureAI.IUseARelationshipTracker_UpdateDynamicRelationship += VultureAI_IUseARelationshipTracker_UpdateDynamicRelationship;
    }

    /// <summary>
    /// Runs the base HUD update first, then advances the duration meter if one has been created.
    /// </summary>
    void HUD_Update(On.HUD.HUD.orig_Update orig, global::HUD.HUD self)
    {
        orig(self);
        if (((self != null) && (durationHUD != null)))
        {
            this.durationHUD.Update();
        }
    }

    void HUD_InitSinglePlayerHud(On.HUD.HUD.orig_InitSinglePlayerHud orig, global::HUD.HUD self, RoomCamera cam)
    {

        // Returns before orig when the HUD has no owner or the camera has no room, so no HUD parts
        // are built in that case.
        if (self == null || self.owner == null || cam == null || cam.room == null) return;
        orig(self, cam);
        if (((self.owner is Player) && ((self.owner as Player).room != null)))
        {
            if (Plugin.IWmodule.TryGetValue(self.owner as Player, out iWModule) && iWModule._IsIW)
            {
                // The previous meter is cleared and flagged for deletion before the new one is
                // made, so a rebuilt HUD never carries two meters.
                if ((durationHUD != null))
                {
                    durationHUD.ClearSprites();
                    durationHUD.slatedForDeletion = true;
                    durationHUD = null;
                }
                durationHUD = new IW.DurationHUD(self, iWModule);
                self.AddPart(durationHUD);
            }
        }
    }

    /// <summary>
    /// Takes over the MoreSlugcats update for IW players, but only when every condition below
    /// holds. The game must be a story session with a robot owed (hasRobo for a player-controlled
    /// slugcat, Drone for an NPC) and no live robot. In co-op, the player must also be the first
    /// alive player.
    /// </summary>
    void Player_UpdateMSC(On.Player.orig_UpdateMSC orig, Player self)
    {
        // Fetched up front for the co-op condition, which needs the first alive player to be this
        // one.
        AbstractCreature firstAlivePlayer3 = self.room?.game.FirstAlivePlayer;
        if (self.room != null && self.room.game.session is StoryGameSession && (self.AI == null && (self.room.game.session as StoryGameSession).saveState.hasRobo || self.AI != null && (self.playerState as MoreSlugcats.PlayerNPCState).Drone) && (self.myRobot == null || self.myRobot.slatedForDeletetion) && (!ModManager.CoopAvailable || (firstAlivePlayer3 != null && firstAlivePlayer3.realizedCreature != null && firstAlivePlayer3.realizedCreature == self)))
        {
            // For IW, orig is not called on this path, so only the steps below run. Every other
            // player, and every case failing the condition above, goes to orig.
            if (Plugin.IWmodule.TryGetValue(self, out iWModule) && iWModule._IsIW)
            {
                self.TongueUpdate();
                if (self.AI == null)
                {
                    // Debug input is read only for player-controlled slugcats, where AI is null.
                    self.ProcessDebugInputs();
                }
                if (self.inVoidSea)
                {
                    // In the void sea every held object is released.
                    for (int i = 0; i < self.grasps.Length; i++)
                    {
                        if (self.grasps[i] != null && self.grasps[i].grabbed != null)
                        {
                            self.ReleaseGrasp(i);
                        }
                    }
                    // Each particle starts at one of the two body chunks, picked with a 50/50
                    // chance.
                    Vector2 particlePos = self.bodyChunks[0].pos;
                    if (Random.value < 0.5f)
                    {
                        particlePos = self.bodyChunks[1].pos;
                    }
                    // The particle chance per tick is twice the dissolve level. For example,
                    // dissolved 0.25 gives a 50% chance, and from 0.5 up a particle spawns every
                    // tick.
                    if (self.dissolved > 0f && Random.value < self.dissolved * 2f)
                    {
                        self.room.AddObject(new MoreSlugcats.VoidParticle(particlePos + RWCustom.Custom.RNV() * 12f, RWCustom.Custom.DegToVec(RWCustom.Custom.AimFromOneVectorToAnother(self.bodyChunks[0].pos, self.bodyChunks[1].pos) + Random.Range(-5, 5)) * Random.Range(0.25f, 3f), Random.Range(20f, 80f)));
                    }
                }
                self.ProcessChatLog();
                if (self.AI == null)
                {
                    if (self.room != null && self.room.roomSettings.GetEffect(RoomSettings.RoomEffect.Type.ElectricDeath) != null && self.room.game.manager.musicPlayer != null)
                    {
                        // In MS, LM or DM rooms with the ElectricDeath effect, the siren is
                        // requested during the last 2000 ticks of the rain cycle.
                        if ((self.room.world.name == "MS" || self.room.world.name == "LM" || self.room.world.name == "DM") && self.room.world.rainCycle.timer > self.room.world.rainCycle.cycleLength - 2000)
                        {
                            self.room.game.manager.musicPlayer.RequestMSSirenSong();
                        }
                        // The volume is set to 0.35 only while the siren song has none, so a
                        // volume set elsewhere is kept.
                        if (self.room.game.manager.musicPlayer.song != null && self.room.game.manager.musicPlayer.song is MoreSlugcats.MSSirenSong && !(self.room.game.manager.musicPlayer.song as MoreSlugcats.MSSirenSong).setVolume.HasValue)
                        {
                            (self.room.game.manager.musicPlayer.song as MoreSlugcats.MSSirenSong).setVolume = new float?(0.35f);
                        }
                    }
                    // The cloak flag is cleared once the game reports that Moon has the robe.
                    if ((self.room != null) && self.room.game.IsStorySession && self.room.game.GetStorySession.saveState.wearingCloak && self.room.game.MoonHasRobe())
                    {
                        self.room.game.GetStorySession.saveState.wearingCloak = false;
                    }
                }
            } else { orig(self); }
        }else orig(self);

    }

    /// <summary>
    /// Shields IW slugcats while the module's duration is positive: the hit still pushes and stuns,
    /// and its scaled damage both lowers health and drains duration. With no module or no duration
    /// left, or for any other creature, orig handles the hit.
    /// </summary>
    void Creature_Violence(On.Creature.orig_Violence orig, Creature self, BodyChunk? source, Vector2? directionAndMomentum, BodyChunk? hitChunk, PhysicalObject.Appendage.Pos? hitAppendage, Creature.DamageType type, float damage, float stunBonus)
    {
        if ((self != null) && (self is Player) && ((self as Player).slugcatStats.name == Plugin.IWName))
        {
            IWModule? iWModule;
            // Without a module or with no shield left, orig applies the damage on its own.
            if (!Plugin.IWmodule.TryGetValue(self as Player, out iWModule) || iWModule.duration <= 0)
            {
                orig(self, source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);
                return;
            }
            // Kill credit goes to the creature that owns the hitting chunk, if there is one.
            if (source != null && source.owner is Creature)
            {
                self.SetKillTag((source.owner as Creature).abstractCreature);
            }
            
            if (directionAndMomentum != null)
            {
                if (hitChunk != null)
                {
                    // Knockback velocity is capped at 10. For example, momentum 30 on a chunk of
                    // mass 1 adds only 10.
                    hitChunk.vel += Vector2.ClampMagnitude(directionAndMomentum.Value / hitChunk.mass, 10f);
                }
                else if (hitAppendage != null && self is PhysicalObject.IHaveAppendages)
                {
                    (self as PhysicalObject.IHaveAppendages).ApplyForceOnAppendage(hitAppendage, directionAndMomentum.Value);
                }
            }
            // Base scaling divides by the template's resistances. With MoreSlugcats on, the IW
            // branch further down replaces scaledDamage entirely.
            float scaledDamage = damage / self.Template.baseDamageResistance;
            // Stun grows by 30 per point of damage plus the bonus. At damage 1, no bonus,
            // resistance 1 and health 1, the factor below is 1.5, giving 45 ticks.
            float scaledStun = (damage * 30f + stunBonus) / self.Template.baseStunResistance;
            if (self.State is HealthState)
            {
                // InverseLerp(0.5, 0, health) is 0 at health 0.5 or above and 1 at health 0. A
                // badly hurt creature therefore gets up to 1.0 extra stun factor, at random.
                scaledStun *= 1.5f + Mathf.InverseLerp(0.5f, 0f, (self.State as HealthState).health) * Random.value;
            }
            // Index -1 means the type has no resistance row. Otherwise each column divides only
            // when it is positive, which avoids dividing by zero.
            if (type.Index != -1)
            {
                if (self.Template.damageRestistances[type.Index, 0] > 0f)
                {
                    scaledDamage /= self.Template.damageRestistances[type.Index, 0];
                }
                if (self.Template.damageRestistances[type.Index, 1] > 0f)
                {
                    scaledStun /= self.Template.damageRestistances[type.Index, 1];
                }
            }
            if (ModManager.MSC)
            {
                if (self.room != null && self.room.world.game.IsArenaSession && self.room.world.game.GetArenaGameSession.chMeta != null && self.room.world.game.GetArenaGameSession.chMeta.resistMultiplier > 0f && self is not Player)
                {
                    scaledDamage /= self.room.world.game.GetArenaGameSession.chMeta.resistMultiplier;
                }
                
                if (self.room != null && self.room.world.game.IsArenaSession && self.room.world.game.GetArenaGameSession.chMeta != null && self.room.world.game.GetArenaGameSession.chMeta.invincibleCreatures && self is not Player)
                {
                    scaledDamage = 0f;
                }
                // Under MoreSlugcats, IW damage is replaced outright: water does none, explosions
                // do damage/5 and everything else damage/10, each multiplied by
                // baseDamageResistance. For example, an explosion of 2 with resistance 1 gives
                // 0.4, which drains 4 duration.
                if (self.room != null && (self is Player) && ((self as Player).slugcatStats.name == Plugin.IWName))
                {
                    if (type == Creature.DamageType.Water) scaledDamage = 0;
                    else if (type == Creature.DamageType.Explosion) scaledDamage = damage / 5f * self.Template.baseDamageResistance;
                    else scaledDamage = damage / 10f * self.Template.baseDamageResistance;

                }
                // stunDamageType is set only around the Stun call and reset to None right after
                // it.
                self.stunDamageType = type;
            }
            self.Stun((int)scaledStun);
            // The shield loses ten units per point of scaled damage; with damage 1 from a
            // non-explosive hit, 1 unit.
            iWModule.duration -= 10 * scaledDamage;
            if (ModManager.MSC)
            {
                self.stunDamageType = MoreSlugcats.MoreSlugcatsEnums.DamageType.None;
            }
            // Health falls by the scaled damage. Quick-death templates then die at random once
            // health is below zero, and always once it is below -1.
            if (self.State is HealthState)
            {
                (self.State as HealthState).health -= scaledDamage;
                if (self.Template.quickDeath && ((Random.value < -(self.State as HealthState).health || (self.State as HealthState).health < -1f) || ((self.State as HealthState).health < 0f && Random.value < 0.33f)))
                {
                    self.Die();
                }
            }
            // A single hit at or above the template's instant-death limit kills even while
            // duration remains.
            if (scaledDamage >= self.Template.instantDeathDamageLimit)
            {
                self.Die();
            }
        }else orig(self, source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);
    }

    /// <summary>
    /// IW slugcats, matched by name whether or not a module exists, get a bite multiplier of 0.
    /// Everyone else gets orig's value.
    /// </summary>
    float Player_DeathByBiteMultiplier(On.Player.orig_DeathByBiteMultiplier orig, Player self)
    {
        if (self.slugcatStats.name == Plugin.IWName) 
        {
            return 0;
        }
        return orig(self);
    }

    public void DartMaggot_Update(On.DartMaggot.orig_Update orig, DartMaggot self, bool eu)
    {
        orig(self, eu);
        // On each tick a dart maggot is stuck in an IW slugcat, the player's stun and
        // slow-movement stun are zeroed after orig's update.
        if (self.mode == DartMaggot.Mode.StuckInChunk && self.stuckInChunk.owner != null)
        {
            if (self.stuckInChunk.owner is Player && (self.stuckInChunk.owner as Player).slugcatStats.name == Plugin.IWName)
            {
                (self.stuckInChunk.owner as Player).slowMovementStun = 0;
                (self.stuckInChunk.owner as Player).stun = 0;
            }
        }
    }

    /// <summary>
    /// After the base update, converts a swallowed object into food and empties the stomach. Only
    /// the first matching branch runs.
    /// </summary>
    void Food_Update(On.Player.orig_Update orig, Player self, bool eu)
    {
        orig(self, eu);
        if (Plugin.IWmodule.TryGetValue(self, out iWModule) && iWModule._IsIW)
        {
            // Any mushroom effect is cancelled on every tick.
            if (self.mushroomCounter > 0)
            {
                self.mushroomCounter = 0;
            }

            if (self.objectInStomach != null)
            {
                // A rock gives 1 pip, a scavenger bomb 1.5, a singularity bomb 10, a firecracker
                // plant, water nut or overseer carcass half a pip, and a hazer a quarter.
                if (self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.Rock)
                {
                    self.AddFood(1);
                    self.objectInStomach = null;
                }
                else if (self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.Creature && (self.objectInStomach as AbstractCreature).creatureTemplate.type == CreatureTemplate.Type.Hazer)
                {
                    self.AddQuarterFood();
                    self.objectInStomach = null;
                }
                else if (self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.ScavengerBomb)
                {
                    self.AddFood(1);
                    self.AddQuarterFood();
                    self.AddQuarterFood();
                    self.objectInStomach = null;
                }
                else if (self.objectInStomach.type == MoreSlugcats.MoreSlugcatsEnums.AbstractObjectType.SingularityBomb)
                {
                    self.AddFood(10);
                    self.objectInStomach = null;
                }
                else if (self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.FirecrackerPlant)
                {
                    self.AddQuarterFood();
                    self.AddQuarterFood();
                    self.objectInStomach = null;
                }
                else if (self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.WaterNut)
                {
                    self.AddQuarterFood();
                    self.AddQuarterFood();
                    self.objectInStomach = null;
                }
                else if (self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.OverseerCarcass || (self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.Creature && (self.objectInStomach as AbstractCreature).creatureTemplate.type == CreatureTemplate.Type.Hazer))
                {
                    self.AddQuarterFood();
                    self.AddQuarterFood();
                    self.objectInStomach = null;
                }
                else if (self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.OverseerCarcass && (self.objectInStomach as OverseerCarcass.AbstractOverseerCarcass).InspectorMode)
                {
                    self.AddFood(2);
                    self.objectInStomach = null;
                }
                else if (self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.PuffBall || self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.FlyLure || self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.FlareBomb || self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.Lantern || self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.SSOracleSwarmer || self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.SLOracleSwarmer || self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.BubbleGrass)
                {
                    // Small items give an eighth each, which Foodpoint banks until a quarter pip
                    // is due.
                    Foodpoint += 0.125f;
                    self.objectInStomach = null;
                }
                // Checked only on a tick that had a stomach object. For example, two eighths make
                // 0.25, which pays one quarter pip and leaves 0.
                if (Foodpoint >= 0.25)
                {
                    Foodpoint -= 0.25f;
                    self.AddQuarterFood();
                }
            }
        }
    }

    /// <summary>
    /// After the base update, applies IW's world rules: the robot flag in non-arena games, the
    /// SB_L01 guard, full lungs and walking sparks.
    /// </summary>
    void Travel_Update(On.Player.orig_Update orig, Player self, bool eu)
    {
        orig(self, eu);

        if (Plugin.IWmodule.TryGetValue(self, out iWModule) && iWModule._IsIW)
        {
            if (self.room == null) return;
            // Only non-arena sessions reach GetStorySession here.
            if (!self.room.game.IsArenaSession)
            {
                // hasRobo is forced on, so the saveState check in Player_UpdateMSC holds for IW.
                if (self.room != null && !self.room.game.GetStorySession.saveState.hasRobo)
                {
                    self.room.game.GetStorySession.saveState.hasRobo = true;
                }
                // In room SB_L01 a warning dialog is shown once. After that, being submerged there
                // kills the player with a burn sound.
                if ((self.room != null) && self.room.game.IsStorySession && self.room.abstractRoom.name == "SB_L01")
                {
                    if (!warned)
                    {
                        HUD.DialogBox dialogBox = self.room.game.cameras[0].hud.InitDialogBox();
                        dialogBox.NewMessage(self.room.game.rainWorld.inGameTranslator.Translate(". . ."), 0);
                        dialogBox.NewMessage(self.room.game.rainWorld.inGameTranslator.Translate("Better turn back. I don't think void sea would bless redemption on this soulless vessel... <LINE>and I still have works to complete."), 40);
                        warned = true;
                    }
                    if ((self.submerged) && (!self.dead))
                    {
                        self.Die();
                        self.room.PlaySound(SoundID.Firecracker_Burn, self.mainBodyChunk);
                    }
                }
            }
            

            // Air is refilled on every tick, so IW never runs out of breath.
            if (self.airInLungs < 1f)
            {
                self.airInLungs = 1f;
            }
            // While standing with horizontal input, each tick has an 80% chance of a spark at the
            // feet and a 40% chance of a piston sound.
            if (self.bodyMode == Player.BodyModeIndex.Stand && self.input[0].x != 0)
            {
                if (Random.value < 0.8)
                {
                    self.room.AddObject(new Spark(self.bodyChunks[1].pos - new Vector2(0, 15), RWCustom.Custom.RNV(), Color.white, null, 8, 11));
                }
                if (Random.value < 0.4)
                {
                    self.room.PlaySound(SoundID.Miros_Piston_Ground_Impact, self.mainBodyChunk.pos , 0.3f, 1);
                }
            }
        }
        
    }

    /// <summary>
    /// A spear hitting an IW player with duration left goes to DeflectSpear, and its result is
    /// returned in place of orig's. Every other hit goes to orig.
    /// </summary>
    bool Spear_HitSomething(On.Spear.orig_HitSomething orig, Spear self, SharedPhysics.CollisionResult result, bool eu)
    {
        // This path requires MoreSlugcats; without it, IW players are hit the normal way.
        if ((result.obj is Creature) && ModManager.MSC && (result.obj is Player))
        {
            if(Plugin.IWmodule.TryGetValue(result.obj as Player, out iWModule) && iWModule._IsIW)
            {
                Debug.Log($"[The Seeker]Current duration:{iWModule.duration}");
                if (iWModule.duration > 0)
                {
                    return iWModule.DeflectSpear(self);
                }
                else return orig(self, result, eu);
            }else return orig(self, result, eu);
        }
        return orig(self, result, eu);
    }

    /// <summary>
    /// Miros birds ignore IW slugcats. For every other target the current relationship is returned
    /// unchanged, and orig is not called.
    /// </summary>
    CreatureTemplate.Relationship MirosBirdAI_IUseARelationshipTracker_UpdateDynamicRelationship(On.MirosBirdAI.orig_IUseARelationshipTracker_UpdateDynamicRelationship orig, MirosBirdAI self, RelationshipTracker.DynamicRelationship dRelation)
    {
        if (dRelation.trackerRep.representedCreature.creatureTemplate.type == CreatureTemplate.Type.Slugcat)
        {
            if ((dRelation.trackerRep.representedCreature.realizedCreature is Player) && (dRelation.trackerRep.representedCreature.realizedCreature as Player).slugcatStats.name == Plugin.IWName)
            {
                return new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0);
            }
            else
            {
                return dRelation.currentRelationship;
            }
        } else return dRelation.currentRelationship;
    }

    /// <summary>
    /// Applies only to Miros vultures: IW slugcats are ignored and other slugcats are eaten at
    /// intensity 1. Every other case defers to orig.
    /// </summary>
    CreatureTemplate.Relationship VultureAI_IUseARelationshipTracker_UpdateDynamicRelationship(On.VultureAI.orig_IUseARelationshipTracker_UpdateDynamicRelationship orig, VultureAI self, RelationshipTracker.DynamicRelationship dRelation)
    {
        if (self.IsMiros && dRelation.trackerRep.representedCreature.creatureTemplate.type == CreatureTemplate.Type.Slugcat)
        {
            if (dRelation.trackerRep.representedCreature.realizedCreature is Player && (dRelation.trackerRep.representedCreature.realizedCreature as Player).slugcatStats.name == Plugin.IWName)
            {
                return new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0);
            }
            else return new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Eats, 1);
        } else return orig(self, dRelation);
    }
}
