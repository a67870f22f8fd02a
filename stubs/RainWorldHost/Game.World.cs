// Stand-in for the game's assembly (Rain World Downpour, Assembly-CSharp): the game process, sessions, save
// state, world, rooms, cameras, the HUD and room effects. Plain objects holding what the mod reads and writes.
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public class SlugcatStats
{
    public class Name : ExtEnum<Name>
    {
        public Name(string value, bool register = false) : base(value, register) { }
    }

    public Name name;
    public SlugcatStats(Name name) { this.name = name; }
}

public class SoundID : ExtEnum<SoundID>
{
    public SoundID(string value, bool register = false) : base(value, register) { }
    public static readonly SoundID Spear_Stick_In_Creature = new SoundID("Spear_Stick_In_Creature", true);
    public static readonly SoundID SS_AI_Marble_Hit_Floor = new SoundID("SS_AI_Marble_Hit_Floor", true);
    public static readonly SoundID Centipede_Crawl_LOOP = new SoundID("Centipede_Crawl_LOOP", true);
    public static readonly SoundID Firecracker_Burn = new SoundID("Firecracker_Burn", true);
    public static readonly SoundID Miros_Piston_Ground_Impact = new SoundID("Miros_Piston_Ground_Impact", true);
    public static readonly SoundID Spear_Bounce_Off_Creauture_Shell = new SoundID("Spear_Bounce_Off_Creauture_Shell", true);
    public static readonly SoundID MENU_Next_Slugcat = new SoundID("MENU_Next_Slugcat", true);
    public static readonly SoundID MENU_Button_Standard_Button_Pressed = new SoundID("MENU_Button_Standard_Button_Pressed", true);
}

public class ProcessManager
{
    public RainWorld rainWorld;
    public Music.MusicPlayer musicPlayer;
    public ThreatDetermination fallbackThreatDetermination;
    public ProcessManager(RainWorld rainWorld) { this.rainWorld = rainWorld; }
}

public class MainLoopProcess
{
    public ProcessManager manager;
    public MainLoopProcess(ProcessManager manager) { this.manager = manager; }
}

public class RainWorldGame : MainLoopProcess
{
    public GameSession session;
    public RoomCamera[] cameras;
    public bool GameOverModeActive;
    public bool moonHasRobe;

    public RainWorldGame(ProcessManager manager) : base(manager) { cameras = new[] { new RoomCamera(this, 0) }; }

    public RainWorld rainWorld => manager.rainWorld;
    public bool IsStorySession => session is StoryGameSession;
    public bool IsArenaSession => session is ArenaGameSession;
    public StoryGameSession GetStorySession => session as StoryGameSession;
    public ArenaGameSession GetArenaGameSession => session as ArenaGameSession;
    public AbstractCreature FirstAlivePlayer => session?.Players.FirstOrDefault(p => p.realizedCreature == null || !p.realizedCreature.dead);
    public bool MoonHasRobe() => moonHasRobe;
}

public class GameSession
{
    public RainWorldGame game;
    public List<AbstractCreature> Players = new List<AbstractCreature>();
    public GameSession(RainWorldGame game) { this.game = game; }
}

public class StoryGameSession : GameSession
{
    public SlugcatStats.Name saveStateNumber;
    public SlugcatStats characterStats;
    public SaveState saveState;

    public StoryGameSession(SlugcatStats.Name saveStateNumber, RainWorldGame game) : base(game)
    {
        this.saveStateNumber = saveStateNumber;
        characterStats = new SlugcatStats(saveStateNumber);
        saveState = new SaveState(saveStateNumber, null);
    }
}

public class ArenaGameSession : GameSession
{
    public class ChallengeMeta
    {
        public float resistMultiplier;
        public bool invincibleCreatures;
    }

    public ChallengeMeta chMeta;
    public ArenaGameSession(RainWorldGame game) : base(game) { }
}

public class PlayerProgression { }

public class MiscWorldSaveData
{
    public int SSaiConversationsHad;
}

public class DeathPersistentSaveData
{
    public List<string> unrecognizedSaveStrings = new List<string>();
    // The game keeps the pieces ("key<dpB>data<dpA>") that it does not know and writes them back; CustomSaveTx's
    // treatments are handed theirs.
    public void FromString(string s) => On.DeathPersistentSaveData.Wrap_FromString((self, str) =>
    {
        foreach (string piece in str.Split(new[] { "<dpA>" }, System.StringSplitOptions.RemoveEmptyEntries).Where(x => x.Trim().Length > 0))
        {
            string[] parts = piece.Split(new[] { "<dpB>" }, System.StringSplitOptions.None);
            if (parts.Length < 2 || !CustomSaveTx.DeathPersistentSaveDataRx.LoadDatas(parts[0], parts[1]))
                self.unrecognizedSaveStrings.Add(piece);
        }
    })(this, s);
    /// <summary>
    /// Writes only the kept unrecognized pieces, each followed by "&lt;dpA&gt;", then
    /// CustomSaveTx's output. The game also writes its own fields, which this stub has none of.
    /// </summary>
    public string SaveToString(bool saveAsIfPlayerDied, bool saveAsIfPlayerQuit) =>
        On.DeathPersistentSaveData.Wrap_SaveToString((self, died, quit) => string.Concat(self.unrecognizedSaveStrings.Select(x => x + "<dpA>"))
            + CustomSaveTx.DeathPersistentSaveDataRx.SaveToString(died, quit))(this, saveAsIfPlayerDied, saveAsIfPlayerQuit);
}

public class SaveState
{
    public SlugcatStats.Name saveStateNumber;
    public PlayerProgression progression;
    public MiscWorldSaveData miscWorldSaveData;
    public DeathPersistentSaveData deathPersistentSaveData;
    public bool hasRobo;
    public bool wearingCloak;

    public SaveState(SlugcatStats.Name saveStateNumber, PlayerProgression progression) =>
        On.SaveState.Wrap_ctor((self, name, prog) =>
        {
            self.saveStateNumber = name;
            self.progression = prog;
            self.miscWorldSaveData = new MiscWorldSaveData();
            self.deathPersistentSaveData = new DeathPersistentSaveData();
        })(this, saveStateNumber, progression);
}

public class ThreatDetermination
{
    public int playerNumber;
    public float currentMusicAgnosticThreat;
    public ThreatDetermination(int playerNumber) { this.playerNumber = playerNumber; }
}

namespace Music
{
    public class Song { }

    public class MusicPlayer
    {
        public Song song;
        public ThreatDetermination threatTracker;
        public int sirenSongRequests;
        /// <summary>
        /// Only counts requests, whereas the game's music player starts the siren song.
        /// </summary>
        public void RequestMSSirenSong() => sirenSongRequests++;
    }
}

public class RainCycle
{
    public int timer, cycleLength = 40000;
}

public class World
{
    public RainWorldGame game;
    public string name;
    public RainCycle rainCycle = new RainCycle();
    public World(RainWorldGame game, string name) { this.game = game; this.name = name; }
}

public class AbstractRoom
{
    public string name;
    public AbstractRoom(string name) { this.name = name; }
}

public class RoomSettings
{
    public class RoomEffect
    {
        public class Type : ExtEnum<Type>
        {
            public Type(string value, bool register = false) : base(value, register) { }
            public static readonly Type ElectricDeath = new Type("ElectricDeath", true);
        }

        public Type type;
        public RoomEffect(Type type) { this.type = type; }
    }

    public List<RoomEffect> effects = new List<RoomEffect>();
    public RoomEffect GetEffect(RoomEffect.Type type) => effects.FirstOrDefault(e => e.type == type);
}

public class Room
{
    public RainWorldGame game;
    public World world;
    public AbstractRoom abstractRoom;
    public RoomSettings roomSettings = new RoomSettings();
    public List<UpdatableAndDeletable> updateList = new List<UpdatableAndDeletable>();
    /// <summary>Layer 0 holds items, layer 1 creatures, layer 2 is kept free.</summary>
    public List<PhysicalObject>[] physicalObjects = { new List<PhysicalObject>(), new List<PhysicalObject>(), new List<PhysicalObject>() };
    /// <summary>Every sound played in the room, in order.</summary>
    public List<SoundID> playedSounds = new List<SoundID>();

    public Room(RainWorldGame game, World world, AbstractRoom abstractRoom) { this.game = game; this.world = world; this.abstractRoom = abstractRoom; }

    public void AddObject(UpdatableAndDeletable obj)
    {
        obj.room = this;
        updateList.Add(obj);
        // The list is chosen by whether the object is a Creature, not by the object's collision
        // layer as in the game. No camera is handed the object to draw.
        if (obj is PhysicalObject po) physicalObjects[po is Creature ? 1 : 0].Add(po);
    }

    /// <summary>
    /// Each overload only appends the ID to playedSounds. Position, chunk, pan, volume and pitch
    /// are ignored and nothing is played, unlike the game, which plays the sound.
    /// </summary>
    public void PlaySound(SoundID soundId, Vector2 pos) => playedSounds.Add(soundId);
    public void PlaySound(SoundID soundId, BodyChunk chunk) => playedSounds.Add(soundId);
    public void PlaySound(SoundID soundId, Vector2 pos, float vol, float pitch) => playedSounds.Add(soundId);
    public void PlaySound(SoundID soundId, float pan, float vol, float pitch) => playedSounds.Add(soundId);
}

public struct RoomPalette { }

public interface IDrawable
{
    void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
    void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
    void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette);
    void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner);
}

public class RoomCamera
{
    public class SpriteLeaser
    {
        public IDrawable drawableObject;
        public FSprite[] sprites;

        /// <summary>Asks the object for its sprites, as the camera does when the object comes into view.</summary>
        public SpriteLeaser(IDrawable obj, RoomCamera rCam)
        {
            drawableObject = obj;
            obj.InitiateSprites(this, rCam);
        }
    }

    public RainWorldGame game;
    public int cameraNumber;
    public Room room;
    public HUD.HUD hud;
    private readonly Dictionary<string, FContainer> containers = new Dictionary<string, FContainer>();

    public RoomCamera(RainWorldGame game, int cameraNumber) { this.game = game; this.cameraNumber = cameraNumber; }

    public FContainer ReturnFContainer(string layerName) => containers.TryGetValue(layerName, out var c) ? c : containers[layerName] = new FContainer();
}

public class UpdatableAndDeletable
{
    public Room room;
    public bool slatedForDeletetion;
    public virtual void Update(bool eu) { }
    public virtual void Destroy() { slatedForDeletetion = true; }
}

public class CosmeticSprite : UpdatableAndDeletable, IDrawable
{
    public Vector2 pos, lastPos, vel;

    public override void Update(bool eu)
    {
        lastPos = pos;
        pos += vel;
    }

    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) { }
    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) { }
    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) { }

    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        newContatiner = newContatiner ?? rCam.ReturnFContainer("Items");
        foreach (FSprite sprite in sLeaser.sprites) newContatiner.AddChild(sprite);
    }
}

public class Spark : CosmeticSprite
{
    public Color color;
    public Spark(Vector2 pos, Vector2 vel, Color color, object lizard, int standardLife, int exceptionalLife) { this.pos = pos; this.vel = vel; this.color = color; }
}

/// <summary>The game's glyph text: a line of random glyphs that follows setPos.</summary>
public class GlyphLabel : CosmeticSprite
{
    public string text;
    public Color color = Color.white;
    public float scale = 1f, lastScale = 1f;
    public Vector2? setPos;

    public GlyphLabel(Vector2 pos, string text) { this.pos = pos; lastPos = pos; this.text = text; }

    public override void Update(bool eu)
    {
        base.Update(eu);
        if (setPos.HasValue) { pos = setPos.Value; setPos = null; }
    }

    /// <summary>A string of minLength to maxLength glyph characters drawn with the given seed.</summary>
    public static string RandomString(int minLength, int maxLength, int seed, bool cyrillic)
    {
        var rng = new System.Random(seed);
        const string latin = "ABCDEFGHIJKLMNOPQRSTUVWXYZ", cyr = "БГДЖЗИЛПФЦЧШЩЭЮЯ";
        string glyphs = cyrillic ? cyr : latin;
        int length = rng.Next(minLength, System.Math.Max(minLength, maxLength) + 1);
        return new string(Enumerable.Range(0, length).Select(_ => glyphs[rng.Next(glyphs.Length)]).ToArray());
    }
}

public class ChunkDynamicSoundLoop
{
    public BodyChunk chunk;
    public SoundID sound;
    public float Volume, Pitch;
    public int updates;
    public ChunkDynamicSoundLoop(BodyChunk chunk) { this.chunk = chunk; }
    /// <summary>
    /// Only counts calls. The game's loop also drives the playing sound from Volume and Pitch.
    /// </summary>
    public void Update() => updates++;
}

namespace MoreSlugcats
{
    public class VoidParticle : CosmeticSprite
    {
        public float lifeTime;
        public VoidParticle(Vector2 pos, Vector2 vel, float lifeTime) { this.pos = pos; this.vel = vel; this.lifeTime = lifeTime; }
    }

    public class MSSirenSong : Music.Song
    {
        public float? setVolume;
    }
}

namespace HUD
{
    public interface IOwnAHUD { }

    public class HudPart
    {
        public HUD hud;
        public bool slatedForDeletion;
        public HudPart(HUD hud) { this.hud = hud; }
        public virtual void Update() { }
        public virtual void Draw(float timeStacker) { }
        public virtual void ClearSprites() { }
    }

    public class DialogBox : HudPart
    {
        /// <summary>The lines queued to show, in order.</summary>
        public List<string> messages = new List<string>();
        public DialogBox(HUD hud) : base(hud) { }
        /// <summary>
        /// extraLinger is ignored here, while the game uses it to keep the line on screen longer.
        /// Interrupt likewise clears and queues with no timing.
        /// </summary>
        public void NewMessage(string text, int extraLinger) => messages.Add(text);
        public void Interrupt(string text, int extraLinger) { messages.Clear(); messages.Add(text); }
    }

    public class HUD
    {
        public IOwnAHUD owner;
        public RainWorld rainWorld;
        public FContainer[] fContainers;
        public List<HudPart> parts = new List<HudPart>();
        public DialogBox dialogBox;

        public HUD(FContainer[] fContainers, RainWorld rainWorld, IOwnAHUD owner) { this.fContainers = fContainers; this.rainWorld = rainWorld; this.owner = owner; }

        public void AddPart(HudPart part) => parts.Add(part);

        public DialogBox InitDialogBox()
        {
            if (dialogBox == null) AddPart(dialogBox = new DialogBox(this));
            return dialogBox;
        }

        /// <summary>
        /// The stub's body is empty, so the HUD gets no parts unless a hook adds them. The game's
        /// method adds the single-player HUD parts.
        /// </summary>
        public void InitSinglePlayerHud(RoomCamera cam) => On.HUD.HUD.Wrap_InitSinglePlayerHud((self, c) => { })(this, cam);

        public void Update() => On.HUD.HUD.Wrap_Update(self =>
        {
            foreach (HudPart part in self.parts.ToArray()) part.Update();
            self.parts.RemoveAll(p => p.slatedForDeletion);
        })(this);
    }
}
