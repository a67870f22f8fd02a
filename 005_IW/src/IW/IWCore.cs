/*
 * Draws a player-linked ring around a pearl, a HUD ring for a countdown, and pop-in reading icons;
 * it also defines the mod's options menu, keeps a list of read pearl types in the death-persistent
 * save string, and spawns glyph labels while typing. CustomIndicator sizes its ring from which
 * player grasps the pearl and tests that player's slugcat name against Plugin.IWName. DurationHUD
 * scales its ring by Plugin.option.cfgduration, which IWOption binds. ReadingIcon shows its arrow
 * from the static PearlReading.reader flag. PearlReadRecord must be hooked once, and each new
 * SaveState replaces its list before saving or loading uses it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Security.Permissions;
using BepInEx;
using UnityEngine;
using System.Text.RegularExpressions;
using RWCustom;
using MoreSlugcats;
using SlugBase.Features;
using static SlugBase.Features.FeatureTypes;
using SlugBase;
using Menu.Remix.MixedUI;
using System.Linq;
using TheDoll;

namespace IW
{
    /// <summary>
    /// Fourteen sprites, all shown or hidden by isThereDataPearl: a faint circle and twelve
    /// rotating dashes centred on pearl, and a line between the player's body and endPos. The class
    /// never assigns pearl or isThereDataPearl; their values come from outside it.
    /// </summary>
    public class CustomIndicator : CosmeticSprite
    {
        /// <summary>
        /// Anchors the line's start and is the player whose two grasps are checked for releasing
        /// the pearl.
        /// </summary>
        public Player self;
        public List<DataPearl> roomPealr;
        public PhysicalObject pearl;
        public int firstSprite;

        public Vector2? SetPos;
        /// <summary>
        /// startPos and endPos are the line's ends; Update turns them into linkPos, linkDirection
        /// and linkLength.
        /// </summary>
        public Vector2 startPos;
        public Vector2 endPos;
        public Vector2 linkDirection;
        public Vector2 linkPos;
        public float linkLength;
        public Color color;
        /// <summary>
        /// Degrees added to every dash angle, advanced by one per update, so the dash ring turns
        /// slowly.
        /// </summary>
        public int rotate;

        /// <summary>
        /// Eased progress of the current grow or shrink; it climbs 0.05 per update and stops once
        /// past 0.95, ending near 1.
        /// </summary>
        public float changeCounter;
        /// <summary>
        /// Circle scale and dash ring size: 7.5 at rest, easing to 1.5 while the pearl is held.
        /// </summary>
        public float setRad;
        /// <summary>
        /// True from the first update in which a qualifying player holds the pearl until self no
        /// longer grasps it; it restarts the easing at each change.
        /// </summary>
        public bool radChanged;

        public bool isThereDataPearl;

        /// <summary>
        /// Static, so every instance shares it: the radius captured when a hold begins, used as the
        /// shrink's starting point.
        /// </summary>
        public static float currentRad;

        public CustomIndicator(Player owner) {
            self = owner;
            radChanged = false;
            rotate = 0;
            changeCounter = 0f;
            setRad = 7.5f;
            roomPealr = new List<DataPearl>();
        }

        /// <summary>
        /// Eases out by feeding sin(counter * π/2) to Lerp; counter 0 gives from, 1 gives to. From
        /// 7.5 to 1.5 at counter 0.5: sin(0.785) ≈ 0.707, so 7.5 - 6 * 0.707 ≈ 3.26.
        /// </summary>
        public float ChangeRad(float from, float to, float counter) {
            return Mathf.Lerp(from, to, Mathf.Sin(1.570750f * counter));
        }

        /// <summary>
        /// InitiateSprites passes null, so the sprites land in the BackgroundShortcuts layer.
        /// </summary>
        public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
        {
            if (newContatiner == null)
            {
                newContatiner = rCam.ReturnFContainer("BackgroundShortcuts");
            }
            base.AddToContainer(sLeaser, rCam, newContatiner);
        }

        /// <summary>
        /// Slot 0 is the VectorCircle ring, slot 1 the Hologram link line, and slots 2 to 13 the
        /// dashes.
        /// </summary>
        public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            color = new Color(0.8f, 0f, 0f);
            sLeaser.sprites = new FSprite[14];
            sLeaser.sprites[0] = new FSprite("Futile_White", true)
            {
                shader = rCam.game.rainWorld.Shaders["VectorCircle"],
                color = this.color
            };
            sLeaser.sprites[1] = new FSprite("pixel", true)
            {
                shader = rCam.game.rainWorld.Shaders["Hologram"],
                color = this.color
            };

            for (int i = 2; i < sLeaser.sprites.Length; i++)
            {
                sLeaser.sprites[i] = new FSprite("pixel", true)
                {
                    color = this.color
                };
            }
            AddToContainer(sLeaser, rCam, null);
        }

        public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {

            // The circle stays at 0.04 alpha until a hold begins, then brightens toward 0.20 as
            // changeCounter rises.
            sLeaser.sprites[0].alpha = !radChanged ? 0.04f : Mathf.Lerp(0.04f, 0.20f, changeCounter) ;
            sLeaser.sprites[0].scale = setRad;
            // Without a pearl the circle and dashes keep their last screen positions.
            if (pearl != null)
            {
                sLeaser.sprites[0].x = Vector2.Lerp(pearl.firstChunk.lastPos, pearl.firstChunk.pos, timeStacker).x - camPos.x;
                sLeaser.sprites[0].y = Vector2.Lerp(pearl.firstChunk.lastPos, pearl.firstChunk.pos, timeStacker).y - camPos.y;
            }

            // The one-pixel sprite is stretched into a 4-wide bar as long as the link, placed at
            // its midpoint and turned along its direction.
            sLeaser.sprites[1].scaleX = 4;
            sLeaser.sprites[1].scaleY = linkLength;
            sLeaser.sprites[1].x = linkPos.x - camPos.x;
            sLeaser.sprites[1].y = linkPos.y - camPos.y;
            sLeaser.sprites[1].rotation = Custom.VecToDeg(linkDirection.normalized);

            // Ties the dash ring to the circle scale: 63 units at rest (8.4 * 7.5), 12.6 when
            // shrunk (8.4 * 1.5).
            float dashRadius = 8.4f * setRad;
            for (int i = 2; i < sLeaser.sprites.Length; i ++)
            {
                // Spreads twelve dashes 30° apart, then adds rotate: sprite 2 sits at 30° + rotate
                // and sprite 13 at 360° + rotate.
                float dashAngle = (i - 1) / (float)(sLeaser.sprites.Length - 2) * 360f + rotate;
                if (pearl != null)
                {
                    Vector2 a = Vector2.Lerp(pearl.firstChunk.lastPos,  pearl.firstChunk.pos, timeStacker) + dashRadius * Custom.DegToVec(dashAngle);
                    sLeaser.sprites[i].x = a.x - camPos.x;
                    sLeaser.sprites[i].y = a.y - camPos.y;
                }
                sLeaser.sprites[i].scaleX = 4f;
                sLeaser.sprites[i].scaleY = 8f;
                // Each dash is turned by its own angle, so it keeps the same bearing relative to
                // the centre as the ring spins.
                sLeaser.sprites[i].rotation = dashAngle;
            }

            // Hides all fourteen sprites, line included, whenever isThereDataPearl is false.
            for (int j = 0; j < sLeaser.sprites.Length; j++) sLeaser.sprites[j].isVisible = isThereDataPearl;

            base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
        }


        public override void Update(bool eu)
        {
            base.Update(eu);
            if (this.room != null)
            {
                // These use the previous update's startPos, since startPos is refreshed below, so
                // the line trails the body by one update.
                this.linkPos = Vector2.Lerp(startPos, endPos, 0.5f);
                this.linkDirection = endPos - startPos;
                this.linkLength = Custom.Dist(startPos, endPos);

                // Counts 0 through 360 and wraps to 0, which is 361 steps per turn.
                if (rotate < 360) rotate++;
                else rotate = 0;

                if (changeCounter <= 0.95f)
                {
                    changeCounter += 0.05f;
                }

                if (isThereDataPearl)
                {
                    // Any grabber that is a Player whose slugcat name equals Plugin.IWName counts.
                    // The first such update captures the current radius and restarts the counter;
                    // later ones shrink from it toward 1.5.
                    if (pearl != null && pearl.grabbedBy != null)
                    {
                        for (int i = 0; i < pearl.grabbedBy.Count; i++)
                        {
                            if (pearl.grabbedBy[i].grabber is Player && (pearl.grabbedBy[i].grabber as Player).slugcatStats.name == Plugin.IWName)
                            {
                                if (!radChanged)
                                {
                                    currentRad = setRad;
                                    radChanged = true;
                                    changeCounter = 0f;

                                }
                                else
                                {
                                    setRad = ChangeRad(currentRad, 1.5f, changeCounter);
                                }
                            }
                        }
                    }

                    // Checks only self's first two grasps. When neither holds the pearl, it ends
                    // any hold state and grows from 1.5 back to 7.5. Once the counter nears 1,
                    // this leaves the radius steady at 7.5.
                    if (self.grasps == null || !(self.grasps[0] != null && self.grasps[0].grabbed == pearl || self.grasps[1] != null && self.grasps[1].grabbed == pearl))
                    {
                        if (radChanged)
                        {
                            radChanged = false;
                            changeCounter = 0f;
                        }
                        setRad = ChangeRad(1.5f, 7.5f, changeCounter);
                    }

                }

                // If the player has left the room, startPos collapses onto endPos, so the line
                // shrinks to zero length.
                if (this.self.room != null)
                {
                    startPos = this.self.mainBodyChunk.pos;
                }
                else startPos = this.endPos;

                // With no pearl, endPos falls back to the world origin.
                if (!isThereDataPearl) endPos = Vector2.zero;
            }
        }
    }

    /// <summary>
    /// HUD ring showing module.duration against the configured maximum; the ring follows a lagging
    /// copy of the value.
    /// </summary>
    public class DurationHUD : HUD.HudPart
    {
        public FSprite[] sprites;
        public IWModule module;
        /// <summary>
        /// lastDuration divided by the configured duration, used as the ring sprite's alpha.
        /// </summary>
        public float fullfill;
        public Vector2 pos;
        public Color lrpColor;
        /// <summary>
        /// Displayed value. It steps down toward module.duration by 0.05 per update but jumps
        /// straight up to it when it rises.
        /// </summary>
        public float lastDuration;
        public DurationHUD(HUD.HUD hud, IWModule module) : base(hud)
        {
            this.hud = hud;
            this.module = module;
            lastDuration = module.duration;
            // Fixed screen position, shifted by the game's safe-screen offset.
            pos = new Vector2(60f, 160f) + this.hud.rainWorld.options.SafeScreenOffset;
            fullfill = 1f;
            lrpColor = Color.white;
            InitiateSprites();
        }

        public void InitiateSprites()
        {
            // Slot 0 is the ring, slot 1 the icon shown while duration is positive, slot 2 a red
            // icon shown once it reaches zero.
            sprites = new FSprite[3];
            sprites[0] = new FSprite("Futile_White", true);
            sprites[0].scale = 3f;
            sprites[0].alpha = 1f;
            sprites[0].shader = hud.rainWorld.Shaders["HoldButtonCircle"];
            sprites[0].SetPosition(pos);
            sprites[1] = new FSprite("SurvivorB", true);
            sprites[1].scale = 1f;
            sprites[1].SetPosition(pos);
            sprites[2] = new FSprite("HunterB", true);
            sprites[2].scale = 1f;
            sprites[2].isVisible = false;
            sprites[2].color = Color.red;
            sprites[2].SetPosition(pos);
            // All three go into hud.fContainers[1]; ClearSprites removes them again.
            foreach (FSprite i in sprites) hud.fContainers[1].AddChild(i);
        }

        public override void Draw(float timeStacker)
        {
            base.Draw(timeStacker);

            sprites[0].alpha = fullfill;
            sprites[0].color = lrpColor;

            sprites[1].color = lrpColor;
            sprites[1].isVisible = module.duration > 0f;
            sprites[2].isVisible = module.duration <= 0f;
        }

        public override void Update()
        {
            base.Update();
            // For example, lastDuration 5 with a configured duration of 10 gives 0.5.
            fullfill = lastDuration / Plugin.option.cfgduration.Value;
            // RingUpdate runs only while the displayed value differs from the real one.
            if (lastDuration != module.duration) RingUpdate();
        }

        public void RingUpdate()
        {
            // If a 0.05 step lands below module.duration, the next call takes the else branch and
            // snaps up to it.
            if (lastDuration > module.duration)
            {
                lastDuration -= 0.05f;
            }
            else
            {
                lastDuration = module.duration;
            }
            // Turns red while the displayed value trails by at least about 0.6. A lag of 5.9
            // truncates to 0 (white), while 6 gives 1 (red). After a sudden drop of 2, the ring
            // stays red for roughly (2 - 0.6) / 0.05 = 28 updates.
            float lag = 10f * (lastDuration - module.duration);
            lrpColor = (int)(lag - 5f) > 0 ? Color.red : Color.white;
        }

        public override void ClearSprites()
        {
            base.ClearSprites();
            foreach (FSprite i in sprites) i.RemoveFromContainer();
        }
    }
    /// <summary>
    /// Icon that eases its scale from 0 to 1 on appearing, eases back to 0 once shallFade is set,
    /// then marks itself for deletion.
    /// </summary>
    public class ReadingIcon : CosmeticSprite
    {
        public bool reader;
        public float setScale;
        /// <summary>
        /// One-shot move: the next Update copies it into pos and clears it.
        /// </summary>
        public Vector2? setPos;
        public bool shallFade;
        /// <summary>
        /// Shared by the grow and fade easings; the first fading update resets it to 0 once,
        /// guarded by changed.
        /// </summary>
        public float changeCounter;
        public bool changed;
        public ReadingIcon(Vector2 pos, bool reader)
        {
            this.pos = pos;
            this.lastPos = pos;
            this.reader = reader;
            setScale = 0f;
            shallFade = false;
            changed = false;
            changeCounter = 0f;
        }

        /// <summary>
        /// InitiateSprites passes null, so the icon draws in the HUD layer.
        /// </summary>
        public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
        {
            if (newContatiner == null)
            {
                newContatiner = rCam.ReturnFContainer("HUD");
            }
            base.AddToContainer(sLeaser, rCam, newContatiner);
        }

        public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            sLeaser.sprites = new FSprite[2];
            // reader picks which of the two illustrations is shown.
            sLeaser.sprites[0] = new FSprite(reader ? "illustrations/fp_icon" : "illustrations/iw_icon", true);
            sLeaser.sprites[0].color = UnityEngine.Color.white;
            sLeaser.sprites[0].anchorX = 0.5f;
            sLeaser.sprites[0].anchorY = 0.5f;

            // Bottom-anchored, so the arrow extends upward from its point 30 units above the
            // icon's centre.
            sLeaser.sprites[1] = new FSprite("Multiplayer_Arrow", true);
            sLeaser.sprites[1].color = UnityEngine.Color.white;
            sLeaser.sprites[1].anchorX = 0.5f;
            sLeaser.sprites[1].anchorY = 0f;
            sLeaser.sprites[1].shader = rCam.room.game.rainWorld.Shaders["Hologram"];

            this.AddToContainer(sLeaser, rCam, null);
        }

        public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            Vector2 drawPos = Vector2.Lerp(this.lastPos, this.pos, timeStacker);
            sLeaser.sprites[0].x = drawPos.x - camPos.x;
            sLeaser.sprites[0].y = drawPos.y - camPos.y;
            sLeaser.sprites[0].isVisible = true;
            sLeaser.sprites[0].scale = this.setScale;

            sLeaser.sprites[1].x = drawPos.x - camPos.x;
            sLeaser.sprites[1].y = drawPos.y + 30f - camPos.y;
            // The arrow shows only when this icon's reader flag matches PearlReading.reader, so
            // icons with opposite flags never both show arrows.
            sLeaser.sprites[1].isVisible = reader ? PearlReading.reader : !PearlReading.reader;
            sLeaser.sprites[1].scale = this.setScale;

            base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
        }

        /// <summary>
        /// Maps t in 0..1 to a fast-then-slow 0..1 curve, normalised so t = 1 gives exactly 1. With
        /// pow 3 and t = 0.5: 1 - 1/3.375 ≈ 0.704, divided by 1 - 1/8 = 0.875, gives ≈ 0.804.
        /// </summary>
        public static float GetPowLerpParam(float t, float pow = 3f)
        {
            float val1 = 1f / Mathf.Pow(t + 1f, pow);
            float val2 = 1f / Mathf.Pow(1f + 1f, pow);
            return (1f - val1) / (1f - val2);
        }

        public override void Update(bool eu)
        {
            base.Update(eu);
            if (this.room != null)
            {
                if (changeCounter <= 0.95f)
                {
                    changeCounter += 0.05f;
                }
                if (!shallFade)
                {
                    setScale = UnityEngine.Mathf.Lerp(0f, 1f, GetPowLerpParam(changeCounter));
                }
                if (shallFade)
                {
                    // The counter has already been advanced this update before the reset, so the
                    // fade's first frame uses 0 and keeps the scale at 1.
                    if (!changed)
                    {
                        changeCounter = 0f;
                        changed = true;
                    }
                    setScale = UnityEngine.Mathf.Lerp(1f, 0f, GetPowLerpParam(changeCounter));
                }
            }
            if (this.setPos != null)
            {
                this.pos = (Vector2)this.setPos;
                this.setPos = null;
            }
            // Deletion waits for the fade to bring the scale under 0.05, so a growing icon is
            // never removed.
            if (shallFade && setScale < 0.05f)
            {
                this.slatedForDeletetion = true;
            }
        }

    }
    /// <summary>
    /// Remix options: the constructor binds six configurables and Initialize lays out their
    /// controls on two tabs.
    /// </summary>
    public class IWOption : OptionInterface
    {
        public Configurable<bool> cfghalodisplay;
        public Configurable<int> cfgduration;
        public Configurable<string> cfggowntype;
        public Configurable<bool> cfgslugface;
        public Configurable<KeyCode> cfgrelocate;
        public Configurable<bool> cfgtypingeasteregg;
        public readonly Plugin instance;
        public ConfigurableInfo configInfo;

        UIelement[] UI1;
        UIelement[] UI2;
        public IWOption(Plugin instance)
        {
            configInfo = null;
            this.instance = instance;
            // The keys are the saved option names and the second arguments are their defaults.
            cfghalodisplay = config.Bind("Halo_Display", true, configInfo);
            cfgduration = config.Bind("IW_Duration", 10, configInfo);
            cfggowntype = config.Bind("IW_Gown_Type", "Default robe", configInfo);
            cfgslugface = config.Bind("IW_Use_SlugFace", false, configInfo);
            cfgrelocate = config.Bind("Relocate_Key", KeyCode.RightControl, configInfo);
            cfgtypingeasteregg = config.Bind("Enable_Easteregg", false, configInfo);
        }

        public override void Initialize()
        {

            base.Initialize();
            InGameTranslator igt = Custom.rainWorld.inGameTranslator;
            var tabGen = new OpTab(this, igt.Translate("Generic"));
            var tabControl = new OpTab(this, igt.Translate("Control"));
            this.Tabs = new OpTab[]
            {
                tabGen,
                tabControl
            };
            // Elements are placed by absolute coordinates, not by list order.
            UI1 = new UIelement[]
            {
                new OpLabel(10f, 550f, igt.Translate("Generic Option"), true),
                new OpLabel(30f, 380f, igt.Translate("Enable Halo Display"), false),
                new OpCheckBox(cfghalodisplay, new Vector2(130f,380f)),
                new OpLabel(30f, 500f, igt.Translate("Adjust the duration of damage resistance"), false),
                new OpSlider(cfgduration, new Vector2(30f,470f), 5, false){max = 50, description = null},
                new OpLabel(10f, 420f, igt.Translate("Cosmetic Options"), true),
                new OpLabel(30f, 340f, igt.Translate("Change Robe Appearance"), true),
                new OpLabel(30f, 320f, igt.Translate("No, you don't want to cosplay an escaped iterator puppet...don't you?"), false),
                new OpLabel(30f, 300f, igt.Translate("It's recommended to enjoy this feature along with iterator themed DMS skins."), false),
                new OpListBox(cfggowntype, new Vector2(30f, 120f), 180f, new List<ListItem>(){
                    new ListItem("Default robe", igt.Translate("Default robe"), 2147483647),
                    new ListItem("Five Pebbles robe",igt.Translate("Five Pebbles robe"), 2147483647),
                    new ListItem("Past Moon robe",igt.Translate("Past Moon robe"), 2147483647),
                    new ListItem("Shattered Moon cloak",igt.Translate("Shattered Moon cloak"), 2147483647),
                    new ListItem("NSH robe",igt.Translate("NSH robe"), 2147483647),
                    new ListItem("SRS robe",igt.Translate("SRS robe"), 2147483647),
                    new ListItem("SOS robe",igt.Translate("SOS robe"), 2147483647),
                }, 7, true),
                new OpLabel(30f, 80f, igt.Translate("Use Slugcat Face"), false),
                new OpCheckBox(cfgslugface, new Vector2(160f,80f))
            };
            tabGen.AddItems(UI1);
            UI2 = new UIelement[]
            {
                new OpLabel(10f, 550f, igt.Translate("Control"), true),
                new OpLabel(30f, 500, igt.Translate("Pearl Relocating Key Bind"), false),
                new OpKeyBinder(cfgrelocate, new Vector2(210f, 495f), new Vector2(150f, 30f), bigText: true, OpKeyBinder.BindController.AnyController),
                new OpLabel(30f, 470, igt.Translate("Typing easter egg?"), false),
                new OpCheckBox(cfgtypingeasteregg, new Vector2(160f, 465f))
            };
            tabControl.AddItems(UI2);
        }

    }
    /// <summary>
    /// Keeps the read pearl types inside the death-persistent save string under the key
    /// PEARREADRECORD.
    /// </summary>
    public class PearlReadRecord
    {
        public List<DataPearl.AbstractDataPearl.DataPearlType> pearlList;   // 已读珠列表
        /// <summary>
        /// Returns the same list object as pearlList, so changes through either name are shared.
        /// </summary>
        public List<DataPearl.AbstractDataPearl.DataPearlType> readList { get { return pearlList;} }


        /// <summary>
        /// Stops Hook from attaching the same handlers twice.
        /// </summary>
        public bool hooked;

        public string origData;         // 读取的存储数据

        /// <summary>
        /// Attaches the three save hooks; repeated calls do nothing once hooked is set.
        /// </summary>
        public void Hook()
        {
            if (!hooked)
            {
                On.SaveState.ctor += SaveState_ctor;
                On.DeathPersistentSaveData.FromString += DeathPersistentSaveData_FromString;
                On.DeathPersistentSaveData.SaveToString += DeathPersistentSaveData_SaveToString;
                hooked = true;
            }
        }

        /// <summary>
        /// After the game builds its string, appends one segment such as
        /// PEARREADRECORD&lt;dpB&gt;X, Y&lt;dpA&gt;. An empty list gives
        /// PEARREADRECORD&lt;dpB&gt;&lt;dpA&gt;. Nothing is appended if the key is already present,
        /// so the segment is not duplicated.
        /// </summary>
        private string DeathPersistentSaveData_SaveToString(On.DeathPersistentSaveData.orig_SaveToString orig, DeathPersistentSaveData self, bool saveAsIfPlayerDied, bool saveAsIfPlayerQuit)
        {
            string result = orig.Invoke(self, saveAsIfPlayerDied, saveAsIfPlayerQuit);
            //保存时写入存档数据
            if (!result.Contains("PEARREADRECORD"))
            {
                result += "PEARREADRECORD<dpB>";
                for (int i = 0; i < pearlList.Count; i++)
                {
                    result += pearlList?[i].ToString();
                    if (i < pearlList.Count - 1)
                    {
                        result += ", ";
                    }
                }

                result += "<dpA>";
            }
            return result;
        }

        /// <summary>
        /// Lets the game parse first, then scans the same string in &lt;dpA&gt;-ended pieces, each
        /// split into key and value at &lt;dpB&gt;.
        /// </summary>
        private void DeathPersistentSaveData_FromString(On.DeathPersistentSaveData.orig_FromString orig, DeathPersistentSaveData self, string s)
        {
            orig.Invoke(self, s);
            //读取存档保存时的已读珠数据
            string[] pieces = Regex.Split(s, "<dpA>");
            for (int i = 0; i < pieces.Length; i++)
            {
                bool keepAsUnrecognized = false;
                string[] keyAndValue = Regex.Split(pieces[i], "<dpB>");
                string key = keyAndValue[0];
                if (key == "PEARREADRECORD")
                {
                    // The saved record replaces the current list rather than adding to it.
                    pearlList.Clear();
                    foreach (string text in keyAndValue[1].Split(new char[]
                    {
                        ','
                    }))
                    {
                        // Splitting on the comma keeps the leading space from the ", " separator,
                        // which Trim removes.
                        if (text != string.Empty)
                        {
                            DataPearl.AbstractDataPearl.DataPearlType dataPearlType = new DataPearl.AbstractDataPearl.DataPearlType(text.Trim(), true);
                            // Names that produce a negative Index are dropped.
                            if (dataPearlType.Index >= 0)
                            {
                                pearlList.Add(dataPearlType);
                            }
                        }
                    }
                    // Keeps the raw value text alongside the parsed list.
                    origData = keyAndValue[1];
                }
                else
                {
                    keepAsUnrecognized = false;
                }
                // Pieces that are not the record are already kept in unrecognizedSaveStrings by the
                // game's own loader, so they are not added again here.
                if (keepAsUnrecognized && pieces[i].Trim().Length > 0 && keyAndValue.Length >= 1)
                {
                    self.unrecognizedSaveStrings.Add(pieces[i]);
                }
            }
        }

        /// <summary>
        /// Every new SaveState starts with a fresh empty list, which the save and load hooks then
        /// fill and read.
        /// </summary>
        private void SaveState_ctor(On.SaveState.orig_ctor orig, SaveState self, SlugcatStats.Name saveStateNumber, PlayerProgression progression)
        {
            orig.Invoke(self, saveStateNumber, progression);
            pearlList = new List<DataPearl.AbstractDataPearl.DataPearlType>();
        }
    }
    /// <summary>
    /// Typing mode for the player: pressing pickup adds a random glyph label above the body, and
    /// leaving the mode destroys them all.
    /// </summary>
    public class TypingModule
    {
        public Player self;
        public bool isTyping;
        public GlyphLabel label;
        public Vector2 labelPos;
        public List<GlyphLabel> labelList = new List<GlyphLabel>();

        /// <summary>
        /// glyphIndex serves as the layout loop counter.
        /// </summary>
        public int glyphIndex, num2;
        public int testseed;
        public TypingModule(Player player) {
            self = player;
        }

        /// <summary>
        /// Everything here needs the player to be in a room.
        /// </summary>
        public void TypingUpdate() {
            if (self.room == null) return;
            // LeftControl turns typing on; LeftAlt turns it off only while typing. With both held,
            // the mode ends off.
            if (Input.GetKey(KeyCode.LeftControl)) {
                isTyping = true;
            }
            if (isTyping && Input.GetKey(KeyCode.LeftAlt)) {
                isTyping=false;
            }
            if (!isTyping) {
                if (labelList.Count > 0) {
                    // Iterates over a copy, because entries are removed from labelList inside the
                    // loop.
                    foreach (GlyphLabel listEach in labelList.ToArray()) {
                        if (listEach != null) {
                            listEach.Destroy();
                            labelList.Remove(listEach);
                        }
                    }
                }
            }
            if (isTyping) {
                labelPos = self.mainBodyChunk.pos + new Vector2(-10, 100);
                // input[0] is this frame and input[1] the previous one, so one glyph is added per
                // press, not per held frame.
                if (self.input[0].pckp && !self.input[1].pckp) {
                    testseed = 50;
                    // Caps the labels at 50, which is five rows of ten in the layout below.
                    if (labelList.Count < 50) {
                        label = new GlyphLabel(labelPos, GlyphLabel.RandomString(1, 1, testseed, false));
                        label.color = self.ShortCutColor();
                        label.lastScale = 1;
                        labelList.Add(label);
                        self.room.AddObject(label);
                    }
                }
                if (labelList.Count > 0) {
                    for (glyphIndex = 0; glyphIndex < labelList.Count; glyphIndex++) {
                        // Lays the glyphs out in rows of ten, 20 units apart, each new row 20
                        // units lower; the 13th glyph (index 12) sits at column 2 of row 1, offset
                        // (30, 80) from the body.
                        labelList[glyphIndex].setPos = self.mainBodyChunk.pos + new Vector2(-10 + (20 * (glyphIndex % 10)), 100 - (20 * (glyphIndex / 10)));
                    }
                }
            }
        }
    }
}
