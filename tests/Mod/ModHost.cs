/*
 * Sets up the game runtime once per test process. The static constructor runs on the first use of
 * any ModHost member, and its order matters: the global rainWorld is set, then the character file
 * is read, then the plugin is loaded, then OnModsInit is raised. NewPlayer builds a new game,
 * session, world and room on each call and returns a player placed in that room, with the first
 * camera and a HUD bound to it.
 */
using System;
using System.IO;
using BepInEx.Bootstrap;
using TheDoll;

namespace Backend.Tests.Mod
{
    /// <summary>
    /// Plays the host's part, once per run: reads the character file, loads the plugin (which registers its
    /// hooks in OnEnable), raises OnModsInit, and builds story games with a player in a room.
    /// </summary>
    internal static class ModHost
    {
        /// <summary>
        /// This initializer runs before the static constructor body, so RainWorld is ready when it
        /// is assigned to the global.
        /// </summary>
        public static readonly RainWorld RainWorld = new RainWorld();
        public static readonly Plugin Plugin;

        static ModHost()
        {
            RWCustom.Custom.rainWorld = RainWorld;
            // The path is taken from the base directory, so the character file must sit beside the
            // test binaries.
            SlugBase.SlugBaseCharacter.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "slugbase", "IW.json"));
            Plugin = (Plugin)Chainloader.Load(typeof(Plugin));
            // OnModsInit is raised after the plugin loads, so the hooks the plugin registered take
            // part.
            RainWorld.OnModsInit();
        }

        public static Player NewPlayer(string slugcat = "IW")
        {
            var game = new RainWorldGame(new ProcessManager(RainWorld));
            var name = new SlugcatStats.Name(slugcat);
            game.session = new StoryGameSession(name, game);
            var world = new World(game, "SU");
            var room = new Room(game, world, new AbstractRoom("SU_A01"));
            var player = NewCreature<Player>(world, CreatureTemplate.Type.Slugcat, new PlayerState(name));
            game.session.Players.Add(player.abstractCreature);
            room.AddObject(player);
            game.cameras[0].room = room;
            game.cameras[0].hud = new HUD.HUD(new[] { new FContainer(), new FContainer() }, RainWorld, player);
            return player;
        }

        public static T NewCreature<T>(World world, CreatureTemplate.Type type, CreatureState state = null) where T : Creature
        {
            var abstractCreature = new AbstractCreature(world, new CreatureTemplate(type), state);
            // T must have a constructor taking (AbstractCreature, World). Otherwise Activator
            // throws.
            return (T)Activator.CreateInstance(typeof(T), abstractCreature, world);
        }
    }
}
