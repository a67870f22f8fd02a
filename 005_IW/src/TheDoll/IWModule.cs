/*
 * Holds per-player behaviour for the mod's slugcat and a save record of pearl types. The plugin
 * creates one IWModule per player and drives it on each player update in a fixed order: RopeShot,
 * then TypingUpdate when the typing option is on, then SetIndicator. Each step reads the player's
 * room and input and keeps its own state in fields between updates. SetIndicator looks for a data
 * pearl in the room and keeps a CustomIndicator line from the player to it. TypingUpdate and
 * ShowLabel build a grid of up to 50 glyph labels and emoji above the player while typing mode is
 * on. PearlReadSession stores a list of pearl types as one comma-separated string in
 * death-persistent save data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IW;
using MoreSlugcats;
using System.Runtime.CompilerServices;
using Mono.Cecil;
using IW.Sounds;

namespace TheDoll
{
    public class IWModule
    {
        /// <summary>
        /// The player this module belongs to; every method reads its room, input and body chunks
        /// through this field.
        /// </summary>
        public Player self;
        /// <summary>
        /// Set once in the constructor; the plugin's tongue and jump hooks change behaviour only
        /// when it is true.
        /// </summary>
        public readonly bool _IsIW;

        public List<DataPearl> roomPearlList = new List<DataPearl>();
        /// <summary>
        /// Line from the player to a found pearl, null while no pearl is tracked; SetIndicator
        /// creates, updates and destroys it.
        /// </summary>
        public CustomIndicator indicator;

        /// <summary>
        /// True from the update that fires the tongue until the tongue is back in Retracted mode,
        /// so a new jump press cannot shoot again while it is out.
        /// </summary>
        public bool shot;
        /// <summary>
        /// Set when a scan in SetIndicator hits a data pearl, and reset whenever no indicator or no
        /// pearl is held, so scanning resumes on the next call.
        /// </summary>
        public bool pearlScanned;

        /// <summary>
        /// Starts at the configured duration and drops by one for each deflected spear.
        /// </summary>
        public float duration;
        /// <summary>
        /// Cooldown, counted in SetIndicator calls, after the relocate key drops the indicator; it
        /// counts down from 10, and the key is ignored until it reaches 0.
        /// </summary>
        public int switchCounter;

        /// <summary>
        /// Typing mode flag: LeftControl turns it on and LeftAlt turns it off in TypingUpdate.
        /// </summary>
        public bool isTyping = false;
        public bool keyPressed = false;

        /// <summary>
        /// Static, so shared by all players; SetIndicator clears it when the indicator is removed
        /// for death, a room change, or a pearl leaving its room.
        /// </summary>
        public static string currentPearl = "";

        /// <summary>
        /// Glyph labels in typing order; entry i is laid out at column i % 10 and row i / 10, and
        /// ShowLabel caps the count at 50.
        /// </summary>
        public List<CustomGlyphLabel> labelList = new List<CustomGlyphLabel>();
        public List<CustomEmoji> emojiList = new List<CustomEmoji>();
        /// <summary>
        /// emojiPosList[k] holds the labelList slot taken when emojiList[k] was added, so each
        /// emoji is drawn over its own slot.
        /// </summary>
        public List<int> emojiPosList = new List<int>();

        public CustomGlyphLabel label;
        public CustomEmoji emoji;
        public CustomCursor cursor;

        /// <summary>
        /// Spawn position for new labels and the cursor, set to 10 left and 20 above the body on
        /// each typing update.
        /// </summary>
        public Vector2 labelPos;

        public int glyphIndex = 0;
        public int emojiIndex = 0;

        /// <summary>
        /// Seed passed to ShowLabel: a value below 1000 selects a glyph, 1000 or more selects emoji
        /// number seed - 1000, and 999 adds nothing.
        /// </summary>
        public int testseed = 0;

        public KeyCode typeKey;

        public int lastnum;

        /// <summary>
        /// Seed for each typing key; CheckKeyPressed reads values from here and SelectSeed returns
        /// the same numbers. After the 1000 offset, keys K through Alpha5 give emoji 0 through 11.
        /// </summary>
        public Dictionary<KeyCode, int> GetSeed = new Dictionary<KeyCode, int>()
            {
                {KeyCode.Q, 1 },
                {KeyCode.W, 2 },
                {KeyCode.E, 3 },
                {KeyCode.K, 1000 },
                {KeyCode.L, 1001 },
                {KeyCode.Space, 1002 },
                {KeyCode.G, 1003 },
                {KeyCode.H, 1004 },
                {KeyCode.A, 1005 },
                {KeyCode.S, 1006 },
                {KeyCode.Alpha1, 1007 },
                {KeyCode.Alpha2, 1008 },
                {KeyCode.Alpha3, 1009 },
                {KeyCode.Alpha4, 1010 },
                {KeyCode.Alpha5, 1011 },
            };

        /// <summary>
        /// Builds the module for one player. _IsIW is true when TryGet finds the IsIW feature for
        /// this player; the feature's value itself is discarded.
        /// </summary>
        public IWModule(Player player)
        {
            self = player;
            pearlScanned = false;
            switchCounter = 0;
            duration = Plugin.option.cfgduration.Value;

            _IsIW = Plugin.IsIW.TryGet(self, out var _);

            if (roomPearlList.Count > 0)
            {
                roomPearlList.Clear();
            }
        }

        //boing!!
        public bool DeflectSpear(Spear spear)
        {
            // Bounces a spear off the player at the cost of one duration point. The spear is freed
            // and sent back at half the player's velocity reversed, plus a random direction scaled
            // by 0.1 to 0.4 of the player's speed. For example, a player moving at (10, 0) gives
            // (-5, 0) plus a random vector of length 1 to 4. Always returns false.
            duration -= 1;
            spear.room.PlaySound(SoundID.Spear_Bounce_Off_Creauture_Shell, self.firstChunk);
            spear.vibrate = 20;
            spear.ChangeMode(Weapon.Mode.Free);
            spear.firstChunk.vel = self.firstChunk.vel * -0.5f + RWCustom.Custom.DegToVec(UnityEngine.Random.value * 360f) * UnityEngine.Mathf.Lerp(0.1f, 0.4f, UnityEngine.Random.value) * self.firstChunk.vel.magnitude;
            spear.SetRandomSpin();
            return false;
        }
        /// <summary>
        /// Does anything only when the room has object layers. With an indicator, it follows the
        /// pearl, handles the relocate key, and removes the indicator on death, a room change, or
        /// the pearl leaving the room. Without one, it samples the room for a pearl to point at.
        /// </summary>
        public void SetIndicator()
        {
            if (self.room != null && self.room.physicalObjects != null && self.room.physicalObjects.Length > 0)
            {
                if (switchCounter > 0) switchCounter--;
                // Clears a stale scan flag before the branches below, so a call that finds no
                // indicator rescans in the same update.
                if (pearlScanned && (indicator == null || indicator.pearl == null)) pearlScanned = false;

                if (indicator != null)
                {
                    if (indicator.pearl != null)
                    {
                        // Both ends are refreshed every update so the line tracks the moving
                        // player and pearl.
                        indicator.startPos = self.mainBodyChunk.pos;
                        indicator.endPos = indicator.pearl.firstChunk.pos;
                    }
                    else pearlScanned = false;

                    // The relocate key drops the current indicator so the next call scans again
                    // and may pick a different pearl; the 10-update cooldown keeps a held key from
                    // dropping each new indicator at once.
                    if (Input.GetKey(Plugin.option.cfgrelocate.Value) && switchCounter == 0)
                    {
                        switchCounter = 10;
                        indicator.Destroy();
                        indicator.pearl = null;
                        indicator = null;
                        pearlScanned = false;
                    }

                    // The null check is needed because the relocate branch just above may already
                    // have cleared the indicator.
                    if (indicator != null && (self.dead || self.room != indicator.room || (indicator.pearl != null && indicator.pearl.room == null)))
                    {
                        IWModule.currentPearl = "";
                        indicator.Destroy();
                        indicator.pearl = null;
                        indicator = null;
                        pearlScanned = false;
                    }
                }
                else
                {
                    if (!pearlScanned)
                    {
                        if (self.room == null) return;
                        // Only one random object per layer is checked on each call, so a pearl is
                        // found over several updates rather than by a full search; empty layers
                        // are skipped.
                        for (int i = 0; i < self.room.physicalObjects.Length; i++)
                        {
                            if (self.room.physicalObjects[i].Count > 0)
                            {
                                PhysicalObject physicalObject = self.room.physicalObjects[i][UnityEngine.Random.Range(0, self.room.physicalObjects[i].Count)];
                                if (physicalObject.abstractPhysicalObject.type == AbstractPhysicalObject.AbstractObjectType.DataPearl)
                                {
                                    // Pearls whose type value is Misc or Misc2, or contains
                                    // "Pearl", end this call's scan without an indicator. Because
                                    // no indicator then exists, the flag is reset on the next call
                                    // and sampling continues.
                                    if (((physicalObject as DataPearl).AbstractPearl.dataPearlType.value == "Misc" 
                                        || (physicalObject as DataPearl).AbstractPearl.dataPearlType.value == "Misc2")
                                        || (physicalObject as DataPearl).AbstractPearl.dataPearlType.value.Contains("Pearl"))
                                    {
                                        pearlScanned = true;
                                        break;
                                    }
                                    // Any other data pearl type gets an indicator, created once
                                    // and added to the room, with this pearl as its target.
                                    pearlScanned = true;
                                    if (indicator == null)
                                    {
                                        indicator = new CustomIndicator(self);
                                        self.room.AddObject(indicator);
                                    }
                                    if (indicator.pearl == null) indicator.pearl = physicalObject as DataPearl;
                                    indicator.isThereDataPearl = true;
                                    break;
                                }
                            }
                            else continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the player is conscious, the tongue is retracted, and the player is not in a
        /// corridor, shortcut, wall climb, swim, vine grab or zero-g pole grab; RopeShot requires
        /// it before firing.
        /// </summary>
        public bool RopeCheck()
        {
            return self.Consious
                && self.tongue.mode == Player.Tongue.Mode.Retracted
                && self.bodyMode != Player.BodyModeIndex.CorridorClimb && !self.corridorDrop && self.bodyMode != Player.BodyModeIndex.ClimbIntoShortCut
                && self.bodyMode != Player.BodyModeIndex.WallClimb && self.bodyMode != Player.BodyModeIndex.Swimming
                && self.animation != Player.AnimationIndex.VineGrab && self.animation != Player.AnimationIndex.ZeroGPoleGrab;
        }

        public void RopeShot()
        {
            // In Expedition mode, the tongue and the player's tongue logic are stepped here by
            // hand on each update.
            if (self.room.game.rainWorld.ExpeditionMode)
            {
                self.tongue.Update();
                self.TongueUpdate();
            }

            // Fires only on the update where jump goes from released to pressed, with pickup not
            // held, canJump not positive, and the player not crawling or climbing or hanging on a
            // beam or antler.
            bool shootRope = !shot && self.input[0].jmp && !self.input[1].jmp && !self.input[0].pckp && self.canJump <= 0 
                && self.bodyMode != Player.BodyModeIndex.Crawl
                && self.animation != Player.AnimationIndex.ClimbOnBeam && self.animation != Player.AnimationIndex.AntlerClimb
                && self.animation != Player.AnimationIndex.HangFromBeam && RopeCheck();

            if (shootRope)
            {
                // For example, facing right gives (1, 0.7), normalised to about (0.82, 0.57);
                // holding up replaces this with straight up. A fifth of the normalised body
                // velocity is then added and the sum normalised again, so the shot leans with the
                // player's motion.
                Vector2 defaultAim = new Vector2((float)self.flipDirection, 0.7f);
                Vector2 aim = defaultAim.normalized;

                bool aimUp = self.input[0].y > 0;
                if (aimUp)
                {
                    aim = new Vector2(0f, 1f);
                }
                aim = (aim + self.mainBodyChunk.vel.normalized * 0.2f).normalized;
                self.tongue.Shoot(aim); // Shoot the rope
                shot = true;
            }
            // Re-arms shooting once the tongue has fully retracted.
            if (self.tongue.mode == Player.Tongue.Mode.Retracted)
            {
                shot = false;
            }
        }

        /// <summary>
        /// When typing is off, the cursor and every label and emoji are destroyed. While typing is
        /// on, keys are read first, then all glyphs, emoji and the cursor are placed around the
        /// player's body.
        /// </summary>
        public void TypingUpdate()
        {

            if (self.room == null) return;
            // LeftControl is checked before LeftAlt, so holding both leaves typing off; moving to
            // a room other than the cursor's also ends typing.
            if (Input.GetKey(KeyCode.LeftControl))
            {
                isTyping = true;
            }
            if ((isTyping && Input.GetKey(KeyCode.LeftAlt)) 
                || cursor != null && cursor.room != self.room)
            {
                isTyping = false;
            }
            if (isTyping == false)
            {
                if (cursor != null)
                {
                    cursor.Destroy();
                    cursor = null;
                }
                if (labelList.Count > 0)
                {
                    foreach (CustomGlyphLabel label in labelList)
                    {
                        if (label != null)
                        {
                            label.Destroy();
                        }
                    }
                    labelList.Clear();
                }
                if (emojiList.Count > 0)
                {
                    foreach (CustomEmoji label in emojiList)
                    {
                        if (label != null)
                        {
                            label.Destroy();
                        }
                    }
                    emojiList.Clear();
                }
                else
                {
                    emojiPosList.Clear();
                }
            }
            if (isTyping)
            {
                CheckKeyPressed();
                labelPos = self.mainBodyChunk.pos + new Vector2(-10f, 20f);
                if (cursor == null)
                {
                    cursor = new CustomCursor(labelPos);
                    self.room.AddObject(cursor);
                    cursor.color = self.ShortCutColor();
                }
                if (labelList.Count > 0)
                {
                    for (glyphIndex = 0; glyphIndex < labelList.Count; glyphIndex++)
                    {
                        // Slot i sits at x = -10 + 20·(i % 10) and y = 20 - 20·(i / 10) +
                        // 20·(min(count, 49) / 10). With 23 labels, slot 22 is at (30, 20) and
                        // slot 0 at (-10, 60): the newest row stays 20 above the body and older
                        // rows move up 20 per full row.
                        labelList[glyphIndex].setPos = self.mainBodyChunk.pos + new Vector2(-10f + 20 * (glyphIndex % 10), 20f - 20 * (glyphIndex / 10) + 20 * (Math.Min(labelList.Count, 49) / 10));
                    }
                }
                if (emojiList.Count > 0)
                {
                    for (emojiIndex = 0; emojiIndex < emojiList.Count; emojiIndex++)
                    {
                        // Emoji use the slot stored in emojiPosList with the same formula, so they
                        // stay on their slot as the grid shifts.
                        emojiList[emojiIndex].setPos = self.mainBodyChunk.pos + new Vector2(-10f + 20 * (emojiPosList[emojiIndex] % 10), 20f - 20 * (emojiPosList[emojiIndex] / 10) + 20 * (Math.Min(labelList.Count, 49) / 10));
                    }
                }
                if (cursor != null)
                {
                    // The cursor sits in the slot after the last label; with 50 labels that slot
                    // falls outside the five rows, so the cursor is hidden.
                    cursor.setPos = self.mainBodyChunk.pos + new Vector2(-10f + 20 * (labelList.Count % 10), 20f - 20 * (labelList.Count / 10) + 20 * (Math.Min(labelList.Count, 49) / 10));
                    cursor.visible = labelList.Count >= 50 ? false : true;
                }   
            }
        }

        /// <summary>
        /// A pickup press (down this update, not the last) adds a glyph with seed 50. Each mapped
        /// key pressed this frame adds one entry through ShowLabel, checked in the fixed order
        /// below, so several keys in one update add several entries in that order. Each key tested
        /// here has an entry in GetSeed, so the lookups succeed.
        /// </summary>
        public void CheckKeyPressed()
        {

            if (self.input[0].pckp && !self.input[1].pckp)
            {
                testseed = 50;
                ShowLabel();

            }

            if (Input.GetKeyDown(KeyCode.Q))
            {
                typeKey = KeyCode.Q;
                testseed = GetSeed[typeKey];
                ShowLabel();

            }

            if (Input.GetKeyDown(KeyCode.Space))
            {
                typeKey = KeyCode.Space;
                testseed = GetSeed[typeKey];
                ShowLabel();

            }

            if (Input.GetKeyDown(KeyCode.W))
            {
                typeKey = KeyCode.W;
                testseed = GetSeed[typeKey];
                ShowLabel();
            }

            if (Input.GetKeyDown(KeyCode.E))
            {
                typeKey = KeyCode.E;
                testseed = GetSeed[typeKey];
                ShowLabel();
            }

            if (Input.GetKeyDown(KeyCode.G))
            {
                typeKey = KeyCode.G;
                testseed = GetSeed[typeKey];
                ShowLabel();
            }

            if (Input.GetKeyDown(KeyCode.H))
            {
                typeKey = KeyCode.H;
                testseed = GetSeed[typeKey];
                ShowLabel();
            }

            if (Input.GetKeyDown(KeyCode.K))
            {
                typeKey = KeyCode.K;
                testseed = GetSeed[typeKey];
                ShowLabel();
            }

            if (Input.GetKeyDown(KeyCode.L))
            {
                typeKey = KeyCode.L;
                testseed = GetSeed[typeKey];
                ShowLabel();
            }
            if (Input.GetKeyDown(KeyCode.A))
            {
                typeKey = KeyCode.A;
                testseed = GetSeed[typeKey];
                ShowLabel();
            }

            if (Input.GetKeyDown(KeyCode.S))
            {
                typeKey = KeyCode.S;
                testseed = GetSeed[typeKey];
                ShowLabel();
            }

            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                typeKey = KeyCode.Alpha1;
                testseed = GetSeed[typeKey];
                ShowLabel();
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                typeKey = KeyCode.Alpha2;
                testseed = GetSeed[typeKey];
                ShowLabel();
            }

            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                typeKey = KeyCode.Alpha3;
                testseed = GetSeed[typeKey];
                ShowLabel();
            }

            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                typeKey = KeyCode.Alpha4;
                testseed = GetSeed[typeKey];
                ShowLabel();
            }

            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                typeKey = KeyCode.Alpha5;
                testseed = GetSeed[typeKey];
                ShowLabel();
            }



        }

        /// <summary>
        /// Returns the same seed as GetSeed for each typing key, and 999 for any other key, which
        /// is the value ShowLabel ignores.
        /// </summary>
        public int SelectSeed(KeyCode key)
        {
            if (key == KeyCode.Q)
            {
                return 1;
            }
            if (key == KeyCode.W)
            {
                return 2;
            }
            if (key == KeyCode.E)
            {
                return 3;
            }
            if (key == KeyCode.K)
            {
                return 1000;
            }

            if (key == KeyCode.L)
            {
                return 1001;
            }

            if (key == KeyCode.Space)
            {
                return 1002;
            }
            if (key == KeyCode.G)
            {
                return 1003;
            }
            if (key == KeyCode.H)
            {
                return 1004;
            }
            if (key == KeyCode.A)
            {
                return 1005;
            }

            if (key == KeyCode.S)
            {
                return 1006;
            }
            if (key == KeyCode.Alpha1)
            {
                return 1007;
            }

            if (key == KeyCode.Alpha2)
            {
                return 1008;
            }

            if (key == KeyCode.Alpha3)
            {
                return 1009;
            }

            if (key == KeyCode.Alpha4)
            {
                return 1010;
            }

            if (key == KeyCode.Alpha5)
            {
                return 1011;
            }
            return 999;
        }

        /// <summary>
        /// Adds one grid entry for testseed while there are fewer than 50 labels. A seed of 1000 or
        /// more adds emoji seed - 1000 to the room and records the slot it takes; for example, K
        /// pressed with 7 labels puts emoji 0 on slot 7. A glyph label is still made for that slot
        /// and counted in labelList, but it is not added to the room. A lower seed makes a glyph
        /// label from RandomString, with the seed as its second argument, and adds it to the room.
        /// </summary>
        public void ShowLabel()
        {
            if (labelList.Count < 50)
            {
                if (testseed != 999)
                {
                    if (testseed >= 1000)
                    {
                        label = new CustomGlyphLabel(labelPos, CustomGlyphLabel.RandomString(1, 1, false));
                        emoji = new CustomEmoji(labelPos, testseed - 1000);
                        emoji.setScale = 20f;
                        emojiList.Add(emoji);
                        lastnum = labelList.Count;
                        emojiPosList.Add(lastnum);
                        self.room.AddObject(emoji);
                    }
                    else
                    {
                        label = new CustomGlyphLabel(labelPos, CustomGlyphLabel.RandomString(1, testseed, false));
                        self.room.AddObject(label);
                    }

                    // Every label, shown or not, gets the player's shortcut colour and joins
                    // labelList, which moves the next slot on by one.
                    label.color = self.ShortCutColor();
                    label.lastScale = 1f;
                    labelList.Add(label);
                }
            }
        }
    } 

    /// <summary>
    /// Death-persistent save data for the given slugcat, holding pearl types under its header; the
    /// plugin registers one instance for its slugcat at mod init.
    /// </summary>
    public class PearlReadSession : CustomSaveTx.DeathPersistentSaveDataTx
    {
        public SlugcatStats.Name name;

        public List<DataPearl.AbstractDataPearl.DataPearlType> pearlList = new List<DataPearl.AbstractDataPearl.DataPearlType>();

        public PearlReadSession(SlugcatStats.Name slugcat) : base(slugcat)
        {
            this.name = slugcat;
        }

        public override string header => "PEARREADRECORD";

        public override void LoadDatas(string data)
        {
            base.LoadDatas(data);

            // Splits the data on commas, skips empty pieces, and does not add a type already in
            // the list, so "A,,A,B" loads as A, B.
            string[] value = System.Text.RegularExpressions.Regex.Split(data, ",");

            for (int j = 0; j < value.Length; j++)
            {
                if (value[j] != string.Empty)
                {
                    if (!pearlList.Contains(new DataPearl.AbstractDataPearl.DataPearlType(value[j], true)))
                    {
                        pearlList.Add(new DataPearl.AbstractDataPearl.DataPearlType(value[j], true));
                    }
                }
            }
        }

        public override string SaveToString(bool saveAsIfPlayerDied, bool saveAsIfPlayerQuit)
        {
            // On a death or quit save, the base's origSaveData is returned in place of the list;
            // otherwise the list is joined with commas, so A and B become "A,B".
            bool isSaved = saveAsIfPlayerDied || saveAsIfPlayerQuit;
            return isSaved ? this.origSaveData :
                    pearlList.Count == 0 ? "" // If there is no pearl appended, return with an empty string
                :
                    // if there is, then check one by one
                    pearlList.Aggregate("", (message, pearl) =>
                    {
                        message += pearl.value;
                        // Every entry but the last is followed by a comma.
                        if (pearlList.IndexOf(pearl) < pearlList.Count - 1) message += ",";
                        return message;
                    });
        }

        /// <summary>
        /// Empties the pearl list when a new save state begins.
        /// </summary>
        public override void ClearDataForNewSaveState(SlugcatStats.Name newSlugName)
        {
            base.ClearDataForNewSaveState(newSlugName);

            this.pearlList?.Clear();
        }
    }
}
