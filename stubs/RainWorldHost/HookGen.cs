// Stand-in for the MonoMod HookGen assembly (the On.* namespace): each hook is an event; when the host runs the
// hooked method, the handlers run as a chain, the last one added outermost, each handed the next as orig and
// the host's own body innermost.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using UnityEngine;

internal static class HookGen
{
    /// <summary>
    /// Keyed by the event's current delegate. Each += or -= yields a new multicast delegate, so any
    /// change of subscribers misses the cache and rebuilds the chain. Being weak, the table lets
    /// dropped delegates be collected.
    /// </summary>
    private static readonly ConditionalWeakTable<Delegate, Tuple<Delegate, Delegate>> chains = new ConditionalWeakTable<Delegate, Tuple<Delegate, Delegate>>();

    /// <summary>
    /// Unlike MonoMod, which patches the hooked method itself when a handler is added, this stub
    /// builds the chain only when a host method calls its Wrap method. A handler therefore runs
    /// only for stub methods that route their body through Wrap. With handlers A then B added,
    /// calling the result runs B, whose orig runs A, whose orig is the host body.
    /// </summary>
    internal static T Chain<T>(Delegate hooks, T original) where T : Delegate
    {
        // With no handlers the host body is returned unwrapped.
        if (hooks == null) return original;
        // A cached chain is reused only if it was built for the same original delegate, so a
        // different host lambda rebuilds it.
        if (chains.TryGetValue(hooks, out var cached) && cached.Item1 == (Delegate)original) return (T)cached.Item2;
        ParameterExpression[] ps = typeof(T).GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
        T next = original;
        // Each handler wraps the previous result in a compiled lambda with the delegate's own
        // parameters, passing that result as orig followed by those parameters.
        foreach (Delegate hook in hooks.GetInvocationList())
            next = Expression.Lambda<T>(Expression.Invoke(Expression.Constant(hook), new Expression[] { Expression.Constant(next) }.Concat(ps)), ps).Compile();
        // Remove comes first because ConditionalWeakTable.Add throws when the key is already
        // present.
        chains.Remove(hooks);
        chains.Add(hooks, Tuple.Create((Delegate)original, (Delegate)next));
        return next;
    }
}

namespace On
{
    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit;
        internal static orig_OnModsInit Wrap_OnModsInit(orig_OnModsInit o) => HookGen.Chain(OnModsInit, o);

        public delegate void orig_OnModsDisabled(global::RainWorld self, global::ModManager.Mod[] newlyDisabledMods);
        public delegate void hook_OnModsDisabled(orig_OnModsDisabled orig, global::RainWorld self, global::ModManager.Mod[] newlyDisabledMods);
        public static event hook_OnModsDisabled OnModsDisabled;
        internal static orig_OnModsDisabled Wrap_OnModsDisabled(orig_OnModsDisabled o) => HookGen.Chain(OnModsDisabled, o);
    }

    public static class Player
    {
        public delegate void orig_ctor(global::Player self, global::AbstractCreature abstractCreature, global::World world);
        public delegate void hook_ctor(orig_ctor orig, global::Player self, global::AbstractCreature abstractCreature, global::World world);
        public static event hook_ctor ctor;
        internal static orig_ctor Wrap_ctor(orig_ctor o) => HookGen.Chain(ctor, o);

        public delegate void orig_Update(global::Player self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Player self, bool eu);
        public static event hook_Update Update;
        internal static orig_Update Wrap_Update(orig_Update o) => HookGen.Chain(Update, o);

        public delegate void orig_Jump(global::Player self);
        public delegate void hook_Jump(orig_Jump orig, global::Player self);
        public static event hook_Jump Jump;
        internal static orig_Jump Wrap_Jump(orig_Jump o) => HookGen.Chain(Jump, o);

        public delegate void orig_Die(global::Player self);
        public delegate void hook_Die(orig_Die orig, global::Player self);
        public static event hook_Die Die;
        internal static orig_Die Wrap_Die(orig_Die o) => HookGen.Chain(Die, o);

        public delegate void orig_UpdateMSC(global::Player self);
        public delegate void hook_UpdateMSC(orig_UpdateMSC orig, global::Player self);
        public static event hook_UpdateMSC UpdateMSC;
        internal static orig_UpdateMSC Wrap_UpdateMSC(orig_UpdateMSC o) => HookGen.Chain(UpdateMSC, o);

        public delegate float orig_DeathByBiteMultiplier(global::Player self);
        public delegate float hook_DeathByBiteMultiplier(orig_DeathByBiteMultiplier orig, global::Player self);
        public static event hook_DeathByBiteMultiplier DeathByBiteMultiplier;
        internal static orig_DeathByBiteMultiplier Wrap_DeathByBiteMultiplier(orig_DeathByBiteMultiplier o) => HookGen.Chain(DeathByBiteMultiplier, o);

        public static class Tongue
        {
            public delegate void orig_AttachToTerrain(global::Player.Tongue self, Vector2 attPos);
            public delegate void hook_AttachToTerrain(orig_AttachToTerrain orig, global::Player.Tongue self, Vector2 attPos);
            public static event hook_AttachToTerrain AttachToTerrain;
            internal static orig_AttachToTerrain Wrap_AttachToTerrain(orig_AttachToTerrain o) => HookGen.Chain(AttachToTerrain, o);

            public delegate void orig_AttachToChunk(global::Player.Tongue self, global::BodyChunk chunk);
            public delegate void hook_AttachToChunk(orig_AttachToChunk orig, global::Player.Tongue self, global::BodyChunk chunk);
            public static event hook_AttachToChunk AttachToChunk;
            internal static orig_AttachToChunk Wrap_AttachToChunk(orig_AttachToChunk o) => HookGen.Chain(AttachToChunk, o);

            public delegate void orig_increaseRopeLength(global::Player.Tongue self, float amount);
            public delegate void hook_increaseRopeLength(orig_increaseRopeLength orig, global::Player.Tongue self, float amount);
            public static event hook_increaseRopeLength increaseRopeLength;
            internal static orig_increaseRopeLength Wrap_increaseRopeLength(orig_increaseRopeLength o) => HookGen.Chain(increaseRopeLength, o);

            public delegate void orig_decreaseRopeLength(global::Player.Tongue self, float amount);
            public delegate void hook_decreaseRopeLength(orig_decreaseRopeLength orig, global::Player.Tongue self, float amount);
            public static event hook_decreaseRopeLength decreaseRopeLength;
            internal static orig_decreaseRopeLength Wrap_decreaseRopeLength(orig_decreaseRopeLength o) => HookGen.Chain(decreaseRopeLength, o);
        }
    }

    public static class Creature
    {
        public delegate void orig_Violence(global::Creature self, global::BodyChunk source, Vector2? directionAndMomentum, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos hitAppendage, global::Creature.DamageType type, float damage, float stunBonus);
        public delegate void hook_Violence(orig_Violence orig, global::Creature self, global::BodyChunk source, Vector2? directionAndMomentum, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos hitAppendage, global::Creature.DamageType type, float damage, float stunBonus);
        public static event hook_Violence Violence;
        internal static orig_Violence Wrap_Violence(orig_Violence o) => HookGen.Chain(Violence, o);
    }

    public static class Spear
    {
        public delegate bool orig_HitSomething(global::Spear self, global::SharedPhysics.CollisionResult result, bool eu);
        public delegate bool hook_HitSomething(orig_HitSomething orig, global::Spear self, global::SharedPhysics.CollisionResult result, bool eu);
        public static event hook_HitSomething HitSomething;
        internal static orig_HitSomething Wrap_HitSomething(orig_HitSomething o) => HookGen.Chain(HitSomething, o);
    }

    public static class DartMaggot
    {
        public delegate void orig_Update(global::DartMaggot self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::DartMaggot self, bool eu);
        public static event hook_Update Update;
        internal static orig_Update Wrap_Update(orig_Update o) => HookGen.Chain(Update, o);
    }

    public static class MirosBirdAI
    {
        public delegate global::CreatureTemplate.Relationship orig_IUseARelationshipTracker_UpdateDynamicRelationship(global::MirosBirdAI self, global::RelationshipTracker.DynamicRelationship dRelation);
        public delegate global::CreatureTemplate.Relationship hook_IUseARelationshipTracker_UpdateDynamicRelationship(orig_IUseARelationshipTracker_UpdateDynamicRelationship orig, global::MirosBirdAI self, global::RelationshipTracker.DynamicRelationship dRelation);
        public static event hook_IUseARelationshipTracker_UpdateDynamicRelationship IUseARelationshipTracker_UpdateDynamicRelationship;
        internal static orig_IUseARelationshipTracker_UpdateDynamicRelationship Wrap(orig_IUseARelationshipTracker_UpdateDynamicRelationship o) => HookGen.Chain(IUseARelationshipTracker_UpdateDynamicRelationship, o);
    }

    public static class VultureAI
    {
        public delegate global::CreatureTemplate.Relationship orig_IUseARelationshipTracker_UpdateDynamicRelationship(global::VultureAI self, global::RelationshipTracker.DynamicRelationship dRelation);
        public delegate global::CreatureTemplate.Relationship hook_IUseARelationshipTracker_UpdateDynamicRelationship(orig_IUseARelationshipTracker_UpdateDynamicRelationship orig, global::VultureAI self, global::RelationshipTracker.DynamicRelationship dRelation);
        public static event hook_IUseARelationshipTracker_UpdateDynamicRelationship IUseARelationshipTracker_UpdateDynamicRelationship;
        internal static orig_IUseARelationshipTracker_UpdateDynamicRelationship Wrap(orig_IUseARelationshipTracker_UpdateDynamicRelationship o) => HookGen.Chain(IUseARelationshipTracker_UpdateDynamicRelationship, o);
    }

    public static class PlayerGraphics
    {
        public delegate void orig_ctor(global::PlayerGraphics self, global::PhysicalObject ow);
        public delegate void hook_ctor(orig_ctor orig, global::PlayerGraphics self, global::PhysicalObject ow);
        public static event hook_ctor ctor;
        internal static orig_ctor Wrap_ctor(orig_ctor o) => HookGen.Chain(ctor, o);

        public delegate void orig_InitiateSprites(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam);
        public delegate void hook_InitiateSprites(orig_InitiateSprites orig, global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam);
        public static event hook_InitiateSprites InitiateSprites;
        internal static orig_InitiateSprites Wrap_InitiateSprites(orig_InitiateSprites o) => HookGen.Chain(InitiateSprites, o);

        public delegate void orig_DrawSprites(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos);
        public static event hook_DrawSprites DrawSprites;
        internal static orig_DrawSprites Wrap_DrawSprites(orig_DrawSprites o) => HookGen.Chain(DrawSprites, o);

        public delegate void orig_AddToContainer(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, FContainer newContatiner);
        public delegate void hook_AddToContainer(orig_AddToContainer orig, global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, FContainer newContatiner);
        public static event hook_AddToContainer AddToContainer;
        internal static orig_AddToContainer Wrap_AddToContainer(orig_AddToContainer o) => HookGen.Chain(AddToContainer, o);

        public delegate void orig_ApplyPalette(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, global::RoomPalette palette);
        public delegate void hook_ApplyPalette(orig_ApplyPalette orig, global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, global::RoomPalette palette);
        public static event hook_ApplyPalette ApplyPalette;
        internal static orig_ApplyPalette Wrap_ApplyPalette(orig_ApplyPalette o) => HookGen.Chain(ApplyPalette, o);

        public delegate void orig_Update(global::PlayerGraphics self);
        public delegate void hook_Update(orig_Update orig, global::PlayerGraphics self);
        public static event hook_Update Update;
        internal static orig_Update Wrap_Update(orig_Update o) => HookGen.Chain(Update, o);

        public delegate void orig_MSCUpdate(global::PlayerGraphics self);
        public delegate void hook_MSCUpdate(orig_MSCUpdate orig, global::PlayerGraphics self);
        public static event hook_MSCUpdate MSCUpdate;
        internal static orig_MSCUpdate Wrap_MSCUpdate(orig_MSCUpdate o) => HookGen.Chain(MSCUpdate, o);

        public delegate void orig_Reset(global::PlayerGraphics self);
        public delegate void hook_Reset(orig_Reset orig, global::PlayerGraphics self);
        public static event hook_Reset Reset;
        internal static orig_Reset Wrap_Reset(orig_Reset o) => HookGen.Chain(Reset, o);
    }

    public static class SSOracleBehavior
    {
        public delegate void orig_SeePlayer(global::SSOracleBehavior self);
        public delegate void hook_SeePlayer(orig_SeePlayer orig, global::SSOracleBehavior self);
        public static event hook_SeePlayer SeePlayer;
        internal static orig_SeePlayer Wrap_SeePlayer(orig_SeePlayer o) => HookGen.Chain(SeePlayer, o);

        public delegate void orig_NewAction(global::SSOracleBehavior self, global::SSOracleBehavior.Action nextAction);
        public delegate void hook_NewAction(orig_NewAction orig, global::SSOracleBehavior self, global::SSOracleBehavior.Action nextAction);
        public static event hook_NewAction NewAction;
        internal static orig_NewAction Wrap_NewAction(orig_NewAction o) => HookGen.Chain(NewAction, o);

        public static class PebblesConversation
        {
            public delegate void orig_AddEvents(global::SSOracleBehavior.PebblesConversation self);
            public delegate void hook_AddEvents(orig_AddEvents orig, global::SSOracleBehavior.PebblesConversation self);
            public static event hook_AddEvents AddEvents;
            internal static orig_AddEvents Wrap_AddEvents(orig_AddEvents o) => HookGen.Chain(AddEvents, o);
        }
    }

    public static class SaveState
    {
        public delegate void orig_ctor(global::SaveState self, global::SlugcatStats.Name saveStateNumber, global::PlayerProgression progression);
        public delegate void hook_ctor(orig_ctor orig, global::SaveState self, global::SlugcatStats.Name saveStateNumber, global::PlayerProgression progression);
        public static event hook_ctor ctor;
        internal static orig_ctor Wrap_ctor(orig_ctor o) => HookGen.Chain(ctor, o);
    }

    public static class DeathPersistentSaveData
    {
        public delegate void orig_FromString(global::DeathPersistentSaveData self, string s);
        public delegate void hook_FromString(orig_FromString orig, global::DeathPersistentSaveData self, string s);
        public static event hook_FromString FromString;
        internal static orig_FromString Wrap_FromString(orig_FromString o) => HookGen.Chain(FromString, o);

        public delegate string orig_SaveToString(global::DeathPersistentSaveData self, bool saveAsIfPlayerDied, bool saveAsIfPlayerQuit);
        public delegate string hook_SaveToString(orig_SaveToString orig, global::DeathPersistentSaveData self, bool saveAsIfPlayerDied, bool saveAsIfPlayerQuit);
        public static event hook_SaveToString SaveToString;
        internal static orig_SaveToString Wrap_SaveToString(orig_SaveToString o) => HookGen.Chain(SaveToString, o);
    }
}

namespace On.HUD
{
    public static class HUD
    {
        public delegate void orig_InitSinglePlayerHud(global::HUD.HUD self, global::RoomCamera cam);
        public delegate void hook_InitSinglePlayerHud(orig_InitSinglePlayerHud orig, global::HUD.HUD self, global::RoomCamera cam);
        public static event hook_InitSinglePlayerHud InitSinglePlayerHud;
        internal static orig_InitSinglePlayerHud Wrap_InitSinglePlayerHud(orig_InitSinglePlayerHud o) => HookGen.Chain(InitSinglePlayerHud, o);

        public delegate void orig_Update(global::HUD.HUD self);
        public delegate void hook_Update(orig_Update orig, global::HUD.HUD self);
        public static event hook_Update Update;
        internal static orig_Update Wrap_Update(orig_Update o) => HookGen.Chain(Update, o);
    }
}
