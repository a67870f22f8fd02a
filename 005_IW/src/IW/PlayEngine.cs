/*
 * Runs one level of an arena game on the XNA framework: it loads the hero, enemies, objects and
 * sounds from a LevelReader, then updates and draws them each frame. Start must be called before
 * Update or Draw. Start builds the tile grid SMap and calls LoadLevel, which fills the shared
 * model and sound tables that Spawn later reuses. Each Update rebuilds Map from SMap as a grid of
 * step counts from the hero, which the hero and enemy updates receive, then drains the Damage
 * queue to apply hits, heals, pushes and kills. Item rules run buttons, doors, resets and the
 * exit, and Draw renders the 3D scene, then text and the HUD.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SkinnedModel;
using Intelligent_Arena;
using ZALNETRO;

namespace IW
{
    /// <summary>
    /// Holds all per-level state. World positions are tile coordinates times 8, so tile (3,5) sits
    /// at world (24,40), and several checks divide world X and Y by 8 to compare them with tiles.
    /// </summary>
    class PlayEngine
    {
        #region variable

        #region declaration

        #region list
        /// <summary>
        /// List of models
        /// </summary>
        List<Model> ModelList;
        /// <summary>
        /// Array for detection that the model should be loaded
        /// </summary>
        bool[] LoadModel;
        /// <summary>
        /// List of UI strings
        /// </summary>
        public List<string> LUI;
        /// <summary>
        /// List of UI sounds
        /// </summary>
        List<SoundEffect> MUI;
        /// <summary>
        /// List of Textsn/labels
        /// </summary>
        List<Text> Texts;
        /// <summary>
        /// List of triggers that displays text
        /// </summary>
        List<TextInfo> TextTrigger;
        /// <summary>
        /// List of Enemies and Characters
        /// </summary>
        List<Enemy> Enemy;
        /// <summary>
        /// List of existing Damage
        /// </summary>
        List<Damage> Damage;
        /// <summary>
        /// List of spawned items
        /// </summary>
        List<Item> Item;
        #endregion

        #region control
        /// <summary>
        /// List of game controlls
        /// </summary>
        public List<Keys> Controls;
        #endregion

        #region ints
        /// <summary>
        /// int that determines the current camera mode
        /// </summary>
        private int Camera = 0;
        /// <summary>
        /// the height of the camera in the 3rd person view
        /// </summary>
        public float CameraY = 1.0f;
        /// <summary>
        /// direction of hit enemy
        /// </summary>
        int Direction;
        /// <summary>
        /// width of the map
        /// </summary>
        int MaxX;
        /// <summary>
        /// height of the map
        /// </summary>
        int MaxY;
        /// <summary>
        /// current amount of recently hit
        /// </summary>
        int RecentlyHit;
        /// <summary>
        /// current amount of kills
        /// </summary>
        int KillCount;
        /// <summary>
        /// current survival level
        /// </summary>
        int SurvivalLevel;
        /// <summary>
        /// id for survival enemies
        /// </summary>
        int SurvivalEnemy;
        /// <summary>
        /// current result of game state
        /// -1  dead
        /// 0  game progresses
        /// 1  won the level
        /// </summary>
        public int Finished;
        /// <summary>
        /// number of enemies the player needs to kill to pass the level
        /// </summary>
        public int EnemiesAlive;
        #endregion

        #region floats
        /// <summary>
        /// volume of the level music
        /// </summary>
        public float MediaVolume;
        #endregion

        #region bool
        /// <summary>
        /// camera controls enabled
        /// </summary>
        bool CameraChange;
        /// <summary>
        /// detecting that game is in survival mode
        /// </summary>
        bool Survival;
        /// <summary>
        /// detects that we are playing a reset level
        /// </summary>
        bool Reseted;
        /// <summary>
        /// determines that the player sees something interesting
        /// </summary>
        bool Found;
        #endregion

        #region random
        /// <summary>
        /// global randim for various uses
        /// </summary>
        Random Random;
        #endregion

        #region time
        /// <summary>
        /// current game time
        /// </summary>
        public TimeSpan Time;
        /// <summary>
        /// last time the player killed an enemy
        /// </summary>
        TimeSpan LastKill = new TimeSpan(0, 0, 0);
        #endregion

        #region instances
        /// <summary>
        /// content manager for loading assets
        /// </summary>
        ContentManager Content;
        /// <summary>
        /// Graphics device manager
        /// </summary>
        GraphicsDeviceManager Graphics;
        /// <summary>
        /// level music
        /// </summary>
        Song Song;
        AudioEngine AudioEngine;
        /// <summary>
        /// instance for rendering the picture
        /// </summary>
        RenderEngine Render;
        /// <summary>
        /// Player
        /// </summary>
        Hero Player;
        /// <summary>
        /// The parsed level, replaced by Start. Its Map, Position, EnemyInfos, ObjectInfos,
        /// TextInfos, Song and Texture drive LoadLevel.
        /// </summary>
        public LevelReader Level;
        #endregion

        #region vector
        /// <summary>
        /// Position of hook
        /// </summary>
        Vector3 HookPosition;
        #endregion

        #region stuff

        #region 2Darrays
        /// <summary>
        /// normal game map
        /// </summary>
        public int[,] Map;
        /// <summary>
        /// additional map version of Map for checking the existence of each tile
        /// </summary>
        public int[,] SMap;
        #endregion

        #region arrays
        /// <summary>
        /// Array of all Buttons that are on the level
        /// </summary>
        int[] Button;
        /// <summary>
        /// Array of all Balls that are on the level
        /// </summary>
        int[] Ball;
        /// <summary>
        /// Array of all Doors that are on the level
        /// </summary>
        int[] Door;
        #endregion

        #region model
        /// <summary>
        /// model of the hook
        /// </summary>
        Model Hook;
        /// <summary>
        /// Clip of hook animation
        /// </summary>
        AnimationClip[] HookClips;
        /// <summary>
        /// Player of hook animations
        /// </summary>
        AnimationPlayer HookAnim;
        #endregion

        #region particle Effects
        /// <summary>
        /// These particle systems are public and are not created in this class, so the owner must
        /// assign them before Update or Draw. BloodSpill uses fireParticles, and Draw plus the hero
        /// and boss updates use smokePlumeParticles.
        /// </summary>
        public ParticleSystem explosionParticles;
        public ParticleSystem explosionSmokeParticles;
        public ParticleSystem projectileTrailParticles;
        public ParticleSystem smokePlumeParticles;
        public ParticleSystem fireParticles;
        #endregion

        /// <summary>
        /// One shared Damage object is reused for every heal and counter-hit this class queues.
        /// Each use overwrites Amount and Position just before it is added to Damage, and a
        /// negative Amount heals.
        /// </summary>
        public Damage SelfHeal = new Damage();

        #endregion

        #endregion

        #endregion

        #region constructor
        /// <summary>
        /// Loads the animated hook and the render engine and fills Controls with eleven default
        /// keys. No level data is read here; that happens in Start.
        /// </summary>
        public PlayEngine(ContentManager content, float aspect, GraphicsDeviceManager graphics, List<SpriteFont> font,
            List<Texture2D> GUI, List<string> lui)
        {
            // The hook model must carry SkinningData with an "idle" clip, or construction throws.
            // The clip is started once here and advanced every frame by HookAnim.Update in Update.
            Hook = content.Load<Model>("Models\\Objects\\hook");
            SkinningData skinningData = Hook.Tag as SkinningData;
            if (skinningData == null) throw new InvalidOperationException("This model does not contain a SkinningData tag.");
            HookClips = new AnimationClip[1];
            HookClips[0] = skinningData.AnimationClips["idle"];
            HookAnim = new AnimationPlayer(skinningData);
            HookAnim.StartClip(HookClips[0]);

            // An Origin of -1 lets the damage loop tell SelfHeal apart from enemy damage, whose
            // Origin is compared with indexes into Enemy.
            SelfHeal.Origin = -1;
            LUI = lui;
            Random = new Random();

            Content = content;

            Graphics = graphics;
            Render = new RenderEngine(aspect, graphics, Content.Load<Effect>("AlphaMap"), Content.Load<Effect>("BWEffect"), Content.Load<Model>("planae"), 
                font, GUI, Content.Load<Texture2D>("road_0"), Content.Load<Texture2D>("Pics\\Textures\\tiles_1"), 0,0);

            // Each position in this list has a fixed meaning. Update reads indexes 9 and 10 for
            // camera height, and the whole list goes to Player.Update and DisplayUI, so a reorder
            // must match those readers.
            Controls = new List<Keys>();

            Controls.Add(Keys.BrowserHome);    //Action
            Controls.Add(Keys.Up);   //Look up
            Controls.Add(Keys.Right);//Look Right
            Controls.Add(Keys.Down);  //Look Down
            Controls.Add(Keys.Left);  //Look Left
            Controls.Add(Keys.Q);    //Ability 1
            Controls.Add(Keys.W);    //Ability 2
            Controls.Add(Keys.E);    //ability 3
            Controls.Add(Keys.R);    //ability 4
            Controls.Add(Keys.I);    //Camera up
            Controls.Add(Keys.K);    //Camera down
        }
        #endregion

        /// <summary>
        /// Resets counters, loads the level and the chosen hero, then calls LoadLevel and places
        /// the hero. A hero name other than Hercules or Mantis leaves the hero's sound list empty
        /// and its model null. With reseted set, the current song keeps playing instead of being
        /// reloaded.
        /// </summary>
        public void Start(string Map, bool reseted, string Hero = "Mantis", bool survival = false)
        {
            Reseted = reseted;

            // Time drives the survival wave schedule, so it restarts at zero for each level.
            Time = new TimeSpan(0, 0, 0);
            // SurvivalEnemy serves both as the next spawn id and as the parity that picks the
            // spawn side in Spawn.
            SurvivalEnemy = 3;
            SurvivalLevel = 0;
            Survival = survival;
            EnemiesAlive = 0;
            Finished = 0;
            RecentlyHit = 0;
            CameraChange = true;
            // Direction is the drift direction given to floating numbers. The damage loop flips
            // its sign after each hit, so successive numbers alternate between 3 and -3.
            Direction = 3;
            Texts = new List<Text>();
            Damage = new List<Damage>();

            // SMap is the level's own grid, not a copy. LoadLevel, item pushes, resets and Digger
            // kills write into it, and CalculateMap copies it into Map every frame.
            Level = new LevelReader(Map);
            SMap = Level.Map;

            // MaxX and MaxY bound every grid loop and neighbour check; the grid's first index is X
            // and the second is Y.
            MaxX = SMap.GetLength(0);
            MaxY = SMap.GetLength(1);

            Render.IconAlpha = Content.Load<Texture2D>("Pics\\Icons\\icon_alpha");
            Render.MaxX = MaxX;
            Render.MaxY = MaxY;

            Item = new List<Item>();

            // MApi collects the hero's sounds in a fixed order: walk, death, eight whip sounds at
            // indexes 2 to 9, then ability sounds. That gives Hercules 14 entries and Mantis 13.
            List<SoundEffect> MApi = new List<SoundEffect>();
            Model MApi2 = null;

            // Activ is the icon prefix; for example, "h" makes the four ability icons load from
            // Pics\Icons\h1 through h4.
            string Activ = "";

            switch (Hero)
            {
                case "Hercules":
                    MApi.Add(Content.Load<SoundEffect>("Sounds\\SFX\\walk"));
                    MApi.Add(Content.Load<SoundEffect>("Sounds\\SFX\\Hercules\\death"));
                    for (int i = 1; i < 9; i++ )
                        MApi.Add(Content.Load<SoundEffect>("Sounds\\SFX\\whip_" + i));
                    MApi.Add(Content.Load<SoundEffect>("Sounds\\SFX\\Hercules\\ability2s"));
                    MApi.Add(Content.Load<SoundEffect>("Sounds\\SFX\\charge"));
                    MApi.Add(Content.Load<SoundEffect>("Sounds\\SFX\\Hercules\\jump"));
                    MApi.Add(Content.Load<SoundEffect>("Sounds\\SFX\\Hercules\\heal"));
                    MApi2 = Content.Load<Model>("herkules");
                    Activ = "h";
                    break;
                case "Mantis":
                    MApi.Add(Content.Load<SoundEffect>("Sounds\\SFX\\walk"));
                    MApi.Add(Content.Load<SoundEffect>("Sounds\\SFX\\Hercules\\death"));
                    for (int i = 1; i < 9; i++)
                        MApi.Add(Content.Load<SoundEffect>("Sounds\\SFX\\whip_" + i));
                    MApi.Add(Content.Load<SoundEffect>("Sounds\\SFX\\Mantis\\bite_1"));
                    MApi.Add(Content.Load<SoundEffect>("Sounds\\SFX\\charge"));
                    MApi.Add(Content.Load<SoundEffect>("Sounds\\SFX\\Mantis\\tornado"));
                    MApi2 = Content.Load<Model>("Models\\Bugs\\mantis");
                    Activ = "m";
                    break;
            }

            for (int i = 0; i < 4; i++)
                Render.Icon[i] = Content.Load<Texture2D>("Pics\\Icons\\" + Activ + (i+1));

            // The hero must exist before LoadLevel, which passes Player.Speed to every Item it
            // creates.
            Player = new Hero(Hero, MApi2, MApi, MaxX, MaxY);

            LoadLevel();

            // In survival mode the pre-placed enemies counted by LoadLevel are discarded from the
            // count, so EnemiesAlive tracks only spawned enemies.
            if (survival) EnemiesAlive = 0;

            Player.TilePosition = Level.Position;

            // World position is the tile times 8; tile (4,2) gives (32,16,0). The hook starts at
            // the hero.
            Player.Position = new Vector3(Player.TilePosition.X * 8, Player.TilePosition.Y * 8, 0);

            HookPosition = Player.Position;
        }

        /// <summary>
        /// Builds the sound table MUI, the model table ModelList, the enemy and item lists, and the
        /// button, ball and door index arrays from Level. It needs Level and Player to be set,
        /// which is why Start calls it after creating the hero.
        /// </summary>
        public void LoadLevel()
        {
            // MediaVolume is set by the owner. Applying it here also undoes the fade-out from a
            // previous level exit.
            MediaPlayer.Volume = MediaVolume;

            // MUI is a fixed 50-slot table addressed by index: 0 is the trigger chime, 1 the
            // low-health warning, 2 and 3 the hero impacts and 9 the combo. Slots 4 to 8 and 10 to
            // 15 are filled below only for enemy types the level contains.
            MUI = new List<SoundEffect>();
            for (int i = 0; i < 50; i++)
                MUI.Add(null);
            MUI[0] = Content.Load<SoundEffect>("Sounds\\SFX\\Menu\\menu_enter");
            MUI[1] = Content.Load<SoundEffect>("Sounds\\SFX\\hp_warning");
            MUI[2] = Content.Load<SoundEffect>("Sounds\\SFX\\impact_herkules_1");
            MUI[3] = Content.Load<SoundEffect>("Sounds\\SFX\\impact_herkules_2");
            MUI[9] = Content.Load<SoundEffect>("Sounds\\SFX\\combo");

            // A Song value of "#nosong" marks a silent level, and a reset level keeps the music
            // that is already playing.
            if (Level.Song != "#nosong" && !Reseted)
            {
                Song = Content.Load<Song>("Sounds\\Music\\" + Level.Song);
                MediaPlayer.Play(Song);
            }

            // ModelList has 30 slots indexed by AnimationId and shared by enemies and objects.
            // LoadModel records which slots are filled, so each model loads once however many
            // enemies or objects use it.
            LoadModel = new bool[30];
            ModelList = new List<Model>();
            Enemy = new List<Enemy>();
            // Sounds holds the asset name for each MUI slot. Every slot starts as "#nosound" and
            // receives its default name the first time an enemy type needs it.
            string[] Sounds = new string[50];
            for (int i = 0; i < 30; i++)
            {
                ModelList.Add(null);
                LoadModel[i] = false;
            }
            for (int i = 0; i < 50; i++)
                Sounds[i] = "#nosound";

            // These carry values from the second switch into the model lookup and the Enemy
            // constructor below.
            int AnimationId = 0; string TextureId = ""; float Scales = 1.0f;
            for(int i = 0; i < Level.EnemyInfos.Count; i++)
            {
                List<SoundEffect> MApi = new List<SoundEffect>();
                // The first switch loads the sounds this enemy type needs into MUI. The second
                // switch then picks the model slot, asset, scale and the enemy's own sound list
                // from those MUI slots.
                switch (Level.EnemyInfos[i].Type)
                {
                    case "Ant1":
                        if (Sounds[4] == "#nosound") Sounds[4] = "hit_1";
                        MUI[4] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[4]);
                        if (Sounds[5] == "#nosound") Sounds[5] = "hit_2";
                        MUI[5] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[5]);
                        if (Sounds[6] == "#nosound") Sounds[6] = "hit_3";
                        MUI[6] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[6]);
                        if (Sounds[10] == "#nosound") Sounds[10] = "death_2";
                        MUI[10] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[10]);
                        break;
                    case "Dummy":
                        if (Sounds[7] == "#nosound") Sounds[7] = "hit_4";
                        MUI[7] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[7]);
                        if (Sounds[8] == "#nosound") Sounds[8] = "hit_5";
                        MUI[8] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[8]);
                        break;
                    case "Tant":
                        if (Sounds[4] == "#nosound") Sounds[4] = "hit_1";
                        MUI[4] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[4]);
                        if (Sounds[5] == "#nosound") Sounds[5] = "hit_2";
                        MUI[5] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[5]);
                        if (Sounds[6] == "#nosound") Sounds[6] = "hit_3";
                        MUI[6] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[6]);
                        if (Sounds[11] == "#nosound") Sounds[11] = "death_1";
                        MUI[11] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[11]);
                        if (Sounds[13] == "#nosound") Sounds[13] = "whip_1";
                        MUI[13] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[13]);
                        break;
                    case "Ant2":
                        if (Sounds[4] == "#nosound") Sounds[4] = "hit_1";
                        MUI[4] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[4]);
                        if (Sounds[5] == "#nosound") Sounds[5] = "hit_2";
                        MUI[5] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[5]);
                        if (Sounds[6] == "#nosound") Sounds[6] = "hit_3";
                        MUI[6] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[6]);
                        if (Sounds[12] == "#nosound") Sounds[12] = "death_4";
                        MUI[12] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[12]);
                        break;
                    case "Rapid":
                        if (Sounds[4] == "#nosound") Sounds[4] = "hit_1";
                        MUI[4] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[4]);
                        if (Sounds[5] == "#nosound") Sounds[5] = "hit_2";
                        MUI[5] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[5]);
                        if (Sounds[6] == "#nosound") Sounds[6] = "hit_3";
                        MUI[6] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[6]);
                        if (Sounds[12] == "#nosound") Sounds[12] = "death_4";
                        MUI[12] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[12]);
                        break;
                    case "Mandi":
                        if (Sounds[4] == "#nosound") Sounds[4] = "hit_1";
                        MUI[4] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[4]);
                        if (Sounds[5] == "#nosound") Sounds[5] = "hit_2";
                        MUI[5] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[5]);
                        if (Sounds[6] == "#nosound") Sounds[6] = "hit_3";
                        MUI[6] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[6]);
                        if (Sounds[12] == "#nosound") Sounds[12] = "death_4";
                        MUI[12] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[12]);
                        if (Sounds[13] == "#nosound") Sounds[13] = "whip_1";
                        MUI[13] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[13]);
                        if (Sounds[14] == "#nosound") Sounds[14] = "Mantis\\bite_1";
                        MUI[14] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[14]);
                        break;
                    case "Leaper":
                        if (Sounds[4] == "#nosound") Sounds[4] = "hit_1";
                        MUI[4] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[4]);
                        if (Sounds[5] == "#nosound") Sounds[5] = "hit_2";
                        MUI[5] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[5]);
                        if (Sounds[6] == "#nosound") Sounds[6] = "hit_3";
                        MUI[6] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[6]);
                        if (Sounds[12] == "#nosound") Sounds[12] = "death_4";
                        MUI[12] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[12]);
                        if (Sounds[13] == "#nosound") Sounds[13] = "whip_1";
                        MUI[13] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[13]);
                        break;
                    case "Digger":
                        if (Sounds[4] == "#nosound") Sounds[4] = "hit_1";
                        MUI[4] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[4]);
                        if (Sounds[5] == "#nosound") Sounds[5] = "hit_2";
                        MUI[5] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[5]);
                        if (Sounds[6] == "#nosound") Sounds[6] = "hit_3";
                        MUI[6] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[6]);
                        if (Sounds[11] == "#nosound") Sounds[11] = "death_1";
                        MUI[11] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[11]);
                        if (Sounds[15] == "#nosound") Sounds[15] = "Hercules\\ability2s";
                        MUI[15] = Content.Load<SoundEffect>("Sounds\\SFX\\" + Sounds[15]);
                        break;
                }

                // Each enemy's sound list holds three hit sounds first and the death sound at
                // index 3, because the damage loop plays Sound[0] or Sound[1] on a hit and
                // Sound[3] on death. Dummy repeats its two hit sounds to fill all four slots.
                switch (Level.EnemyInfos[i].Type)
                {
                    case "Ant1":
                        AnimationId = 0;
                        TextureId = "Models\\Bugs\\mravec5";
                        // Ant1 and Tant get a random size; a NextDouble of 0.5 gives 1.4 + 0.15 =
                        // 1.55 for Ant1.
                        Scales = 1.4f + (float)Random.NextDouble() * 0.3f;
                        MApi.Add(MUI[4]);
                        MApi.Add(MUI[5]);
                        MApi.Add(MUI[6]);
                        MApi.Add(MUI[10]);
                        break;
                    case "Dummy":
                        AnimationId = 12;
                        TextureId = "Models\\Bugs\\dummy";
                        Scales = 1.1f;
                        MApi.Add(MUI[7]);
                        MApi.Add(MUI[8]);
                        MApi.Add(MUI[7]);
                        MApi.Add(MUI[8]);
                        break;
                    case "Tant":
                        AnimationId = 10;  
                        Scales = 1.55f + (float)Random.NextDouble() * 0.2f;
                        TextureId = "Models\\Bugs\\tant";
                        MApi.Add(MUI[4]);
                        MApi.Add(MUI[5]);
                        MApi.Add(MUI[6]);
                        MApi.Add(MUI[11]);
                        MApi.Add(MUI[13]);
                        break;
                    case "Ant2":
                        AnimationId = 16;
                        TextureId = "Models\\Bugs\\ant2";
                        Scales = 1.95f;
                        MApi.Add(MUI[4]);
                        MApi.Add(MUI[5]);
                        MApi.Add(MUI[6]);
                        MApi.Add(MUI[12]);
                        break;
                    case "Rapid":
                        AnimationId = 17;
                        TextureId = "Models\\Bugs\\rapid";
                        Scales = 1.65f;
                        MApi.Add(MUI[4]);
                        MApi.Add(MUI[5]);
                        MApi.Add(MUI[6]);
                        MApi.Add(MUI[12]);
                        break;
                    case "Mandi":
                        AnimationId = 18;
                        TextureId = "Models\\Bugs\\mandi";
                        Scales = 1.75f;
                        MApi.Add(MUI[4]);
                        MApi.Add(MUI[5]);
                        MApi.Add(MUI[6]);
                        MApi.Add(MUI[12]);
                        MApi.Add(MUI[13]);
                        MApi.Add(MUI[14]);
                        break;
                    case "Leaper":
                        AnimationId = 20;
                        TextureId = "Models\\Bugs\\leaper";
                        Scales = 1.8f;
                        MApi.Add(MUI[4]);
                        MApi.Add(MUI[5]);
                        MApi.Add(MUI[6]);
                        MApi.Add(MUI[12]);
                        MApi.Add(MUI[13]);
                        break;
                    case "Digger":
                        AnimationId = 21;
                        Scales = 3.85f;
                        TextureId = "Models\\Bugs\\digger";
                        MApi.Add(MUI[4]);
                        MApi.Add(MUI[5]);
                        MApi.Add(MUI[6]);
                        MApi.Add(MUI[11]);
                        MApi.Add(MUI[15]);
                        break;
                }

                if (!LoadModel[AnimationId])
                {
                    ModelList[AnimationId] = Content.Load<Model>(TextureId);
                    LoadModel[AnimationId] = true;
                }
                    // Dummies never count toward EnemiesAlive, so the exit opens without killing
                    // them.
                    if (Level.EnemyInfos[i].Type != "Dummy") EnemiesAlive++;
                // The loop index i is passed as the enemy's id. The damage loop compares a Damage
                // Origin with the Enemy list index to keep an enemy from hurting itself.
                Enemy.Add(new Enemy(Level.EnemyInfos[i].Type, i, ModelList[AnimationId], MApi, Level.EnemyInfos[i].Position,
                    MaxX, MaxY, Level.EnemyInfos[i].Aggro, Scales));
            }

            // Map is the per-frame working grid, and here it starts as a copy of SMap.
            Map = new int[MaxX, MaxY];

            for(int i = 0; i < MaxX;i++)
                for (int j = 0; j < MaxY; j++)
                {
                    Map[i, j] = SMap[i, j];

                    // Each -3 tile gets a "Block" item with the wall model so that it is drawn.
                    // Tiles holding -2 get no item but become -3 in this first copy of Map, while
                    // SMap keeps -2; either value blocks the distance fill.
                    if (Map[i, j] == -3)
                        Item.Add(new Item(Content.Load<Model>("Models\\Walls\\mantinel"),
                            new Vector2(i, j), Player.Speed, 1.0f, false, 0.0f, "Block", "#noname", "#notarget"));
                    else if (Map[i, j] == -2)
                        Map[i, j] = -3;
                }

                
            // s, d and g count doors, buttons and balls so that their index arrays can be sized
            // once all items exist.
            int s = 0, d = 0, g = 0;
            for (int i = 0; i < Level.ObjectInfos.Count; i++)
            {
                float Scale = 1.0f;
                switch (Level.ObjectInfos[i].Type)
                {
                    case "End":
                        AnimationId = 1;
                        TextureId = "Models\\Objects\\platform";
                        break;
                    case "Mantis":
                        AnimationId = 2;
                        TextureId = "mantis";
                        break;
                    case "Mantinel":
                        AnimationId = 3;
                        TextureId = "Models\\Walls\\mantinel";
                        break;
                    case "Rock 1 1":
                        AnimationId = 4;
                        TextureId = "Models\\Objects\\rock_1_1";
                        break;
                    case "Rock 1 2":
                        AnimationId = 5;
                        TextureId = "Models\\Objects\\rock_1_2";
                        break;
                    case "Rock 4 1":
                        AnimationId = 6;
                        TextureId = "Models\\Objects\\rock_4_1";
                        break;
                    case "Rock 2 1":
                        AnimationId = 7;
                        TextureId = "Models\\Objects\\rock_2_1";
                        break;
                    case "Rock 1 3":
                        AnimationId = 8;
                        TextureId = "Models\\Objects\\rock_1_3";
                        break;
                    case "Rock 2 2":
                        AnimationId = 9;
                        TextureId = "Models\\Objects\\rock_2_2";
                        break;
                    case "Ball":
                        AnimationId = 11;
                        g++;
                        TextureId = "Models\\Objects\\ball";
                        break;
                    case "Button":
                        Scale = 4.0f;
                        d++;
                        AnimationId = 13;
                        TextureId = "Models\\Objects\\button";
                        break;
                    case "Door":
                        AnimationId = 14;
                        s++;
                        TextureId = "Models\\Objects\\door";
                        break;
                    case "Reset":
                        AnimationId = 15;
                        TextureId = "Models\\Objects\\reset";
                        break;
                    case "Rock 1 4":
                        AnimationId = 19;
                        TextureId = "Models\\Objects\\rock_1_4";
                        break;
                }

                if (!LoadModel[AnimationId])
                {
                    ModelList[AnimationId] = Content.Load<Model>(TextureId);
                    LoadModel[AnimationId] = true;
                }

                // Level rotation is given in degrees and converted to radians; 90 gives Pi/2.
                Item.Add(new Item(ModelList[AnimationId], Level.ObjectInfos[i].Position, Player.Speed, Scale,
                    Level.ObjectInfos[i].Movable, Level.ObjectInfos[i].Rotation / 180f * MathHelper.Pi,
                    Level.ObjectInfos[i].Type, Level.ObjectInfos[i].Label, Level.ObjectInfos[i].Target));

                // Movable objects mark their tile -5 in SMap and solid objects mark it -3, so both
                // block the distance fill in CalculateMap. Other objects leave the tile walkable.
                if (Level.ObjectInfos[i].Movable) SMap[(int)Level.ObjectInfos[i].Position.X, (int)Level.ObjectInfos[i].Position.Y] = -5;
                else if (Level.ObjectInfos[i].Solid) SMap[(int)Level.ObjectInfos[i].Position.X, (int)Level.ObjectInfos[i].Position.Y] = -3;

            }

            // The second pass scans Item rather than ObjectInfos because the Block items from the
            // map were added first, and these arrays must hold indexes into Item.
            Button = new int[d];
            Ball = new int[g];
            Door = new int[s];
            s = 0; d = 0; g = 0;
            for (int i = 0; i < Item.Count; i++)
            {
                switch (Item[i].Type)
                {
                    case "Ball":
                        Ball[g] = i;
                        g++;
                        break;
                    case "Button":
                        Button[d] = i;
                        d++;
                        break;
                    case "Door":
                        Door[s] = i;
                        s++;
                        break;
                }
            }

            // This assignment shares the same list object as Level.TextInfos, so removing a fired
            // trigger also changes the level data.
            TextTrigger = Level.TextInfos;

            Render.GroundTexture = Content.Load<Texture2D>(Level.Texture);
        }

        /// <summary>
        /// recalculates the numbered map
        /// </summary>
        public void CalculateMap()
        {
            // The grid is rebuilt from SMap each frame, so last frame's distances, enemy marks and
            // hero mark are discarded.
            for (int i = 0; i < MaxX; i++)
                for (int j = 0; j < MaxY; j++)
                    Map[i, j] = SMap[i, j];

            for (int i = 0; i < Door.Length; i++)
            {
                // A door blocks its tile as -3 unless its Position.Z is exactly -7.
                if(Item[Door[i]].Position.Z != -7 )Map[(int)Item[Door[i]].TilePosition.X, (int)Item[Door[i]].TilePosition.Y] = -3;
            }

            int X = (int)Player.TilePosition.X;
            int Y = (int)Player.TilePosition.Y;

            // Active enemies mark their tile -4, and bosses mark it -3. Inactive enemies leave
            // their tile open.
            for (int i = 0; i < Enemy.Count; i++)
            {
                if (Enemy[i].Active)
                {
                    Map[(int)Enemy[i].TilePosition.X, (int)Enemy[i].TilePosition.Y] = -4;
                    if (Enemy[i].Boss) Map[(int)Enemy[i].TilePosition.X, (int)Enemy[i].TilePosition.Y] = -3;
                }
            }

            // -1 marks the hero. The fill below counts steps outward from here and only writes
            // into cells that hold 0.
            Map[X, Y] = -1;

            // b is the distance being expanded. The hero's four direct neighbours get 1, and Found
            // records whether any of them was open.
            int b = 1;
            Found = false;
            if (X != MaxX - 1 && Map[X + 1, Y] == 0)
            {
                Map[X + 1, Y] = 1;
                Found = true;
            }
            if (X != 0 && Map[X - 1, Y] == 0)
            {
                Map[X - 1, Y] = 1;
                Found = true;
            }
            if (Y != MaxY - 1 && Map[X, Y + 1] == 0)
            {
                Map[X, Y + 1] = 1;
                Found = true;
            }
            if (Y != 0 && Map[X, Y - 1] == 0)
            {
                Map[X, Y - 1] = 1;
                Found = true;
            }

            // Each pass scans the whole grid for cells equal to b and gives their open neighbours
            // b + 1, so every reachable 0 cell ends up holding its shortest step count from the
            // hero. For example, with the hero at (2,2) and free tiles to the east, (3,2)=1,
            // (4,2)=2 and (5,2)=3. The loop stops on the first pass that finds no b cell, and
            // unreachable open cells stay 0.
            while (Found)
            {
                Found = false;
                for (int i = 0; i < MaxX; i++)
                    for (int j = 0; j < MaxY; j++)
                        if (Map[i, j] == b)
                        {
                            Found = true;
                            if (i != MaxX - 1 && Map[i + 1, j] == 0)
                                Map[i + 1, j] = b + 1;
                            if (i != 0 && Map[i - 1, j] == 0)
                                Map[i - 1, j] = b + 1;
                            if (j != MaxY - 1 && Map[i, j + 1] == 0)
                                Map[i, j + 1] = b + 1;
                            if (j != 0 && Map[i, j - 1] == 0)
                                Map[i, j - 1] = b + 1;
                        }
                b++;
            }
        }

        /// <summary>
        /// updates map according to the enemies position
        /// </summary>
        /// <param name="i">index of the enemy</param>
        void UpdateMap(int i)
        {
            // Called right after each enemy updates, so enemies updated later in the same frame
            // see it. The current tile becomes -4, and if the enemy moved, its old tile gets the
            // enemy's Min plus one instead.
            Map[(int)Enemy[i].TilePosition.X, (int)Enemy[i].TilePosition.Y] = -4;
            if(!Enemy[i].TilePosition.Equals(Enemy[i].PrevTilePosition)) Map[(int)Enemy[i].PrevTilePosition.X, (int)Enemy[i].PrevTilePosition.Y] = Enemy[i].Min + 1;
        }

        /// <summary>
        /// used when we want to spill out some characters blood
        /// </summary>
        /// <param name="Position">position of the character</param>
        /// <param name="Amount">amount of blood</param>
        void BloodSpill(Vector3 Position, int Amount)
        {
            // Spawns 12 plus half the amount in particles; 20 damage gives 22. Each particle is
            // offset by -2 to 1 on X and Y and by 0 to 2 on Z from the position, with zero
            // velocity.
            for (int i = 0; i < 12 + Amount/2; i++)
                fireParticles.AddParticle(Position + new Vector3(
                    Random.Next(4) - 2,
                    Random.Next(4) - 2,
                    Random.Next(3)),
                    Vector3.Zero);
        }

        #region methods
        /// <summary>
        /// changes the screen aspect
        /// </summary>
        /// <param name="Width">new screen width</param>
        /// <param name="Height">new screen height</param>
        public void ChangeResolution(int Width, int Height)
        {
            Render.ChangeResolution(Width, Height);
        }

        /// <summary>
        /// Adds one enemy of the named type at a fixed tile and counts it as alive. It loads
        /// nothing itself, so the model slot and MUI sounds for that type must already have been
        /// filled by LoadLevel. A type not listed falls back to slot 0 with an empty sound list.
        /// </summary>
        public void Spawn(string Type)
        {
            int AnimationId = 0;
            float Scales = 1.0f;
            Vector2 TargetPos;
            // Survival spawns alternate between the two sides of row 15 by the parity of
            // SurvivalEnemy: an odd value gives x = 30 and an even one gives x = 1. Since Start
            // sets it to 3, the first survival spawn appears at x = 30. Other modes always spawn
            // at tile (19,1).
            if (Survival) TargetPos = new Vector2(1 + (SurvivalEnemy % 2) * 29, 15);
            else TargetPos = new Vector2(19f, 1f);

            List<SoundEffect> MApi = new List<SoundEffect>();
            switch (Type)
            {
                case "Ant1":
                    AnimationId = 0;
                    Scales = 1.4f + (float)Random.NextDouble() * 0.3f;
                    MApi.Add(MUI[4]);
                    MApi.Add(MUI[5]);
                    MApi.Add(MUI[6]);
                    MApi.Add(MUI[10]);
                    break;
                case "Dummy":
                    AnimationId = 12;
                    Scales = 1.1f;
                    MApi.Add(MUI[7]);
                    MApi.Add(MUI[8]);
                    MApi.Add(MUI[7]);
                    MApi.Add(MUI[8]);
                    break;
                case "Tant":
                    AnimationId = 10;
                    Scales = 1.55f + (float)Random.NextDouble() * 0.2f;
                    MApi.Add(MUI[4]);
                    MApi.Add(MUI[5]);
                    MApi.Add(MUI[6]);
                    MApi.Add(MUI[11]);
                    MApi.Add(MUI[13]);
                    break;
                case "Ant2":
                    AnimationId = 16;
                    Scales = 1.95f;
                    MApi.Add(MUI[4]);
                    MApi.Add(MUI[5]);
                    MApi.Add(MUI[6]);
                    MApi.Add(MUI[12]);
                    break;
                case "Rapid":
                    AnimationId = 17;
                    Scales = 1.65f;
                    MApi.Add(MUI[4]);
                    MApi.Add(MUI[5]);
                    MApi.Add(MUI[6]);
                    MApi.Add(MUI[12]);
                    break;
                case "Mandi":
                    AnimationId = 18;
                    Scales = 1.75f;
                    MApi.Add(MUI[4]);
                    MApi.Add(MUI[5]);
                    MApi.Add(MUI[6]);
                    MApi.Add(MUI[12]);
                    MApi.Add(MUI[13]);
                    MApi.Add(MUI[14]);
                    break;
                case "Leaper":
                    AnimationId = 20;
                    Scales = 1.8f;
                    MApi.Add(MUI[4]);
                    MApi.Add(MUI[5]);
                    MApi.Add(MUI[6]);
                    MApi.Add(MUI[12]);
                    MApi.Add(MUI[13]);
                    break;
            }

            // SurvivalEnemy is incremented before it is used, so spawned enemies get ids starting
            // at 4. All spawned enemies use an aggro of 90.
            EnemiesAlive++;
            SurvivalEnemy++;
            Enemy.Add(new Enemy(Type, SurvivalEnemy, ModelList[AnimationId], MApi, TargetPos, MaxX, MaxY, 90, Scales));
        }

        /// <summary>
        /// game Logic
        /// </summary>
        /// <param name="gameTime">gametime, you have one</param>
        /// <param name="KeyState">which keys are pressed</param>
        public void Update(GameTime gameTime, KeyboardState KeyState)
        {
            // Time only advances while Update runs, so it measures level play time for the
            // survival schedule.
            Time += gameTime.ElapsedGameTime;

            // The distance grid is rebuilt before the hero and enemies move, so both read this
            // frame's layout.
            CalculateMap();

            // The camera follows the hero's position from before this frame's move. Camera is
            // never changed in this class, so it stays 0.
            Render.UpdateCamera(Camera, Player.Position, Player.Rotation.Z, CameraY);

            // Camera Controls
            if (KeyState.IsKeyDown(Controls[9]))
            {
                // Camera height changes by 0.54 per frame while the key is held and is clamped to
                // the range 0 to 45, so crossing the full range takes about 84 frames.
                CameraY += 0.54f;
                if (CameraY >= 45) CameraY = 45;
            }
            if (KeyState.IsKeyDown(Controls[10]))
            {
                CameraY -= 0.54f;
                if (CameraY < 0) CameraY = 0;
            }

            Player.Update(KeyState, Controls, gameTime, Map, Damage, smokePlumeParticles);
            // At or below a quarter of max HP, such as 25 of 100, the warning plays on every frame
            // whose TotalGameTime millisecond part exceeds 900, giving a burst near the end of
            // each second.
            if ((float)Player.HP / (float)Player.MaxHP <= 0.25f && gameTime.TotalGameTime.Milliseconds > 900)
                MUI[1].Play();

            #region character exiting animation and control
            // Picked goes negative once the hero starts leaving on the exit, and reaching exactly
            // -70 ends the level as won.
            if (Player.Picked == -70f)
            {
                Finished = 1;
            }
            else if (Player.Picked < 0f && Finished == 0)
            {
                // While the hero is leaving, the music fades linearly: a Picked of -25 gives half
                // of MediaVolume, and -50 gives silence.
                MediaPlayer.Volume = (50f + Player.Picked) / 50f * MediaVolume;
            }
            #endregion

            #region allows the character to die and lose the level
            // Dead is started at 1 only once. The level is lost when it equals exactly 360; at
            // that point the music stops and its volume is restored for the next level.
            if (Player.HP <= 0 && Player.Dead == 0) Player.Dead++;
            
            if (Player.Dead == 360)
            {
                MediaPlayer.Stop();
                MediaPlayer.Volume = MediaVolume;
                Finished = -1;
            }
            #endregion

            // RecentlyHit counts down by one per frame from the last damage taken and is passed to
            // DisplayUI.
            if (RecentlyHit > 0) RecentlyHit--;

            HookAnim.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
            // The hook always follows the hero. While |Picked| is between 1 and 24, its Z is
            // overwritten with (25 - |Picked|) * 2, so a Picked of -10 gives Z = 30 and the hook
            // sinks as Picked moves away from zero.
            HookPosition = Player.Position;
            #region hook positioning
            if (Player.Picked != 0)
            {
                if (Math.Abs(Player.Picked) < 25)
                {
                    if (Player.Picked > 0)
                    {
                        HookPosition.Z = (25 - Player.Picked) * 2;
                    }
                    else
                    {
                        HookPosition.Z = (25 + Player.Picked) * 2;
                    }
                }
            }
            #endregion

            #region damage given on player handling
            // Damage works as a queue. Entry 0 is applied to the hero, then to movable items, then
            // to at most one enemy, and then removed. Entries added while the loop runs, such as
            // heals and counter-hits, are handled in the same loop.
            while (Damage.Count != 0)
            {
                // The hero is hit by damage on its tile, or by ranged damage lying within 0.6
                // tiles of the hero's world position divided by 8. Damage with Origin -1 reaches
                // the hero only when its Amount is negative, so SelfHeal counter-hits never hurt
                // it.
                if ((Damage[0].Position.Equals(Player.TilePosition) || (Damage[0].Ranged && Vector2.Distance(Damage[0].Position, new Vector2(Player.Position.X / 8, Player.Position.Y / 8)) < 0.6f))
                    && Player.Damageable && !(Damage[0].Origin == -1 && Damage[0].Amount >= 0))
                {
                    // Rato and koko scale the damage the hero takes, and trance affects only
                    // non-negative amounts.
                    float Rato = 1.0f, koko = 1.0f;
                    if (Player.Trance > 0 && Damage[0].Amount >= 0)
                    {
                        switch (Player.Type)
                        {
                            case "Hercules":
                                // Hercules in trance takes 30% of the damage, so 20 becomes 6.
                                Rato = 0.3f;
                                break;
                            case "Mantis":
                                // Mantis in trance spends it on a counter. A SelfHeal carrying
                                // twice the damage is queued on the attacker's tile, so Origin
                                // must be a valid Enemy index here, and the hero then takes half.
                                // For example, 20 damage costs 10 HP and sends 40 back.
                                Player.Trance = 0;
                                SelfHeal.Amount = Damage[0].Amount * 2;
                                SelfHeal.Effect = 0;
                                SelfHeal.Position = Enemy[Damage[0].Origin].TilePosition;
                                Damage.Add(SelfHeal);
                                // The hero turns toward the attack, and AOEAngle gets the opposite
                                // code: 1 maps to 3, 2 to 4, 3 to 1 and 4 to 2.
                                switch (Damage[0].Angle)
                                {
                                    case 1:
                                        Player.Rotation.Z = 0;
                                        Player.AOEAngle = 3;
                                        break;
                                    case 2:
                                        Player.Rotation.Z = 3 * MathHelper.Pi / 2;
                                        Player.AOEAngle = 4;
                                        break;
                                    case 3:
                                        Player.Rotation.Z = MathHelper.Pi;
                                        Player.AOEAngle = 1;
                                        break;
                                    case 4:
                                        Player.Rotation.Z = MathHelper.Pi/2;
                                        Player.AOEAngle = 2;
                                        break;
                                }
                                koko = 0.5f;
                                break;
                        }
                    }
                    // Effect 10 summons an Ant2 through Spawn, which carries the same
                    // preconditions as any other Spawn call.
                    if (Damage[0].Effect == 10)
                    {
                        Spawn("Ant2");
                    }
                    // The cast to int truncates, so a scaled result of 6.9 removes 6 HP. A
                    // negative amount raises HP.
                    Player.HP -= (int)((float)Damage[0].Amount * Rato * koko);

                    // A heal shows the positive number in green. Damage above 12 plays the heavy
                    // impact sound, and any damage bleeds and shows a red number.
                    if (Damage[0].Amount < 0) Texts.Add(new Text(((int)((float)Damage[0].Amount * Rato * koko * -1)).ToString(), Player.Position,
                        Direction, 2, Color.LawnGreen, 1, 150, Vector2.Zero));
                    else
                    {
                        if (Damage[0].Amount > 12) MUI[2].Play();
                        else MUI[3].Play();
                        BloodSpill(Player.Position, Damage[0].Amount);
                        Texts.Add(new Text(((int)((float)Damage[0].Amount * Rato * koko)).ToString(), Player.Position,
                            Direction, 2, Color.Red, 1, 150, Vector2.Zero));
                        // RecentlyHit is set from the damage amount and capped at 60 frames.
                        RecentlyHit = Damage[0].Amount;
                        if (RecentlyHit > 60) RecentlyHit = 60;
                    }
                    
                    Direction *= -1;
                }

                for (int i = 0; i < Item.Count; i++)
                {
                    // Only Effect 3 on a movable item's tile pushes it, moving it one tile by
                    // Angle: 1 is Y+1, 2 is X+1, 3 is Y-1 and 4 is X-1. SMap frees the old tile
                    // and marks the new one -5, and the angle is stored in Action.
                    if (Damage[0].Position.Equals(Item[i].TilePosition) && Item[i].Movable && Damage[0].Effect == 3)
                    {
                        Item[i].Action = Damage[0].Angle;
                        SMap[(int)Item[i].TilePosition.X, (int)Item[i].TilePosition.Y] = 0;
                        switch (Item[i].Action)
                        {
                            case 1:
                                Item[i].TilePosition.Y++;
                                break;
                            case 2:
                                Item[i].TilePosition.X++;
                                break;
                            case 3:
                                Item[i].TilePosition.Y--;
                                break;
                            case 4:
                                Item[i].TilePosition.X--;
                                break;
                        }
                        SMap[(int)Item[i].TilePosition.X, (int)Item[i].TilePosition.Y] = -5;
                    }
                } // colision with item

                // An enemy qualifies when it is active and alive, and either ranged damage lands
                // on its exact tile or any damage lies within 0.9 tiles of its world position
                // divided by 8. Damage from the enemy itself only counts when it is a heal. The
                // break below means one entry affects at most one enemy.
                for (int i = 0; i < Enemy.Count; i++)
                    if (Enemy[i].Active && Enemy[i].HP > 0 && ((Damage[0].Position.Equals(Enemy[i].TilePosition) && Damage[0].Ranged || 
                        Vector2.Distance(Damage[0].Position, new Vector2(Enemy[i].Position.X / 8, Enemy[i].Position.Y / 8)) < 0.9f) && 
                        (Damage[0].Origin != i || (Damage[0].Amount < 0))))
                    {
                        // Hit reactions run only for non-negative amounts: a sound from Sound[0]
                        // or Sound[1] plays, then the effect is applied.
                        if (Damage[0].Amount >= 0)
                        {
                            Enemy[i].Sound[Random.Next(0, 2)].Play();
                            switch (Damage[0].Effect)
                            {
                                case 1:
                                    // Effect 1 sets Flying to half of EffectAmount, truncated, so
                                    // 7 gives 3. Bosses ignore effects 1 and 2.
                                    if (!Enemy[i].Boss) Enemy[i].Flying = (int)(Damage[0].EffectAmount / 2f);
                                    break;
                                case 2:
                                    if (!Enemy[i].Boss)
                                    {
                                        Enemy[i].Knocking = Damage[0].EffectAmount;
                                        Enemy[i].Direction = Damage[0].Angle;
                                    }
                                    break;
                                case 6:
                                    // Effect 6 queues a heal of EffectAmount for the hero on every
                                    // hit.
                                    SelfHeal.Position = Player.TilePosition;
                                    SelfHeal.Amount = -Damage[0].EffectAmount;
                                    Damage.Add(SelfHeal);
                                    break;
                            }
                        }
                        // Combo counts combo-generating hits, and the combo sound plays on the hit
                        // that takes it from 2 to 3.
                        if (Player.Combo == 2 && Damage[0].ComboGenerating) MUI[9].Play();
                        if (Damage[0].ComboGenerating) Player.Combo++;
                        BloodSpill(Enemy[i].Position, Damage[0].Amount);
                        Enemy[i].HP -= Damage[0].Amount;
                        if (Enemy[i].HP <= 0)
                        {
                            // This branch is reached only on the hit that brings HP to zero or
                            // below, because the HP > 0 test above skips enemies that are already
                            // dead.
                            Enemy[i].Sound[3].Play();
                            // A dummy kill shows LUI[44] and is not counted. Any other kill lowers
                            // EnemiesAlive, and a dead Digger frees its tile in SMap.
                            if (Enemy[i].Type == "Dummy") Texts.Add(new Text(LUI[44], Enemy[i].Position, 0, 0, Color.Wheat, 0, 500, Vector2.Zero));
                            else
                            {
                                EnemiesAlive--;
                                if (Enemy[i].Type == "Digger") SMap[(int)Enemy[i].TilePosition.X, (int)Enemy[i].TilePosition.Y] = 0;
                            }
                            // LUI[46] is shown when EnemiesAlive reaches zero outside survival
                            // mode.
                            if (EnemiesAlive == 0 && !Survival) Texts.Add(new Text(LUI[46], Enemy[i].Position, 0, 0, Color.Wheat, 0, 500, Vector2.Zero));
                            // A ResetCD of -1 leaves cooldowns alone; any other value sets that
                            // ability's cooldown to 30.
                            if(Damage[0].ResetCD > -1)
                                Player.Cooldown[Damage[0].ResetCD] = 30;
                            // Effect 4 heals the hero by EffectAmount on a kill.
                            if (Damage[0].Effect == 4)
                            {
                                SelfHeal.Amount = -Damage[0].EffectAmount;
                                SelfHeal.Position = Player.TilePosition;
                                Damage.Add(SelfHeal);
                            }

                            // Kills less than 3.5 seconds apart chain. KillCount rises and the
                            // hero heals 14 + 2 × KillCount, so the second quick kill heals 16. A
                            // slower kill resets the chain to 0 and heals nothing.
                            if (gameTime.TotalGameTime - LastKill < new TimeSpan(0, 0, 0, 3, 500))
                            {
                                KillCount++;
                                SelfHeal.Amount = -14 - KillCount * 2;
                                SelfHeal.Position = Player.TilePosition;
                                Damage.Add(SelfHeal);
                            }
                            else KillCount = 0;

                            // The cap is applied after the heal is queued, so once a chain passes
                            // five, every further quick kill heals 26 and shows LUI[25]. The
                            // labels run from LUI[21] to LUI[25].
                            if (KillCount > 5) KillCount = 5;

                            if (KillCount > 0) Texts.Add(new Text(LUI[20 + KillCount], Enemy[i].Position + new Vector3(0,0,-8), 0, 1, Color.Orange, 2, 130, Vector2.Zero));
                            LastKill = gameTime.TotalGameTime;                                
                        }
                        // An amount of 0 shows no number, a heal shows green and damage shows in
                        // gold.
                        if (Damage[0].Amount < 0) Texts.Add(new Text((Damage[0].Amount * -1).ToString(), Enemy[i].Position,
                           Direction, 2, Color.LawnGreen, 1, 150, Vector2.Zero));
                        else if (Damage[0].Amount != 0)
                            Texts.Add(new Text(Damage[0].Amount.ToString(), Enemy[i].Position - new Vector3(0,0,0), Direction, 2,
                                new Color(218, 175, 60), 1, 150, Vector2.Zero));
                        Direction *= -1;
                        break;
                    }
                // Removal comes last, so entry 0 stays the same damage through all three checks.
                Damage.RemoveAt(0);
            }
            #endregion

            #region update classes

            #region enemy
            // Inactive enemies are skipped here, in CalculateMap, in the damage checks and in
            // Draw.
            for (int i = 0; i < Enemy.Count; i++)
            {
                if (Enemy[i].Active)
                {
                    // Only bosses receive the smoke particle system.
                    if (Enemy[i].Boss) Enemy[i].Update(gameTime, Map, Damage, Player.State, smokePlumeParticles);
                    else Enemy[i].Update(gameTime, Map, Damage, Player.State, null);

                    UpdateMap(i);

                    // An enemy is deactivated once its Dead counter passes 60.
                    if (Enemy[i].Dead > 60)
                        Enemy[i].Active = false;
                }
            }
            #endregion

            #region items
            // Each item updates itself, then the type rules run. A door reads button State as set
            // earlier in this same pass, so a door listed before its button reacts one frame
            // later.
            for(int i = 0; i < Item.Count; i++)
            {
                Item[i].Update(gameTime);
                switch (Item[i].Type)
                {
                    case "End":
                        // The exit triggers when the hero stands on its tile within 0.5 world
                        // units of the tile's world position, is not already leaving, and no
                        // counted enemies remain. The hero then becomes undamageable and Picked
                        // starts going negative.
                        if (Player.TilePosition.Equals(Item[i].TilePosition) && Vector2.Distance(new Vector2(Player.Position.X, Player.Position.Y), Item[i].TilePosition * 8) <= 0.5f && Player.Picked == 0)
                        {
                            if (EnemiesAlive == 0)
                            {
                                Player.Damageable = false;
                                Player.Picked--;
                            }
                        } 
                        break;
                    case "Button":
                        // A button is pressed while any ball shares its tile and lies within 6
                        // world units. A miss on one ball resets State to 0, but a later match
                        // sets it back, so the result is 1 exactly when some ball matches.
                        for (int j = 0; j < Ball.Length; j++)
                        {
                            if (Item[i].TilePosition.Equals(Item[Ball[j]].TilePosition) && Vector3.Distance(Item[Ball[j]].Position, Item[i].Position) <= 6f)
                            {
                                if (Item[i].State == 0)
                                {
                                    Item[i].State = 1;
                                }
                                break;
                            }
                            else
                                if (Item[i].State == 1) Item[i].State = 0;

                        }
                        break;
                    case "Door":
                        // A door opens while any pressed button's Target equals its Label, using
                        // the same any-match pattern as buttons.
                        for (int j = 0; j < Button.Length; j++)
                        {
                            if (Item[Button[j]].State == 1 && Item[Button[j]].Target.Equals(Item[i].Label))
                            {
                                if (Item[i].State == 0)
                                {
                                    Item[i].State = 1;
                                }
                                break;
                            }
                            else
                                if (Item[i].State == 1) Item[i].State = 0;

                        }
                        break;
                    case "Reset":
                        // Standing on a reset pad within 0.9 world units sends every ball whose
                        // Label equals the pad's Target back to its StartPosition. The ball's -5
                        // mark moves with it in SMap, and it is placed at a height of half a tile.
                        if (Player.TilePosition.Equals(Item[i].TilePosition) && Vector2.Distance(new Vector2(Player.Position.X, Player.Position.Y), Item[i].TilePosition * 8) <= 0.9f)
                            for(int j = 0; j < Ball.Length; j++)
                            {
                                if (Item[Ball[j]].Label.Equals(Item[i].Target))
                                {
                                    SMap[(int)Item[Ball[j]].TilePosition.X, (int)Item[Ball[j]].TilePosition.Y] = 0;
                                    Item[Ball[j]].TilePosition = Item[Ball[j]].StartPosition;
                                    Item[Ball[j]].Position = new Vector3(Item[Ball[j]].TilePosition.X, Item[Ball[j]].TilePosition.Y, 0.5f) * 8;
                                    SMap[(int)Item[Ball[j]].TilePosition.X, (int)Item[Ball[j]].TilePosition.Y] = -5;
                                }
                            }
                        break;
                }
            }
            #endregion
            
            #region text
            // k counts the texts removed so far, so i - k always points at the next unvisited
            // entry after RemoveAt shifts the list. h does the same for triggers.
            int h = 0, k = 0;
            for (int i = 0; i - k < Texts.Count; i++)
            {
                // Step advances by one per frame, and a text disappears once Step exceeds its
                // Duration.
                Texts[i - k].Step++;
                if (Texts[i - k].Step > Texts[i - k].Duration)
                {
                    Texts.RemoveAt(i - k);
                    k++;
                }
            }
            #endregion

            #region Text messages
            for(int i = 0; i - h < TextTrigger.Count; i++)
            {
                // A trigger fires when the hero enters its tile, plays MUI[0] and is removed, so
                // each trigger fires once per level.
                if (Player.TilePosition.Equals(TextTrigger[i-h].Position))
                {
                    MUI[0].Play();
                    TextInfo TT = TextTrigger[i - h];
                    // TT.Label is an index into the UI string list LUI.
                    string s = LUI[TT.Label];
                    int d = 0, j = 30;
                    // Texts longer than 30 characters are split. From index 30 the scan moves
                    // forward to the first space; the part before it becomes one line, and
                    // everything after the space carries on. Each line sits one row lower via d.
                    // For example, 45 characters with a space at 33 give a 33-character line and
                    // an 11-character last line at 85% opacity.
                    if (s.Length > 30)
                    {
                        while (s.Length > 30)
                        {
                            while (s[j] != ' ')
                                if (j == s.Length - 1) break;
                                else j++;

                            Texts.Add(new Text(s.Remove(j), Player.Position, TT.Direction, TT.Speed, Color.White, TT.Font, TT.Duration, TT.Offset + new Vector2(0,d)));
                            s = s.Remove(0, j + 1);
                            j = 30;
                            d++;
                        }
                        Texts.Add(new Text(s, Player.Position, TT.Direction, TT.Speed, Color.White * 0.85f, TT.Font, TT.Duration, TT.Offset + new Vector2(0,d)));
                    }
                    else Texts.Add(new Text(LUI[TT.Label], Player.Position, TT.Direction, TT.Speed, Color.White, TT.Font, TT.Duration, Vector2.Zero));
                    TextTrigger.RemoveAt(i-h);
                    h++;
                }
            }
            #endregion

            #region survival
            // A wave fires whenever Time passes 15 × SurvivalLevel seconds, so the first wave
            // fires on the first frame and the rest follow every 15 seconds.
            if (Survival)
                if(Time > new TimeSpan(0,0,15*SurvivalLevel))
                {
                    SurvivalLevel++;
                    // Odd waves spawn two Ant1 and even waves spawn one. Tant joins from wave 2,
                    // Rapid from 4, Mandi from 6, Leaper from 8 and Ant2 from 10.
                    for(int i = 0; i < SurvivalLevel%2+1; i++)
                    {
                        Spawn("Ant1");
                    }
                    if (SurvivalLevel > 1)
                    {
                        Spawn("Tant");
                    }
                    if (SurvivalLevel > 3)
                    {
                        Spawn("Rapid");
                    }
                    if (SurvivalLevel > 5)
                    {
                        Spawn("Mandi");
                    }
                    if (SurvivalLevel > 7)
                    {
                        Spawn("Leaper");
                    }
                    if (SurvivalLevel > 9)
                    {
                        Spawn("Ant2");
                    }
                }
            #endregion
            #endregion
        }

        /// <summary>
        /// Prepare rendering device for rendering
        /// </summary>
        /// <param name="GameTime">current game time</param>
        public void Draw(GameTime GameTime)
        {
            #region Draw
            #region Map
            // Draw order is ground, particles, items, enemies, hero and hook, then 2D text and the
            // HUD. To3DReady is called before each 3D group and before each enemy.
            Render.To3DReady();
            Render.DisplayGround();
            #endregion

            #region particle effects
            Render.To3DReady();
            Render.DisplayParticle(fireParticles, smokePlumeParticles);
            #endregion

            #region items
            Render.To3DReady();
            for (int i = 0; i < Item.Count; i++)
            {
                // Items pass -1 for HP and MaxHP; only enemies pass real values.
                Render.Display(Item[i].Model, Item[i].Animate, Item[i].Position, Item[i].Rotation, Item[i].Scale, -1, -1);
            }
            #endregion

            #region enemies

            for (int i = 0; i < Enemy.Count; i++)
            {
                Render.To3DReady();
                if (Enemy[i].Active)
                    Render.Display(Enemy[i].Model, Enemy[i].Animate, Enemy[i].Position, Enemy[i].Rotation, Enemy[i].Scale, Enemy[i].HP, Enemy[i].MaxHP);
            }
            #endregion

            #region player
            Render.To3DReady();
            Render.Display(Player.Model, Player.Animate, Player.Position, Player.Rotation, 1f, -1, -1);
            #endregion
            #region hook

            // The hook is shown only while |Picked| exceeds 1, which matches the range in which
            // Update lifts it.
            if (Math.Abs(Player.Picked) > 1)
                    Render.Display(Hook, HookAnim, HookPosition, Vector3.Zero, 1f, -1, -1);

            #endregion
            #endregion

            #region 2D
            // Several states are set twice. The ones left in effect are default depth,
            // counter-clockwise culling, LinearWrap sampling and opaque blending.
            Graphics.GraphicsDevice.DepthStencilState = DepthStencilState.None;
            Graphics.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            Graphics.GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;
            Graphics.GraphicsDevice.BlendState = BlendState.Opaque;
            Graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            Graphics.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;


            #region Text
            for (int i = 0; i < Texts.Count; i++)
            {
                Render.DisplayText(Texts[i].Label, Texts[i].Position, Texts[i].Step, Texts[i].Direction, Texts[i].Speed,
                    Texts[i].Color, Texts[i].Font, Texts[i].Offset);
            }
            #endregion

            #region UI
            // RecentlyHit and Controls go to the HUD along with HP, combo and cooldowns.
            Render.DisplayUI(Player.HP, Player.MaxHP, Player.Combo, Player.Cooldown, Player.TotalCooldown, GameTime, RecentlyHit, Controls);
            #endregion
            #endregion
        }
        #endregion
    }
}
