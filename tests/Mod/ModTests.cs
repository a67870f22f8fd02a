/*
 * Runs a mod loaded through ModHost against the host game's classes and checks what it adds for
 * its own character: hook registration, rope, shield, diet, breathing, creature relations,
 * graphics, pearl reading, a typing toy, an oracle meeting and the options screen. NewPlayer()
 * returns a player the mod equips with a module and NewPlayer("White") one it leaves alone, and
 * most checks compare the two. Some state is static and shared across tests, namely Plugin's
 * tables, the pearl session, the option values and the Input key sets, so tests that change it
 * clear or restore it themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IW;
using MoreSlugcats;
using TheDoll;
using UnityEngine;
using Xunit;

namespace Backend.Tests.Mod
{
    public class ModTests
    {
        /// <summary>
        /// Reads the static non-public delegate behind a hook and counts its handlers; an unset
        /// field gives null and counts 0, while a wrong name makes GetField return null and
        /// GetValue throw.
        /// </summary>
        private static int Handlers(Type on, string hook) =>
            ((Delegate)on.GetField(hook, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))?.GetInvocationList().Length ?? 0;

        /// <summary>
        /// Players the mod doesn't equip have no entry in Plugin.IWmodule, so the lookup gives
        /// null.
        /// </summary>
        private static IWModule Module(Player p) => Plugin.IWmodule.TryGetValue(p, out var m) ? m : null;

        [Fact]
        public void Loaded_plugin_registers_its_hooks_and_equips_only_its_character()
        {
            Assert.Same(ModHost.Plugin, Plugin.instance);
            // Exact counts catch a handler added twice as well as a missing one; they cover every
            // handler on the field.
            Assert.Equal(3, Handlers(typeof(On.RainWorld), "OnModsInit"));
            Assert.Equal(4, Handlers(typeof(On.Player), "Update"));
            Assert.Equal(1, Handlers(typeof(On.Player.Tongue), "AttachToChunk"));
            Assert.Equal(1, Handlers(typeof(On.Creature), "Violence"));
            Assert.Equal(1, Handlers(typeof(On.PlayerGraphics), "DrawSprites"));
            Assert.Equal(1, Handlers(typeof(On.SSOracleBehavior.PebblesConversation), "AddEvents"));
            // The atlas loaded here supplies the IW-Gown element that the graphics test finds on
            // the gown sprite.
            Assert.Contains("atlases/IW-Gown", Futile.atlasManager.Loaded);
            Assert.Same(Plugin.option, MachineConnector.RegisteredOIs["BelmeTix.IW"]);
            // The pearl session has to be registered as a save treatment, and the pearl test reads
            // it through the same call.
            Assert.NotNull(CustomSaveTx.DeathPersistentSaveDataRx.GetTreatmentOfType<PearlReadSession>());

            Player iw = ModHost.NewPlayer();
            // The mod's own character gets a module with _IsIW set, and the same player also has a
            // tongue.
            Assert.True(Module(iw)._IsIW);
            Assert.NotNull(iw.tongue);
            Assert.Null(Module(ModHost.NewPlayer("White")));
        }

        [Fact]
        public void Rope_shoots_in_mid_air_and_skips_flies()
        {
            Player p = ModHost.NewPlayer();
            // With jmp set on input[0], a single Update starts shooting the tongue out.
            p.input[0].jmp = true;
            p.Update(false);
            Assert.Equal(Player.Tongue.Mode.ShootingOut, p.tongue.mode);

            var fly = ModHost.NewCreature<Creature>(p.room.world, CreatureTemplate.Type.Fly);
            // Attaching to a fly is refused: the mode stays ShootingOut instead of switching to an
            // attached one.
            p.tongue.AttachToChunk(fly.mainBodyChunk);
            Assert.Equal(Player.Tongue.Mode.ShootingOut, p.tongue.mode);

            p.tongue.AttachToTerrain(new Vector2(40f, 300f));
            Assert.Equal(Player.Tongue.Mode.AttachedToTerrain, p.tongue.mode);
            // Shortening the rope plays SS_AI_Marble_Hit_Floor, the only sound the room records,
            // and the plugin's centiwalk loop is Centipede_Crawl_LOOP.
            p.tongue.decreaseRopeLength(5f);
            Assert.Equal(new[] { SoundID.SS_AI_Marble_Hit_Floor }, p.room.playedSounds.ToArray());
            Assert.Equal(SoundID.Centipede_Crawl_LOOP, ModHost.Plugin.centiwalk.sound);
        }

        [Fact]
        public void Shield_cuts_damage_turns_spears_and_leaves_hits_to_the_game_once_empty()
        {
            Player p = ModHost.NewPlayer();
            IWModule m = Module(p);
            // With the limit at 1, the 4-damage explosion below still leaves the player alive, so
            // the shield absorbed it.
            p.Template.instantDeathDamageLimit = 1f;
            // Building the single-player HUD has to add the mod's DurationHUD among its parts.
            p.room.game.cameras[0].hud.InitSinglePlayerHud(p.room.game.cameras[0]);
            Assert.Contains(p.room.game.cameras[0].hud.parts, part => part is DurationHUD);

            // A 1-damage stab leaves the shield at 9, and the 4-damage explosion then takes 8 off,
            // from 9 to 1.
            p.Violence(null, null, p.mainBodyChunk, null, Creature.DamageType.Stab, 1f, 0f);
            Assert.Equal(9f, m.duration, 3);
            p.Violence(null, null, p.mainBodyChunk, null, Creature.DamageType.Explosion, 4f, 0f);
            Assert.Equal(1f, m.duration, 3);
            Assert.False(p.dead);

            var spear = new Spear(new AbstractPhysicalObject(p.room.world, AbstractPhysicalObject.AbstractObjectType.Spear));
            p.room.AddObject(spear);
            spear.ChangeMode(Weapon.Mode.Thrown);
            // The thrown spear reports no hit and falls back to Free, and turning it aside spends
            // the last 1 of duration.
            Assert.False(spear.HitSomething(new SharedPhysics.CollisionResult(p, p.mainBodyChunk), false));
            Assert.Equal(Weapon.Mode.Free, spear.mode);
            Assert.Equal(0f, m.duration, 3);

            // stun is zeroed first, so any stun from this stab on an empty shield would show; the
            // test expects none and duration stays 0.
            p.stun = 0;
            p.Violence(null, null, p.mainBodyChunk, null, Creature.DamageType.Stab, 1f, 0f);
            Assert.Equal(0f, m.duration, 3);
            Assert.Equal(0, p.stun);
        }

        [Fact]
        public void Diet_turns_rocks_bombs_and_small_items_into_food()
        {
            Player p = ModHost.NewPlayer();
            World w = p.room.world;
            // PuffBall is listed twice, so four objects pass through the stomach; afterwards food
            // reads 11 with 1 quarter point.
            foreach (var type in new[] { AbstractPhysicalObject.AbstractObjectType.Rock, MoreSlugcatsEnums.AbstractObjectType.SingularityBomb,
                AbstractPhysicalObject.AbstractObjectType.PuffBall, AbstractPhysicalObject.AbstractObjectType.PuffBall })
            {
                p.objectInStomach = new AbstractPhysicalObject(w, type);
                p.Update(false);
                // Each object is gone from the stomach after that same Update.
                Assert.Null(p.objectInStomach);
            }
            Assert.Equal(11, p.FoodInStomach);
            Assert.Equal(1, p.quarterFoodPoints);
        }

        [Fact]
        public void Lungs_stay_full_and_bites_and_darts_do_not_hold_it()
        {
            Player p = ModHost.NewPlayer();
            p.airInLungs = 0.1f;
            p.Update(false);
            // One Update refills the lungs from 0.1 to 1.
            Assert.Equal(1f, p.airInLungs);
            // Bites carry a multiplier of 0 for the mod's character against 1 for White.
            Assert.Equal(0f, p.DeathByBiteMultiplier());
            Assert.Equal(1f, ModHost.NewPlayer("White").DeathByBiteMultiplier());

            // The dart sits stuck in the player's main chunk; after its Update the player still
            // has no stun.
            var dart = new DartMaggot(new AbstractPhysicalObject(p.room.world, AbstractPhysicalObject.AbstractObjectType.Creature))
            { mode = DartMaggot.Mode.StuckInChunk, stuckInChunk = p.mainBodyChunk };
            dart.Update(false);
            Assert.Equal(0, p.stun);
        }

        [Fact]
        public void Miros_birds_and_miros_vultures_ignore_it()
        {
            Player iw = ModHost.NewPlayer(), other = ModHost.NewPlayer("White");
            var wary = new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Afraid, 0.5f);
            // Rel wraps a player's creature in a dynamic relationship that starts as Afraid at
            // 0.5.
            RelationshipTracker.DynamicRelationship Rel(Player p) => new RelationshipTracker.DynamicRelationship(new Tracker.CreatureRepresentation(p.abstractCreature), wary);

            var bird = new MirosBirdAI(null);
            Assert.Equal(CreatureTemplate.Relationship.Type.Ignores, bird.UpdateDynamicRelationship(Rel(iw)).type);
            // For White the bird returns the very relationship object it was given, unchanged.
            Assert.Same(wary, bird.UpdateDynamicRelationship(Rel(other)));

            var vulture = new VultureAI(null, true);
            Assert.Equal(CreatureTemplate.Relationship.Type.Ignores, vulture.UpdateDynamicRelationship(Rel(iw)).type);
            // The VultureAI built with true turns White to Eats and the mod's character to
            // Ignores, while one built with false returns the input object as is, even for the
            // mod's character.
            Assert.Equal(CreatureTemplate.Relationship.Type.Eats, vulture.UpdateDynamicRelationship(Rel(other)).type);
            Assert.Same(wary, new VultureAI(null, false).UpdateDynamicRelationship(Rel(iw)));
        }

        [Fact]
        public void Graphics_add_robe_rope_hook_and_halo_and_reskin_the_body()
        {
            Player p = ModHost.NewPlayer();
            var pg = new PlayerGraphics(p);
            // The mod gives PlayerGraphics 20 rope segments.
            Assert.Equal(20, pg.ropeSegments.Length);
            RoomCamera cam = p.room.game.cameras[0];
            var leaser = new RoomCamera.SpriteLeaser(pg, cam);
            Assert.True(IWGraphics.modules.TryGetValue(pg, out IWGraphicModule m));
            // The leaser holds the base sprites plus 3 more and 102 halo sprites, the halo block
            // starting at m.halosprite as the Skip and Take below use.
            Assert.Equal(PlayerGraphics.SpriteElements.Length + 3 + 102, leaser.sprites.Length);
            Assert.Equal("IW-Gown", leaser.sprites[m.gownsprite].element.name);
            // The halo goes into the BackgroundShortcuts container.
            Assert.Same(cam.ReturnFContainer("BackgroundShortcuts"), leaser.sprites[m.halosprite].container);

            // Pulling the second body chunk 20 below the origin lets pg.Update move the gown's
            // cloth, so point 5,10 ends up off zero.
            p.bodyChunks[1].pos = new Vector2(0f, -20f);
            pg.Update();
            Assert.NotEqual(0f, m.customGown.clothPoints[5, 10, 0].magnitude);
            pg.DrawSprites(leaser, cam, 1f, Vector2.zero);
            // DrawSprites reskins sprite 3 as IW-HeadA0 and hides sprite 0.
            Assert.Equal("IW-HeadA0", leaser.sprites[3].element.name);
            Assert.False(leaser.sprites[0].isVisible);
            // The halo colour sits 20% of the way from white to red.
            Assert.Equal(Color.Lerp(Color.white, Color.red, 0.2f), m.customHalo.setColor.Value);

            // The halo hides while the player is unconscious and comes back whole when it wakes.
            IEnumerable<FSprite> halo = leaser.sprites.Skip(m.halosprite).Take(102);
            // stun 10 counts as unconscious, so every one of the 102 halo sprites hides, and all
            // of them show again at stun 0.
            p.stun = 10;
            pg.DrawSprites(leaser, cam, 1f, Vector2.zero);
            Assert.All(halo, sprite => Assert.False(sprite.isVisible));
            p.stun = 0;
            pg.DrawSprites(leaser, cam, 1f, Vector2.zero);
            Assert.All(halo, sprite => Assert.True(sprite.isVisible));
        }

        [Fact]
        public void Swallowed_pearl_is_read_recorded_once_and_kept_through_a_save()
        {
            var session = CustomSaveTx.DeathPersistentSaveDataRx.GetTreatmentOfType<PearlReadSession>();
            // The session is a shared static object, so its list is cleared to start with no
            // records.
            session.pearlList.Clear();
            Player p = ModHost.NewPlayer();
            // A CC pearl lies in the room while an HI pearl goes into the stomach.
            var inRoom = new DataPearl(new DataPearl.AbstractDataPearl(p.room.world, new DataPearl.AbstractDataPearl.DataPearlType("CC", true)));
            p.room.AddObject(inRoom);
            var hi = new DataPearl.AbstractDataPearl.DataPearlType("HI", true);
            p.objectInStomach = new DataPearl.AbstractDataPearl(p.room.world, hi);
            p.Update(false);
            p.Update(false);

            Assert.True(Plugin.pearlReading.TryGetValue(p, out PearlReading reading));
            Assert.Equal(IWEnums.Doll_HI, reading.currentConversation.id);
            // After two Updates HI is recorded once, and the CC pearl in the room is only shown by
            // the indicator without being recorded.
            Assert.Equal("HI", session.SaveToString(false, false));
            Assert.Same(inRoom, Module(p).indicator.pearl);

            // The record goes out with the game's save data and comes back when the game reads it again.
            string saved = p.room.game.GetStorySession.saveState.deathPersistentSaveData.SaveToString(false, false);
            // The record rides inside the game's death-persistent save string under a
            // PEARREADRECORD key.
            Assert.Contains("PEARREADRECORD<dpB>HI<dpA>", saved);
            session.pearlList.Clear();
            // Clearing the list and parsing the saved string into a new SaveState refills the
            // session, which shows that loading reads the record back.
            new SaveState(new SlugcatStats.Name("IW"), null).deathPersistentSaveData.FromString(saved);
            Assert.Equal("HI", session.SaveToString(false, false));

            p.objectInStomach = null;
            // Emptying the stomach ends the reading and posts exactly one dialog message.
            p.Update(false);
            Assert.Null(reading.currentConversation);
            Assert.Equal(new[] { "Reading ended." }, p.room.game.cameras[0].hud.dialogBox.messages.ToArray());
        }

        [Fact]
        public void Typing_toy_shows_glyphs_and_emoji_until_left_alt()
        {
            Player p = ModHost.NewPlayer();
            IWModule m = Module(p);
            // The toy stays off unless this option is set; finally turns it off again and clears
            // the static key sets so later tests see no held keys.
            Plugin.option.cfgtypingeasteregg.Value = true;
            try
            {
                Input.Held.Add(KeyCode.LeftControl);
                // Left Control held with E and K pressed gives two labels, each 1 to 3 characters,
                // and one emoji.
                Input.Pressed.UnionWith(new[] { KeyCode.E, KeyCode.K });
                p.Update(false);
                Assert.Equal(2, m.labelList.Count);
                Assert.InRange(m.labelList[0].text.Length, 1, 3);
                Assert.Single(m.emojiList);
                // The labels are live room objects in updateList.
                Assert.Contains(m.labelList[0], p.room.updateList);

                Input.Pressed.Clear();
                // Holding Left Alt clears the labels, the emoji and the cursor.
                Input.Held.Add(KeyCode.LeftAlt);
                p.Update(false);
                Assert.Empty(m.labelList);
                Assert.True(m.emojiList.Count == 0 && m.cursor == null);
            }
            finally
            {
                Input.Held.Clear();
                Input.Pressed.Clear();
                Plugin.option.cfgtypingeasteregg.Value = false;
            }
        }

        [Fact]
        public void Pebbles_meets_it_once_then_answers_briefly()
        {
            Player p = ModHost.NewPlayer();
            var oracle = new Oracle(new AbstractPhysicalObject(p.room.world, new AbstractPhysicalObject.AbstractObjectType("Oracle")));
            p.room.AddObject(oracle);
            // SSaiConversationsHad counts meetings in the save, and the second meeting must not
            // raise it.
            var saveData = p.room.game.GetStorySession.saveState.miscWorldSaveData;
            var messages = p.room.game.cameras[0].hud.InitDialogBox().messages;

            var first = new SSOracleBehavior(oracle) { player = p };
            first.SeePlayer();
            // The first sighting picks the MeetDoll sub-behavior, and its first Update locks the
            // shortcuts.
            Assert.Equal(IWEnums.MeetDoll, first.currSubBehavior.ID);
            first.Update(false);
            Assert.True(first.shortcutsLocked);
            // Within 400 frames the meeting ends, records one conversation and unlocks the
            // shortcuts.
            for (int i = 0; i < 400; i++) first.Update(false);
            Assert.Equal(1, saveData.SSaiConversationsHad);
            Assert.False(first.shortcutsLocked);
            Assert.Contains("This is...unbelievable.", messages);

            messages.Clear();
            // A new behavior over the same save finds the counter at 1 and gives only the brief
            // line within 5 frames.
            var later = new SSOracleBehavior(oracle) { player = p };
            later.SeePlayer();
            for (int i = 0; i < 5; i++) later.Update(false);
            Assert.Equal(new[] { "I'm sorry, but I have no more valuable information for you currently." }, messages.ToArray());
            Assert.Equal(1, saveData.SSaiConversationsHad);
        }

        [Fact]
        public void Options_screen_builds_its_two_tabs()
        {
            OptionInterface oi = MachineConnector.RegisteredOIs["BelmeTix.IW"];
            // Initialize builds the tabs, so it must run before they are read.
            oi.Initialize();
            Assert.Equal(new[] { "Generic", "Control" }, oi.Tabs.Select(t => t.name).ToArray());
            Assert.Equal(50, oi.Tabs[0].items.OfType<Menu.Remix.MixedUI.OpSlider>().Single().max);
            // The list box has to offer exactly the keys of gownType, in the same order.
            Assert.Equal(IWGraphicModule.gownType.Keys, oi.Tabs[0].items.OfType<Menu.Remix.MixedUI.OpListBox>().Single().items.Select(i => i.name));
            // The key binder's entry reads RightControl.
            Assert.Equal(KeyCode.RightControl, ((Configurable<KeyCode>)oi.Tabs[1].items.OfType<Menu.Remix.MixedUI.OpKeyBinder>().Single().cfgEntry).Value);
        }
    }
}
