/*
 * Runs the game's level reading, progress saving, options, key bindings, items and distance map
 * without a window. The constructor copies the shipped data into a fresh temporary folder and
 * makes it the current directory, and Dispose restores the old directory and deletes the folder,
 * so files the game writes never reach the shipped copies. The reflection helpers Call, Get and
 * Set reach members by name, public or not. Game1, PlayEngine and Hero are built with
 * GetUninitializedObject, so no constructor runs and the tests set each field the called code
 * reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Intelligent_Arena;
using IW;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using ZALNETRO;

namespace Backend.Tests.Game
{
    /// <summary>
    /// The game's files and rules, run headless: each test works in a copy of the game's data
    /// files (maps, languages, config.cfg, controls.cfg, IW.iwp), since the game reads and writes
    /// them in the working directory.
    /// </summary>
    public class GameTests : IDisposable
    {
        /// <summary>
        /// Captured at construction so Dispose can put back the working directory the runner had.
        /// </summary>
        readonly string previous = Directory.GetCurrentDirectory();
        /// <summary>
        /// The GUID in N format has no dashes, and a fresh one gives each test instance its own
        /// folder under the temp path.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "iw-" + Guid.NewGuid().ToString("N"));

        public GameTests()
        {
            // Shipped files are read from the test assembly's base directory, because the current
            // directory changes at the end of this constructor.
            string shipped = AppContext.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(dir, "Maps"));
            Directory.CreateDirectory(Path.Combine(dir, "Language"));
            // The target subfolder name comes from each file's own parent folder, so a file in
            // shipped Maps lands in dir/Maps under the same name; only top-level files of the two
            // folders are copied.
            foreach (string file in Directory.GetFiles(Path.Combine(shipped, "Maps")).Concat(Directory.GetFiles(Path.Combine(shipped, "Language"))))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(Path.GetDirectoryName(file)), Path.GetFileName(file)));
            foreach (string file in new[] { "config.cfg", "controls.cfg", "IW.iwp" })
                File.Copy(Path.Combine(shipped, file), Path.Combine(dir, file));
            // Switched last, after every copy, so that relative paths used by the game and by the
            // tests resolve inside the copy.
            Directory.SetCurrentDirectory(dir);
        }

        public void Dispose()
        {
            // The directory is put back first because the temp folder can't be removed on Windows
            // while it is still the process's current one; the recursive delete also removes
            // anything the tests wrote.
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Finds the instance method by name and invokes it; an overloaded name makes GetMethod
        /// throw AmbiguousMatchException, and an unknown name gives null and then a
        /// NullReferenceException.
        /// </summary>
        static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

        /// <summary>
        /// Reads an instance field by name and casts it to T; value-type fields come back boxed and
        /// unbox through the cast, and a wrong T throws InvalidCastException.
        /// </summary>
        static T Get<T>(object target, string field) =>
            (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

        /// <summary>
        /// Writes an instance field by name, which lets tests seed state that the uninitialized
        /// objects never received from a constructor.
        /// </summary>
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        /// <summary>
        /// A Game1 as far as its progress code goes, without a window.
        /// </summary>
        static Game1 NewGame()
        {
            // GetUninitializedObject runs no constructor or field initializer, so there is no
            // window or graphics device and every field stays at its default until set here.
            Game1 game = (Game1)RuntimeHelpers.GetUninitializedObject(typeof(Game1));
            // LoadLevels writes its level count into LevelSelection, so that object must exist
            // before the call.
            Set(game, "LevelSelection", new LevelSelection(Color.Gray, Color.Green, null, 1024, 768));
            // LoadProgress runs before LoadLevels so the level list follows the Progress read from
            // IW.iwp; the shipped file gives Progress 0 and two listed levels.
            Call(game, "LoadProgress");
            Call(game, "LoadLevels");
            return game;
        }

        [Fact]
        public void LevelReader_ReadsTheShippedTutorial()
        {
            // The constructor takes a bare map name and reads the matching .iwm file from the Maps
            // folder in the working directory.
            LevelReader level = new LevelReader("tutorial");

            // Dimension 0 runs along x with 14 columns and dimension 1 along y with 9 rows.
            Assert.Equal(14, level.Map.GetLength(0));
            Assert.Equal(9, level.Map.GetLength(1));
            Assert.Equal(-3, level.Map[0, 0]);
            Assert.Equal(0, level.Map[1, 1]);
            // Tile 9,3 holds -3 and 9,4 holds 0; the distance-map test places a door on that 9,4
            // tile.
            Assert.Equal(-3, level.Map[9, 3]);
            Assert.Equal(0, level.Map[9, 4]);
            Assert.Equal(new Vector2(1, 1), level.Position);
            Assert.Equal("road_0", level.Texture);
            Assert.Equal("#nosong", level.Song);

            EnemyInfo dummy = Assert.Single(level.EnemyInfos);
            Assert.Equal("Dummy", dummy.Type);
            Assert.Equal(new Vector2(4, 6), dummy.Position);

            // Objects keep their file order, which the indexed reads on the next lines rely on.
            Assert.Equal(new[] { "Ball", "Button", "Door", "Reset", "End" }, level.ObjectInfos.Select(o => o.Type));
            ObjectInfo ball = level.ObjectInfos[0], button = level.ObjectInfos[1], door = level.ObjectInfos[2];
            Assert.True(ball.Movable);
            Assert.Equal("ball1", ball.Label);
            Assert.False(button.Solid);
            // The button's Target is the door's Label, while the door itself carries #notarget.
            Assert.Equal(door.Label, button.Target);
            Assert.Equal("#notarget", door.Target);
            // Index 4 is End, and it reads as not solid, as it does in the rules test even when
            // its block says Solid: true.
            Assert.False(level.ObjectInfos[4].Solid);

            Assert.Equal(new[] { 26, 27 }, level.TextInfos.Select(t => t.Label));
            Assert.Equal(new Vector2(0, 1), level.TextInfos[1].Offset);
            // 240 comes from the file; the rules test shows 60 when a text block gives no
            // duration.
            Assert.Equal(240, level.TextInfos[1].Duration);
        }

        [Fact]
        public void LevelReader_ParsesPositionsRotationsAndTypeDefaults()
        {
            // Writes a small level into the copied Maps folder, where LevelReader("rules") finds
            // it under the .iwm extension.
            File.WriteAllLines(Path.Combine("Maps", "rules.iwm"), new[]
            {
                "#Soundtrack Level Song", "#Texture Pics\\Textures\\tiles_1", "#Position 12 3",
                "#Map", "xyo", "oxz", "#End",
                "#Object", "Solid: false", "Type: Rock 1 1", "Position: 1234 5", "Rotation: 90", "#End",
                "#Object", "Type: Door", "Solid: true", "Position: 7 8", "#End",
                "#Object", "Type: End", "Position: 2 1", "Solid: true", "#End",
                "#Text", "Label: 3", "Position: 10 20", "Offset: 12 4", "#End",
            });

            LevelReader level = new LevelReader("rules");

            Assert.Equal("Level Song", level.Song);
            Assert.Equal(new Vector2(12, 3), level.Position);
            // The last file row is y = 0.
            Assert.Equal(0, level.Map[0, 0]);
            // Row oxz is y = 0, giving 0, -3, 0 for o, x, z; row xyo is y = 1, so its x at column
            // 0 gives -3 and its y at column 1 gives -2.
            Assert.Equal(-3, level.Map[1, 0]);
            Assert.Equal(0, level.Map[2, 0]);
            Assert.Equal(-3, level.Map[0, 1]);
            Assert.Equal(-2, level.Map[1, 1]);

            ObjectInfo rock = level.ObjectInfos[0];
            // Fields inside an #Object block may come in any order: Solid: false sits before Type
            // and still applies, and the four-digit x in Position is read whole.
            Assert.Equal(new Vector2(1234, 5), rock.Position);
            // A file Rotation of 90 reads 270 and the door with no Rotation line reads 360; both
            // match 360 minus the file value, with 0 taken when none is given.
            Assert.Equal(270, rock.Rotation);
            Assert.False(rock.Solid);
            Assert.Equal(360, level.ObjectInfos[1].Rotation);
            Assert.True(level.ObjectInfos[1].Solid);
            // End stays not solid despite its Solid: true line.
            Assert.False(level.ObjectInfos[2].Solid);

            TextInfo text = Assert.Single(level.TextInfos);
            Assert.Equal(new Vector2(10, 20), text.Position);
            Assert.Equal(new Vector2(12, 4), text.Offset);
            // The text block has no Duration line, so the default of 60 applies.
            Assert.Equal(60, text.Duration);
        }

        [Fact]
        public void EveryLevelTheGameCanListIsShipped()
        {
            Game1 game = NewGame();
            // Counts seen in these tests: Progress 0 lists 2 levels, 1 lists 3, and 15 or 17 list
            // 16, so the count stops at 16.
            Set(game, "Progress", 17);
            // LoadLevels runs again because NewGame already ran it with the Progress from the
            // file.
            Call(game, "LoadLevels");
            LevelSelection selection = Get<LevelSelection>(game, "LevelSelection");

            Assert.Equal(16, selection.menuItemCount);
            // Only the first menuItemCount names are checked; each must load from the copied Maps
            // folder and hold an End object.
            foreach (string map in selection.mapNames.Take(selection.menuItemCount))
                Assert.Contains(new LevelReader(map).ObjectInfos, o => o.Type == "End");
            // Survival waves spawn these types from the models the map has loaded.
            LevelReader survival = new LevelReader("survival");
            // Each of the six types has to appear at least once among survival's enemies.
            foreach (string type in new[] { "Ant1", "Tant", "Rapid", "Mandi", "Leaper", "Ant2" })
                Assert.Contains(survival.EnemyInfos, e => e.Type == type);
        }

        [Fact]
        public void Progress_IsSavedInIwpAndReadBack()
        {
            Game1 game = NewGame();
            // The shipped IW.iwp yields Progress 0, which lists two levels.
            Assert.Equal(0, Get<int>(game, "Progress"));
            Assert.Equal(2, Get<LevelSelection>(game, "LevelSelection").menuItemCount);

            // SaveProgress writes IW.iwp and also refreshes the level list, so the same game lists
            // three levels without any reload.
            Call(game, "SaveProgress", 1);

            Assert.Equal(3, Get<LevelSelection>(game, "LevelSelection").menuItemCount);
            // A fresh NewGame reads the file again, showing that the value was written to disk and
            // not only kept in memory.
            Assert.Equal(1, Get<int>(NewGame(), "Progress"));
        }

        [Fact]
        public void Progress_StaysOnTheLastCodeWhenTheLastLevelIsWonAgain()
        {
            Game1 game = NewGame();
            // IW.iwp holds one of the Cheats strings instead of a plain number; writing the last
            // one makes the next NewGame load the highest progress.
            string last = Get<string[]>(game, "Cheats").Last();
            File.WriteAllText("IW.iwp", last);
            game = NewGame();

            // Winning level 15 again has to leave the file on that same last code instead of
            // stepping past the end of Cheats.
            Call(game, "SaveProgress", 15);

            Assert.Equal(last, File.ReadAllText("IW.iwp"));
            Assert.Equal(16, Get<LevelSelection>(NewGame(), "LevelSelection").menuItemCount);
        }

        [Fact]
        public void Options_AreReadFromConfigAndWrittenBack()
        {
            // Index 1 matches the 1024 by 768 that the shipped config selects, so
            // changeResolution(-1) steps down to 800 by 600.
            List<Vector2> modes = new List<Vector2> { new Vector2(800, 600), new Vector2(1024, 768) };
            Options options = new Options(Color.Gray, Color.Green, null, 1024, "Yes", "No", modes);
            // Settings are read from config.cfg in the working directory, which is the copied
            // file.
            options.loadSettings();

            Assert.Equal(Path.Combine("Language", "English.iwl"), options.getLanguage());
            // Dropping the first six characters of the language's first UI string leaves the name
            // English.
            Assert.Equal("English", new Language(options.getLanguage()).LUI[0].Remove(0, 6));
            Assert.Equal(new Vector2(1024, 768), options.getResolution());
            Assert.False(options.fullScreen);

            // changeFullScreen(1) turns full screen from false to true; after the volume changes
            // below, the read-back gives music 10 and SFX 7.
            options.changeResolution(-1);
            options.changeFullScreen(1);
            options.changeMusicVolume(7);
            options.changeSFXVolume(-3);
            options.saveSettings();

            // saveSettings writes the language by name on the first line of config.cfg, while the
            // loaded options hold it as the index 0.
            Assert.Equal("Language: English", File.ReadLines("config.cfg").First());
            // A second Options loading the same file shows that the changes were written and not
            // only held in memory.
            Options read = new Options(Color.Gray, Color.Green, null, 1024, "Yes", "No", modes);
            read.loadSettings();
            Assert.Equal(new Vector2(800, 600), read.getResolution());
            Assert.True(read.fullScreen);
            Assert.Equal(10, read.musicVolume);
            Assert.Equal(7, read.sfxVolume);
            Assert.Equal(0, read.language);
        }

        [Fact]
        public void Controls_RebindsEveryKeyIncludingTheCameraAndSavesThem()
        {
            // The constructor loads bindings from controls.cfg; slot 0 isn't checked, and the ten
            // menu items map to slots 1 to 10.
            Controls controls = new Controls(Color.Gray, Color.Green, Color.White, null);
            for (int i = 0; i < 10; i++)
                controls.addMenuItem("item " + i, Vector2.Zero);
            Assert.Equal(new[] { Keys.Up, Keys.Right, Keys.Down, Keys.Left, Keys.Q, Keys.W, Keys.E, Keys.R, Keys.I, Keys.K },
                controls.controls.Skip(1));

            // Item 8 is "camera up" (slot 9); a key already bound elsewhere is cleared there.
            for (int i = 0; i < 8; i++)
                controls.selectNext();
            // Setting scanning and keys directly hands scan a pressed key without any keyboard.
            controls.scanning = true;
            controls.keys = new[] { Keys.W };
            controls.scan();
            Assert.False(controls.scanning);
            // W was bound in slot 6, the sixth key after Up, Right, Down, Left and Q, so it is
            // cleared there and moves to slot 9, replacing I.
            Assert.Equal(Keys.None, controls.controls[6]);
            Assert.Equal(Keys.W, controls.controls[9]);

            // Escape cancels, Enter cannot be bound.
            controls.selectNext();
            controls.scanning = true;
            controls.keys = new[] { Keys.Enter };
            controls.scan();
            Assert.True(controls.scanning);
            controls.keys = new[] { Keys.Escape };
            controls.scan();
            Assert.False(controls.scanning);
            Assert.Equal(Keys.K, controls.controls[10]);

            controls.saveSettings();
            // A fresh Controls reads controls.cfg again, so the new binding, the cleared slot and
            // the untouched K all come from disk.
            List<Keys> read = new Controls(Color.Gray, Color.Green, Color.White, null).controls;
            Assert.Equal(Keys.W, read[9]);
            Assert.Equal(Keys.None, read[6]);
            Assert.Equal(Keys.K, read[10]);
        }

        [Fact]
        public void Items_BallRollsToItsTileAndDoorsSinkWhenOpen()
        {
            // Tile 3,3 gives the world position 24,24, one tile being 8 units, and the ball rests
            // at height 4.
            Item ball = new Item(null, new Vector2(3, 3), 0.5f, 1f, true, 0f, "Ball", "ball1", "#notarget");
            Item door = new Item(null, new Vector2(9, 4), 0.5f, 1f, false, 0f, "Door", "door1", "#notarget");
            Assert.Equal(new Vector3(24, 24, 4), ball.Position);

            // Moving the tile one step in x makes Update carry the ball toward x = 32, one tile
            // further.
            ball.TilePosition.X++;
            door.State = 1;
            // One frame is a sixtieth of a second; twenty of them bring the ball onto its new tile
            // and the open door down to -7.
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
            for (int i = 0; i < 20; i++)
            {
                ball.Update(frame);
                door.Update(frame);
            }
            Assert.Equal(new Vector3(32, 24, 4), ball.Position);
            Assert.Equal(-7, door.Position.Z);

            door.State = 0;
            door.Update(frame);
            // With State back at 0 the door leaves -7 on the very next frame.
            Assert.NotEqual(-7, door.Position.Z);
        }

        [Fact]
        public void DistanceMap_CountsStepsAroundWallsAndClosedDoors()
        {
            // Only the fields CalculateMap reads are set on this uninitialized engine.
            PlayEngine play = (PlayEngine)RuntimeHelpers.GetUninitializedObject(typeof(PlayEngine));
            LevelReader level = new LevelReader("tutorial");
            Hero player = (Hero)RuntimeHelpers.GetUninitializedObject(typeof(Hero));
            // The player stands on 8,4, just left of the door tile 9,4.
            player.TilePosition = new Vector2(8, 4);
            Item door = new Item(null, new Vector2(9, 4), 0.5f, 1f, false, 0f, "Door", "door1", "#notarget");
            // SMap is the tutorial's fixed layout and Map is the 14 by 9 grid that CalculateMap
            // fills.
            play.SMap = level.Map;
            play.Map = new int[14, 9];
            Set(play, "MaxX", 14);
            Set(play, "MaxY", 9);
            Set(play, "Player", player);
            Set(play, "Enemy", new List<Enemy>());
            Set(play, "Item", new List<Item> { door });
            // Door holds index 0 into Item, the position of the door in that list.
            Set(play, "Door", new[] { 0 });

            play.CalculateMap();
            // The player's own tile reads -1 and open tiles their step count: 5,2 is 3 steps in x
            // plus 2 in y from 8,4, giving 5, so steps are counted without diagonals.
            Assert.Equal(-1, play.Map[8, 4]);
            Assert.Equal(1, play.Map[7, 4]);
            Assert.Equal(5, play.Map[5, 2]);
            // The closed door tile reads -3 and 10,4 behind it stays 0.
            Assert.Equal(-3, play.Map[9, 4]);
            Assert.Equal(0, play.Map[10, 4]);

            // -7 is the sunk height an open door reaches in the item test; the tile becomes
            // passable, so 9,4 reads 1 and 10,4 reads 2.
            door.Position.Z = -7;
            play.CalculateMap();
            Assert.Equal(1, play.Map[9, 4]);
            Assert.Equal(2, play.Map[10, 4]);
        }
    }
}
