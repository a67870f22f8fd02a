/*
 * Entry point of a BepInEx mod for Rain World that registers On hooks and wires up per-player
 * behaviour. A Player constructor hook attaches an IWModule and a PearlReading to each player of
 * the mod's slugcat through weak tables. Player.Update hooks then run the module's rope, typing
 * and indicator steps, and the reading's Awake, after the game's own update. For players whose
 * module has _IsIW set, tongue hooks replace attachment with creature exclusions and custom
 * sounds, and rope length changes play a crawl sound. Mod init loads sprites once and registers
 * pearl save data and the options menu; disabling the mod unregisters its enum values.
 */
using BepInEx;
using IW;
using IW.Sounds;
using MoreSlugcats;
using On;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using UnityEngine;
using static ModManager;
using static RainWorld;

namespace TheDoll
{
    [BepInPlugin(MOD_ID, "[WIP]The Seeker", "0.1.0")]
    public class Plugin : BaseUnityPlugin
    {
        private const string MOD_ID = "BelmeTix.IW";

        /// <summary>
        /// Shared by all players; every rope length change replaces it with a new loop.
        /// </summary>
        public ChunkDynamicSoundLoop centiwalk;

        /// <summary>
        /// ConditionalWeakTable holds its keys weakly, so a module is released along with its
        /// player; a lookup in these tables is how every hook recognises the mod's players.
        /// </summary>
        public static ConditionalWeakTable<Player, IWModule> IWmodule = new ConditionalWeakTable<Player, IWModule>();
        public static ConditionalWeakTable<Player, PearlReading> pearlReading = new ConditionalWeakTable<Player, PearlReading>();
        public static readonly SlugcatStats.Name IWName = new SlugcatStats.Name("IW");

        public static readonly SlugBase.Features.PlayerFeature<float> SuperJump = SlugBase.Features.FeatureTypes.PlayerFloat("slugtemplate/super_jump");
        public static readonly SlugBase.Features.PlayerFeature<bool> ExplodeOnDeath = SlugBase.Features.FeatureTypes.PlayerBool("slugtemplate/explode_on_death");

        /// <summary>
        /// IWModule's constructor reads this feature with TryGet to set _IsIW.
        /// </summary>
        public static readonly SlugBase.Features.PlayerFeature<bool> IsIW = SlugBase.Features.FeatureTypes.PlayerBool("IsIW");

        public static IWOption option;
        public static Plugin instance;

        public IWGraphics iWGraphics = new IWGraphics();
        public GenericFeature genericFeature = new GenericFeature();
        public SSOracleHooks ssoracleHooks = new SSOracleHooks();

        /// <summary>
        /// Creates the options object and the static instance before OnEnable runs;
        /// RainWorld_OnModsInit registers this same options object.
        /// </summary>
        public Plugin()
        {
            option = new IWOption(this);
            instance = this;
        }
        public void OnEnable()
        {
            On.RainWorld.OnModsInit += Extras.WrapInit(LoadResources);
            On.RainWorld.OnModsInit += RainWorld_OnModsInit;

            On.RainWorld.OnModsDisabled += RainWorld_OnModsDisabled;

            On.Player.ctor += Player_ctor;

            // Two separate Update hooks, each calling orig, so the reading step and the module
            // step each run once per player update.
            On.Player.Update += PearlReadingInit;

            //need to do a custom hook instead of SlugBases special module, cause they are made from my special module, LOL.
            On.Player.Update += Module_Update;

            On.Player.Jump += Player_Jump;
            On.Player.Die += Player_Die;

            On.Player.Tongue.AttachToTerrain += Tongue_AttachToTerrain;
            On.Player.Tongue.AttachToChunk += Tongue_AttachToChunk;
            On.Player.Tongue.increaseRopeLength += Tongue_increaseRopeLength;
            On.Player.Tongue.decreaseRopeLength += Tongue_decreaseRopeLength;

            IWEnums.RegisterValues();

            iWGraphics.Hook();
            genericFeature.Hook();
            ssoracleHooks.Hook();
        }

        public bool UnshackledCoopHookOn;

        /// <summary>
        /// Unity calls this every frame. Until a plugin whose class name is UnshackledCoop is
        /// found, all loaded plugins are searched, and that plugin is hooked once when found; if
        /// none is loaded, the search repeats every frame.
        /// </summary>
        public void Update()
        {
            if (!UnshackledCoopHookOn)
            {
                foreach (BaseUnityPlugin contentContainer in FindObjectsOfType<BaseUnityPlugin>())
                {
                    string typeFullname = contentContainer.GetType().Name;

                    if (typeFullname == "UnshackledCoop")
                    {
                        IW.Hook_UnshackledCoop.HookOn(contentContainer);
                        UnshackledCoopHookOn = true;
                    }
                }
            }
        }

        /// <summary>
        /// After the original update, and only while the player is in a room, runs RopeShot, then
        /// TypingUpdate when the typing option is on, then SetIndicator.
        /// </summary>
        private void Module_Update(On.Player.orig_Update orig, Player self, bool eu)
        {
            orig.Invoke(self, eu);
            if (IWmodule.TryGetValue(self, out var module))
            {
                if (self.room == null) { return; }
                module.RopeShot();
                if (option.cfgtypingeasteregg.Value)
                {
                    module.TypingUpdate();
                }
                module.SetIndicator();
            }
        }
        /// <summary>
        /// When _IsIW is set, this replaces the original attachment. Nothing happens if sticking is
        /// disabled or the chunk belongs to a garbage worm, fly, inspector or overseer; otherwise
        /// the tongue latches onto the chunk with a spear-stick sound. All other players get the
        /// original behaviour.
        /// </summary>
        private void Tongue_AttachToChunk(On.Player.Tongue.orig_AttachToChunk orig, Player.Tongue self, BodyChunk chunk)
        {
            if (IWmodule.TryGetValue(self.player, out var module) && module._IsIW)
            {
                if (self.disableStick) return;
                if (chunk.owner is Creature && ((chunk.owner as Creature).abstractCreature.creatureTemplate.type == CreatureTemplate.Type.GarbageWorm 
                    || (chunk.owner as Creature).abstractCreature.creatureTemplate.type == CreatureTemplate.Type.Fly 
                    || (chunk.owner as Creature).abstractCreature.creatureTemplate.type == MoreSlugcatsEnums.CreatureTemplateType.Inspector 
                    || (chunk.owner as Creature).abstractCreature.creatureTemplate.type == CreatureTemplate.Type.Overseer)) return;

                self.attachedChunk = chunk;
                self.pos = chunk.pos;
                self.mode = Player.Tongue.Mode.AttachedToObject;
                self.Attatch();
                self.player.room.PlaySound(SoundID.Spear_Stick_In_Creature, self.pos);
            }
            else orig.Invoke(self, chunk);
        }

        /// <summary>
        /// Same replacement for terrain: the tongue latches at attPos with a marble sound.
        /// </summary>
        private void Tongue_AttachToTerrain(On.Player.Tongue.orig_AttachToTerrain orig, Player.Tongue self, Vector2 attPos)
        {
            if (IWmodule.TryGetValue(self.player, out var module) && module._IsIW)
            {
                if (self.disableStick) return;
                self.terrainStuckPos = attPos;
                self.mode = Player.Tongue.Mode.AttachedToTerrain;
                self.pos = self.terrainStuckPos;
                self.Attatch();
                self.player.room.PlaySound(SoundID.SS_AI_Marble_Hit_Floor, self.pos);
            }
            else orig.Invoke(self, attPos);
        }
        /// <summary>
        /// After the original shortening, a new centipede crawl loop is made on the main body
        /// chunk, set to volume 2 and pitch 1, and updated once.
        /// </summary>
        private void Tongue_decreaseRopeLength(On.Player.Tongue.orig_decreaseRopeLength orig, Player.Tongue self, float amount)
        {
            orig.Invoke(self, amount);
            if (IWmodule.TryGetValue(self.player, out var module) && module._IsIW)
            { //Greedy eating centipede worm love this, i love him, hehe
                centiwalk = new ChunkDynamicSoundLoop(self.player.mainBodyChunk);
                centiwalk.sound = SoundID.Centipede_Crawl_LOOP;
                centiwalk.Volume = 2;
                centiwalk.Pitch = 1;
                centiwalk.Update();
            }
        }
        /// <summary>
        /// Same sound step as on shortening, run after the original lengthening.
        /// </summary>
        private void Tongue_increaseRopeLength(On.Player.Tongue.orig_increaseRopeLength orig, Player.Tongue self, float amount)
        {
            orig.Invoke(self, amount);
            if (IWmodule.TryGetValue(self.player, out var module) && module._IsIW)
            { //Greedy eating centipede worm love this, i love him, hehe
                centiwalk = new ChunkDynamicSoundLoop(self.player.mainBodyChunk);
                centiwalk.sound = SoundID.Centipede_Crawl_LOOP;
                centiwalk.Volume = 2;
                centiwalk.Pitch = 1;
                centiwalk.Update();
            }
        }

        /// <summary>
        /// Calls Awake on the player's PearlReading after every original update, not just the
        /// first.
        /// </summary>
        private void PearlReadingInit(On.Player.orig_Update orig, Player self, bool eu)
        {
            orig.Invoke(self, eu);
            if (pearlReading.TryGetValue(self, out var reading))
            {
                reading.Awake();
            }
        }

        /// <summary>
        /// Guarded by IsInit, so asset loading and save-data registration run only once even if the
        /// event fires again.
        /// </summary>
        private void RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        { 
            orig.Invoke(self);
            if (IsInit) return;
            IsInit = true;

            Futile.atlasManager.LoadAtlas("atlases/IW-HeadA");
            Futile.atlasManager.LoadAtlas("atlases/IW-PlayerFaceA");
            Futile.atlasManager.LoadAtlas("atlases/IW-LegsA");
            Futile.atlasManager.LoadAtlas("atlases/IW-PlayerArm0");
            Futile.atlasManager.LoadAtlas("atlases/IW-Tail");
            Futile.atlasManager.LoadAtlas("atlases/IW-Gown");
            Futile.atlasManager.LoadAtlas("atlases/IW-Hook");

            Futile.atlasManager.LoadAtlas("atlases/DefaultPlayerFaceA");

            Futile.atlasManager.LoadImage("illustrations/iw_icon");
            Futile.atlasManager.LoadImage("illustrations/fp_icon");

            Futile.atlasManager.LoadImage("illustrations/PebblesGown");
            Futile.atlasManager.LoadImage("illustrations/DoomGown");
            Futile.atlasManager.LoadImage("illustrations/NSHGown");
            Futile.atlasManager.LoadImage("illustrations/SRSGown");
            Futile.atlasManager.LoadImage("illustrations/SOSGown");

            // Registers the pearl record save data for the mod's slugcat with the save system.
            CustomSaveTx.DeathPersistentSaveDataRx.AppplyTreatment(new PearlReadSession(IWName));

            // A failure to register the options menu is logged and does not stop init.
            try
            {
                MachineConnector.SetRegisteredOI(MOD_ID, option);           
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log($"IW options failed init error {option}{e}");
            }
        }
        /// <summary>
        /// Unregisters the enum values only when this mod is among those being disabled.
        /// </summary>
        private void RainWorld_OnModsDisabled(On.RainWorld.orig_OnModsDisabled orig, RainWorld self, ModManager.Mod[] newlyDisabledMods)
        {
            orig.Invoke(self, newlyDisabledMods);
            foreach (var mod in newlyDisabledMods)
            {
                if (mod.id == MOD_ID)
                {
                    IWEnums.UnregisterValues();
                    break;
                }
            }
        }

        /// <summary>
        /// Modules are attached only to players whose slugcat name equals IWName. Players with
        /// _IsIW set are also given a tongue with index 0 if they lack one, since RopeCheck and
        /// RopeShot read it.
        /// </summary>
        private void Player_ctor(On.Player.orig_ctor orig, Player self, AbstractCreature abstractCreature, World world)
        {
            orig.Invoke(self, abstractCreature, world);

            // When the player is IW, import the built-in module
            if (self.slugcatStats.name == IWName)
            {
                IWmodule.Add(self, new IWModule(self));
                pearlReading.Add(self, new PearlReading(self));
            }
            if (IWmodule.TryGetValue(self, out var module) && module._IsIW)
            {
                if (module.indicator != null)
                {
                    module.indicator = null;
                }

                if (self.tongue is null)
                {
                    self.tongue = new Player.Tongue(self, 0);
                }
            }
        }

        public bool IsInit;

        private void LoadResources(RainWorld rainWorld)
        {
        }
        /// <summary>
        /// After the original jump, the boost is multiplied by 1.1 for players with _IsIW set, so a
        /// boost of 10 becomes 11.
        /// </summary>
        private void Player_Jump(On.Player.orig_Jump orig, Player self)
        {
            orig.Invoke(self);
            if (IWmodule.TryGetValue(self, out var module) && module._IsIW)
            {
                self.jumpBoost *= 1.1f;
            }
        }

        private void Player_Die(On.Player.orig_Die orig, Player self)
        {
            orig.Invoke(self);
        }

        public static bool recordLoaded = false;
    }
}
