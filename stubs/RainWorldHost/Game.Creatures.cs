// Stand-in for the game's assembly (Rain World Downpour, Assembly-CSharp): objects, creatures, the player and
// its graphics, and the creature AIs the mod hooks. Plain objects; each hooked method runs its On.* chain
// around a host body that does at most the obvious bookkeeping.
using System.Collections.Generic;
using RWCustom;
using UnityEngine;

/// <summary>
/// Gives the mod's hooks plain game objects: the PhysicalObject constructor links an abstract
/// object to its realized one, so realizedCreature, Template and State all read back through
/// abstractPhysicalObject, and each hooked method sends itself and its arguments through an On.*
/// wrapper around a small host body. Player's constructor reads playerState, so its
/// AbstractCreature must carry a PlayerState; the default HealthState gives null there. Player and
/// PlayerGraphics call UpdateMSC and MSCUpdate only while ModManager.MSC is set. A Player first
/// gets the single chunk from PhysicalObject, then the constructor body replaces it with two
/// chunks.
/// </summary>
public class AbstractWorldEntity
{
    public World world;
}

public class AbstractPhysicalObject : AbstractWorldEntity
{
    public class AbstractObjectType : ExtEnum<AbstractObjectType>
    {
        public AbstractObjectType(string value, bool register = false) : base(value, register) { }
        public static readonly AbstractObjectType Creature = new AbstractObjectType("Creature", true);
        public static readonly AbstractObjectType Rock = new AbstractObjectType("Rock", true);
        public static readonly AbstractObjectType Spear = new AbstractObjectType("Spear", true);
        public static readonly AbstractObjectType DataPearl = new AbstractObjectType("DataPearl", true);
        public static readonly AbstractObjectType ScavengerBomb = new AbstractObjectType("ScavengerBomb", true);
        public static readonly AbstractObjectType FirecrackerPlant = new AbstractObjectType("FirecrackerPlant", true);
        public static readonly AbstractObjectType WaterNut = new AbstractObjectType("WaterNut", true);
        public static readonly AbstractObjectType OverseerCarcass = new AbstractObjectType("OverseerCarcass", true);
        public static readonly AbstractObjectType PuffBall = new AbstractObjectType("PuffBall", true);
        public static readonly AbstractObjectType FlyLure = new AbstractObjectType("FlyLure", true);
        public static readonly AbstractObjectType FlareBomb = new AbstractObjectType("FlareBomb", true);
        public static readonly AbstractObjectType Lantern = new AbstractObjectType("Lantern", true);
        public static readonly AbstractObjectType SSOracleSwarmer = new AbstractObjectType("SSOracleSwarmer", true);
        public static readonly AbstractObjectType SLOracleSwarmer = new AbstractObjectType("SLOracleSwarmer", true);
        public static readonly AbstractObjectType BubbleGrass = new AbstractObjectType("BubbleGrass", true);
    }

    public AbstractObjectType type;
    public PhysicalObject realizedObject;
    public AbstractPhysicalObject(World world, AbstractObjectType type) { this.world = world; this.type = type; }
}

public class AbstractCreature : AbstractPhysicalObject
{
    public CreatureTemplate creatureTemplate;
    public CreatureState state;
    public AbstractCreature(World world, CreatureTemplate creatureTemplate, CreatureState state = null) : base(world, AbstractObjectType.Creature)
    {
        this.creatureTemplate = creatureTemplate;
        this.state = state ?? new HealthState();
    }
    public Creature realizedCreature => realizedObject as Creature;
}

public class CreatureTemplate
{
    public class Type : ExtEnum<Type>
    {
        public Type(string value, bool register = false) : base(value, register) { }
        public static readonly Type Slugcat = new Type("Slugcat", true);
        public static readonly Type Fly = new Type("Fly", true);
        public static readonly Type GarbageWorm = new Type("GarbageWorm", true);
        public static readonly Type Overseer = new Type("Overseer", true);
        public static readonly Type Hazer = new Type("Hazer", true);
        public static readonly Type MirosBird = new Type("MirosBird", true);
        public static readonly Type Vulture = new Type("Vulture", true);
        public static readonly Type DartMaggot = new Type("DartMaggot", true);
    }

    public class Relationship
    {
        public class Type : ExtEnum<Type>
        {
            public Type(string value, bool register = false) : base(value, register) { }
            public static readonly Type Ignores = new Type("Ignores", true);
            public static readonly Type Eats = new Type("Eats", true);
            public static readonly Type Afraid = new Type("Afraid", true);
        }

        public Type type;
        public float intensity;
        public Relationship(Type type, float intensity) { this.type = type; this.intensity = intensity; }
    }

    public Type type;
    public float baseDamageResistance = 1f, baseStunResistance = 1f, instantDeathDamageLimit = float.MaxValue;
    public float[,] damageRestistances = new float[32, 2];
    public bool quickDeath;
    public CreatureTemplate(Type type) { this.type = type; }
}

public class CreatureState
{
    public bool alive = true;
}

public class HealthState : CreatureState
{
    public float health = 1f;
}

public class PlayerState : CreatureState
{
    public SlugcatStats.Name slugcatCharacter;
    public PlayerState(SlugcatStats.Name slugcatCharacter) { this.slugcatCharacter = slugcatCharacter; }
}

public class BodyChunk
{
    public PhysicalObject owner;
    public int index;
    public Vector2 pos, lastPos, vel;
    public float rad, mass;
    public BodyChunk(PhysicalObject owner, int index, Vector2 pos, float rad, float mass) { this.owner = owner; this.index = index; this.pos = pos; lastPos = pos; this.rad = rad; this.mass = mass; }
}

public class PhysicalObject : UpdatableAndDeletable
{
    public interface IHaveAppendages
    {
        void ApplyForceOnAppendage(Appendage.Pos pos, Vector2 momentum);
    }

    public class Appendage
    {
        public class Pos
        {
            public Appendage appendage;
            public int prevSegment;
            public float distanceToNext;
        }
    }

    public AbstractPhysicalObject abstractPhysicalObject;
    public BodyChunk[] bodyChunks;
    public List<Creature.Grasp> grabbedBy = new List<Creature.Grasp>();
    public GraphicsModule graphicsModule;

    public PhysicalObject(AbstractPhysicalObject abstractPhysicalObject)
    {
        this.abstractPhysicalObject = abstractPhysicalObject;
        abstractPhysicalObject.realizedObject = this;
        bodyChunks = new[] { new BodyChunk(this, 0, Vector2.zero, 5f, 0.1f) };
    }

    public BodyChunk firstChunk => bodyChunks[0];
}

public class Creature : PhysicalObject
{
    public class Grasp
    {
        public Creature grabber;
        public PhysicalObject grabbed;
        public Grasp(Creature grabber, PhysicalObject grabbed) { this.grabber = grabber; this.grabbed = grabbed; }
    }

    public class DamageType : ExtEnum<DamageType>
    {
        public DamageType(string value, bool register = false) : base(value, register) { }
        public static readonly DamageType Blunt = new DamageType("Blunt", true);
        public static readonly DamageType Stab = new DamageType("Stab", true);
        public static readonly DamageType Bite = new DamageType("Bite", true);
        public static readonly DamageType Water = new DamageType("Water", true);
        public static readonly DamageType Explosion = new DamageType("Explosion", true);
        public static readonly DamageType Electric = new DamageType("Electric", true);
    }

    public bool dead;
    public int stun;
    public DamageType stunDamageType;
    public AbstractCreature killTag;
    public Grasp[] grasps = new Grasp[2];
    public IntVector2? enteringShortCut;

    public Creature(AbstractCreature abstractCreature, World world) : base(abstractCreature) { }

    public AbstractCreature abstractCreature => abstractPhysicalObject as AbstractCreature;
    public CreatureTemplate Template => abstractCreature.creatureTemplate;
    public CreatureState State => abstractCreature.state;
    public BodyChunk mainBodyChunk => bodyChunks[0];
    public bool Consious => !dead && stun == 0;

    public void SetKillTag(AbstractCreature killer) => killTag = killer;
    public void Stun(int st) => stun = System.Math.Max(stun, st);
    public void ReleaseGrasp(int grasp) => grasps[grasp] = null;
    public virtual void Die() { dead = true; State.alive = false; }

    /// <summary>A hit; the host's body only takes the damage from health.</summary>
    public void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, Appendage.Pos hitAppendage, DamageType type, float damage, float stunBonus) =>
        On.Creature.Wrap_Violence((self, src, dir, chunk, app, t, dmg, st) =>
        {
            if (self.State is HealthState hs) hs.health -= dmg;
        })(this, source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);
}

public class Rope
{
    public List<Vector2> positions = new List<Vector2>();
    public int TotalPositions => positions.Count;
    public Vector2 GetPosition(int index) => positions[index];
}

public class Player : Creature, HUD.IOwnAHUD
{
    public struct InputPackage
    {
        public int x, y;
        public bool jmp, pckp, thrw;
    }

    public class BodyModeIndex : ExtEnum<BodyModeIndex>
    {
        public BodyModeIndex(string value, bool register = false) : base(value, register) { }
        public static readonly BodyModeIndex Default = new BodyModeIndex("Default", true);
        public static readonly BodyModeIndex Stand = new BodyModeIndex("Stand", true);
        public static readonly BodyModeIndex Crawl = new BodyModeIndex("Crawl", true);
        public static readonly BodyModeIndex CorridorClimb = new BodyModeIndex("CorridorClimb", true);
        public static readonly BodyModeIndex ClimbIntoShortCut = new BodyModeIndex("ClimbIntoShortCut", true);
        public static readonly BodyModeIndex WallClimb = new BodyModeIndex("WallClimb", true);
        public static readonly BodyModeIndex Swimming = new BodyModeIndex("Swimming", true);
    }

    public class AnimationIndex : ExtEnum<AnimationIndex>
    {
        public AnimationIndex(string value, bool register = false) : base(value, register) { }
        public static readonly AnimationIndex None = new AnimationIndex("None", true);
        public static readonly AnimationIndex ClimbOnBeam = new AnimationIndex("ClimbOnBeam", true);
        public static readonly AnimationIndex HangFromBeam = new AnimationIndex("HangFromBeam", true);
        public static readonly AnimationIndex GetUpOnBeam = new AnimationIndex("GetUpOnBeam", true);
        public static readonly AnimationIndex AntlerClimb = new AnimationIndex("AntlerClimb", true);
        public static readonly AnimationIndex VineGrab = new AnimationIndex("VineGrab", true);
        public static readonly AnimationIndex ZeroGPoleGrab = new AnimationIndex("ZeroGPoleGrab", true);
    }

    /// <summary>The grapple: plain state; shooting and attaching change its mode.</summary>
    public class Tongue
    {
        public class Mode : ExtEnum<Mode>
        {
            public Mode(string value, bool register = false) : base(value, register) { }
            public static readonly Mode Retracted = new Mode("Retracted", true);
            public static readonly Mode ShootingOut = new Mode("ShootingOut", true);
            public static readonly Mode AttachedToTerrain = new Mode("AttachedToTerrain", true);
            public static readonly Mode AttachedToObject = new Mode("AttachedToObject", true);
        }

        public Player player;
        public int tongueNum;
        public Mode mode = Mode.Retracted;
        public Vector2 pos, vel, terrainStuckPos;
        public BodyChunk attachedChunk;
        public bool disableStick;
        public float requestedRopeLength;
        public Rope rope = new Rope();

        public Tongue(Player player, int tongueNum) { this.player = player; this.tongueNum = tongueNum; }

        public bool Free => mode == Mode.ShootingOut;
        public bool Attached => mode == Mode.AttachedToTerrain || mode == Mode.AttachedToObject;

        public void Shoot(Vector2 dir) { mode = Mode.ShootingOut; pos = player.mainBodyChunk.pos; vel = dir; }
        public void Attatch() => requestedRopeLength = Vector2.Distance(player.mainBodyChunk.pos, pos);
        /// <summary>
        /// Empty here, so a shot tongue stays in ShootingOut at the spot where Shoot left it until
        /// AttachToTerrain or AttachToChunk is called; the game's tongue moves each frame and
        /// attaches itself on contact.
        /// </summary>
        public void Update() { }

        public void AttachToTerrain(Vector2 attPos) => On.Player.Tongue.Wrap_AttachToTerrain((self, p) =>
        {
            self.terrainStuckPos = p; self.pos = p; self.mode = Mode.AttachedToTerrain; self.Attatch();
        })(this, attPos);

        public void AttachToChunk(BodyChunk chunk) => On.Player.Tongue.Wrap_AttachToChunk((self, c) =>
        {
            self.attachedChunk = c; self.pos = c.pos; self.mode = Mode.AttachedToObject; self.Attatch();
        })(this, chunk);

        public void increaseRopeLength(float amount) => On.Player.Tongue.Wrap_increaseRopeLength((self, a) => self.requestedRopeLength += a)(this, amount);
        public void decreaseRopeLength(float amount) => On.Player.Tongue.Wrap_decreaseRopeLength((self, a) => self.requestedRopeLength -= a)(this, amount);
    }

    public SlugcatStats slugcatStats;
    public SlugcatStats.Name SlugCatClass;
    public Tongue tongue;
    public InputPackage[] input = new InputPackage[10];
    public BodyModeIndex bodyMode = BodyModeIndex.Default;
    public AnimationIndex animation = AnimationIndex.None;
    public AbstractPhysicalObject objectInStomach;
    public UpdatableAndDeletable myRobot;
    public object AI;
    public float jumpBoost, airInLungs = 1f, dissolved;
    public int canJump, flipDirection = 1, mushroomCounter, slowMovementStun;
    public bool corridorDrop, submerged, inVoidSea;
    public int FoodInStomach, quarterFoodPoints;

    public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) =>
        On.Player.Wrap_ctor((self, ac, w) =>
        {
            self.bodyChunks = new[] { new BodyChunk(self, 0, Vector2.zero, 9f, 0.35f), new BodyChunk(self, 1, Vector2.zero, 8f, 0.35f) };
            self.SlugCatClass = self.playerState.slugcatCharacter;
            self.slugcatStats = new SlugcatStats(self.SlugCatClass);
        })(this, abstractCreature, world);

    public PlayerState playerState => State as PlayerState;

    public override void Update(bool eu) => On.Player.Wrap_Update((self, e) =>
    {
        if (ModManager.MSC) self.UpdateMSC();
    })(this, eu);

    public void UpdateMSC() => On.Player.Wrap_UpdateMSC(self => { })(this);
    public void Jump() => On.Player.Wrap_Jump(self => self.jumpBoost = 6f)(this);
    public override void Die() => On.Player.Wrap_Die(self => { self.dead = true; self.State.alive = false; })(this);
    public float DeathByBiteMultiplier() => On.Player.Wrap_DeathByBiteMultiplier(self => 1f)(this);

    public void AddFood(int add) => FoodInStomach += add;
    public void AddQuarterFood()
    {
        if (++quarterFoodPoints < 4) return;
        quarterFoodPoints = 0;
        AddFood(1);
    }

    public Color ShortCutColor() => Color.white;
    public void TongueUpdate() => tongue?.Update();
    public void ProcessDebugInputs() { }
    public void ProcessChatLog() { }
}

public class Weapon : PhysicalObject
{
    public class Mode : ExtEnum<Mode>
    {
        public Mode(string value, bool register = false) : base(value, register) { }
        public static readonly Mode Free = new Mode("Free", true);
        public static readonly Mode Thrown = new Mode("Thrown", true);
    }

    public Mode mode = Mode.Free;
    public int vibrate;
    public float rotationSpeed;
    public Weapon(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }
    public void ChangeMode(Mode newMode) => mode = newMode;
    public void SetRandomSpin() => rotationSpeed = Mathf.Lerp(-50f, 50f, UnityEngine.Random.value);
}

public class SharedPhysics
{
    public struct CollisionResult
    {
        public PhysicalObject obj;
        public BodyChunk chunk;
        public CollisionResult(PhysicalObject obj, BodyChunk chunk) { this.obj = obj; this.chunk = chunk; }
    }
}

public class Spear : Weapon
{
    public Spear(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }

    /// <summary>The host's body: the spear sticks in what it hit.</summary>
    public bool HitSomething(SharedPhysics.CollisionResult result, bool eu) =>
        On.Spear.Wrap_HitSomething((self, r, e) => { self.ChangeMode(Mode.Free); return true; })(this, result, eu);
}

public class DartMaggot : PhysicalObject
{
    public class Mode : ExtEnum<Mode>
    {
        public Mode(string value, bool register = false) : base(value, register) { }
        public static readonly Mode Free = new Mode("Free", true);
        public static readonly Mode StuckInChunk = new Mode("StuckInChunk", true);
    }

    public Mode mode = Mode.Free;
    public BodyChunk stuckInChunk;
    public DartMaggot(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }

    public override void Update(bool eu) => On.DartMaggot.Wrap_Update((self, e) =>
    {
        if (self.mode == Mode.StuckInChunk && self.stuckInChunk.owner is Creature c) c.stun = System.Math.Max(c.stun, 20);
    })(this, eu);
}

public class DataPearl : PhysicalObject
{
    public class AbstractDataPearl : AbstractPhysicalObject
    {
        public class DataPearlType : ExtEnum<DataPearlType>
        {
            public DataPearlType(string value, bool register = false) : base(value, register) { }
        }

        public DataPearlType dataPearlType;
        public AbstractDataPearl(World world, DataPearlType dataPearlType) : base(world, AbstractObjectType.DataPearl) { this.dataPearlType = dataPearlType; }
    }

    public DataPearl(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }
    public AbstractDataPearl AbstractPearl => abstractPhysicalObject as AbstractDataPearl;
}

public class OverseerCarcass : PhysicalObject
{
    public class AbstractOverseerCarcass : AbstractPhysicalObject
    {
        public bool InspectorMode;
        public AbstractOverseerCarcass(World world, bool inspectorMode) : base(world, AbstractObjectType.OverseerCarcass) { InspectorMode = inspectorMode; }
    }

    public OverseerCarcass(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }
}

public class Tracker
{
    public class CreatureRepresentation
    {
        public AbstractCreature representedCreature;
        public CreatureRepresentation(AbstractCreature representedCreature) { this.representedCreature = representedCreature; }
    }
}

public class RelationshipTracker
{
    public class DynamicRelationship
    {
        public Tracker.CreatureRepresentation trackerRep;
        public CreatureTemplate.Relationship currentRelationship;
        public DynamicRelationship(Tracker.CreatureRepresentation trackerRep, CreatureTemplate.Relationship currentRelationship) { this.trackerRep = trackerRep; this.currentRelationship = currentRelationship; }
    }
}

public class ArtificialIntelligence
{
    public Creature creature;
    public ArtificialIntelligence(Creature creature) { this.creature = creature; }
}

public class MirosBirdAI : ArtificialIntelligence
{
    public MirosBirdAI(Creature creature) : base(creature) { }

    public CreatureTemplate.Relationship UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation) =>
        On.MirosBirdAI.Wrap((self, d) => d.currentRelationship)(this, dRelation);
}

public class VultureAI : ArtificialIntelligence
{
    public bool IsMiros;
    public VultureAI(Creature creature, bool isMiros) : base(creature) { IsMiros = isMiros; }

    public CreatureTemplate.Relationship UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation) =>
        On.VultureAI.Wrap((self, d) => d.currentRelationship)(this, dRelation);
}

public class BodyPart
{
    public Vector2 pos, lastPos, vel;
}

public class GenericBodyPart : BodyPart { }

public class Limb : BodyPart
{
    public class Mode : ExtEnum<Mode>
    {
        public Mode(string value, bool register = false) : base(value, register) { }
        public static readonly Mode Retracted = new Mode("Retracted", true);
        public static readonly Mode HuntRelativePosition = new Mode("HuntRelativePosition", true);
    }

    public Mode mode = Mode.Retracted;
    public bool reachedSnapPosition;
}

public class SlugcatHand : Limb { }

public class GraphicsModule : IDrawable
{
    public PhysicalObject owner;
    public GraphicsModule(PhysicalObject owner, bool internalContainers) { this.owner = owner; }
    public virtual void Update() { }
    public virtual void Reset() { }
    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) { }
    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) { }
    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) { }
    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner) { }
}

public class PlayerGraphics : GraphicsModule
{
    public class RopeSegment
    {
        public int index;
        public PlayerGraphics pGraphics;
        public Vector2 pos, lastPos, vel;
        public bool claimedForBend;
        public RopeSegment(int index, PlayerGraphics pGraphics) { this.index = index; this.pGraphics = pGraphics; }
        public void Update() { lastPos = pos; pos += vel; }
    }

    /// <summary>Element names of the twelve sprites the host gives a player: body, hips, tail, head, legs, two arms, two hands, face, mark, glow.</summary>
    public static readonly string[] SpriteElements = { "BodyA", "HipsA", "TailA", "HeadA0", "LegsA0", "PlayerArm0", "PlayerArm0", "OnTopOfTerrainHand", "OnTopOfTerrainHand", "FaceA0", "pixel", "Futile_White" };

    public GenericBodyPart head;
    public SlugcatHand[] hands;
    public RopeSegment[] ropeSegments;
    public float stretch, lastStretch;

    public PlayerGraphics(PhysicalObject ow) : base(ow, false) => On.PlayerGraphics.Wrap_ctor((self, o) =>
    {
        self.head = new GenericBodyPart();
        self.hands = new[] { new SlugcatHand(), new SlugcatHand() };
        o.graphicsModule = self;
    })(this, ow);

    public Player player => owner as Player;
    public float RopeStretchFac => 1f;
    public void AlignRope(float fac, Vector2 pos) { }
    public void ConnectRopeSegments(int a, int b) { }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) => On.PlayerGraphics.Wrap_InitiateSprites((self, sl, rc) =>
    {
        sl.sprites = new FSprite[SpriteElements.Length];
        for (int i = 0; i < sl.sprites.Length; i++) sl.sprites[i] = new FSprite(SpriteElements[i]);
        self.AddToContainer(sl, rc, null);
    })(this, sLeaser, rCam);

    public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner) => On.PlayerGraphics.Wrap_AddToContainer((self, sl, rc, c) =>
    {
        c = c ?? rc.ReturnFContainer("Midground");
        foreach (FSprite sprite in sl.sprites) if (sprite != null && sprite.container == null) c.AddChild(sprite);
    })(this, sLeaser, rCam, newContatiner);

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) =>
        On.PlayerGraphics.Wrap_DrawSprites((self, sl, rc, t, cp) => { })(this, sLeaser, rCam, timeStacker, camPos);

    public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) =>
        On.PlayerGraphics.Wrap_ApplyPalette((self, sl, rc, p) => { })(this, sLeaser, rCam, palette);

    public override void Update() => On.PlayerGraphics.Wrap_Update(self =>
    {
        if (ModManager.MSC) self.MSCUpdate();
    })(this);

    public void MSCUpdate() => On.PlayerGraphics.Wrap_MSCUpdate(self => { })(this);
    public override void Reset() => On.PlayerGraphics.Wrap_Reset(self => { })(this);
}

namespace MoreSlugcats
{
    public class PlayerNPCState : PlayerState
    {
        public bool Drone;
        public PlayerNPCState(SlugcatStats.Name slugcatCharacter) : base(slugcatCharacter) { }
    }

    public static class MoreSlugcatsEnums
    {
        public static class CreatureTemplateType
        {
            public static readonly CreatureTemplate.Type Inspector = new CreatureTemplate.Type("Inspector", true);
        }

        public static class AbstractObjectType
        {
            public static readonly AbstractPhysicalObject.AbstractObjectType SingularityBomb = new AbstractPhysicalObject.AbstractObjectType("SingularityBomb", true);
        }

        public static class DamageType
        {
            public static readonly Creature.DamageType None = new Creature.DamageType("None", true);
        }

        public static class SlugcatStatsName
        {
            public static readonly SlugcatStats.Name Artificer = new SlugcatStats.Name("Artificer", true);
            public static readonly SlugcatStats.Name Saint = new SlugcatStats.Name("Saint", true);
        }

        public static class SSOracleBehaviorAction
        {
            public static readonly SSOracleBehavior.Action Pebbles_SlumberParty = new SSOracleBehavior.Action("Pebbles_SlumberParty", true);
        }

        public static class SSOracleBehaviorSubBehavID
        {
            public static readonly SSOracleBehavior.SubBehavior.SubBehavID SlumberParty = new SSOracleBehavior.SubBehavior.SubBehavID("SlumberParty", true);
        }
    }
}
