/*
 * Runs the game's top-level loop as a state machine on GameState: -1 is the MenuEngine (its
 * menuState picks the main, mode or hero list), 1 level selection, 2 options, 3 controls, 4 hero
 * preview, 5 the summary sheet and 0 live play in PlayEngine. Initialize loads fonts, textures,
 * sounds and language strings, builds PlayEngine and reads unlock progress. LoadMenu then builds
 * every menu screen from the shared Width, Height and LUI fields. Update reads the keyboard once
 * per frame, and only the branch for the current state handles it; that branch moves on by
 * assigning GameState. Draw paints a shaded background under every screen but play, then the
 * current screen. A story run goes mode list, level selection, hero list, summary, play and back
 * to the summary, while survival skips level selection; winning the newest unlocked level advances
 * Progress, rewrites the save file and appends the next level.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;
using ZALNETRO;

namespace IW
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        
        GraphicsDeviceManager Graphics;
	    /// <summary>
	    /// Loaded in Initialize in the order main font, floating text font and CD font, so index 0
	    /// serves the menus and HUD and index 2 the pause panel text.
	    /// </summary>
	    List<SpriteFont> Font;
        Song MenuSong;
        SpriteBatch SpriteBatch;
        /// <summary>
        /// Indexed by load order in Initialize: 5 is the menu background, which sizes MenuAspect
        /// and is drawn behind every non-play screen, and 16 is the pause panel; the whole list is
        /// also handed to PlayEngine.
        /// </summary>
        List<Texture2D> GUI;
        /// <summary>
        /// Localized strings from the Language file, addressed by fixed index (33 and 34 are the
        /// two hero names, for example); LoadMenu and Play.LUI are refreshed from it when the
        /// language changes.
        /// </summary>
        List<string> LUI;
        /// <summary>
        /// Menu sounds by load order: 0 is played on confirm, 1 on moving the selection and 2 is
        /// passed to Summary.
        /// </summary>
        List<SoundEffect> MUI;
        KeyboardState KeyState;
        LevelSelection LevelSelection;
        Options Options;
        Summary Summary;
        Controls Controls;
        MenuEngine Menu;
        PlayEngine Play;
        Preview Preview;
        Language Language;
        
        Effect MenuShader;
        /// <summary>
        /// Index into Cheats of the code last read or saved, 0 when the save file matches none;
        /// LoadLevels lists Progress + 2 entries, up to all 16.
        /// </summary>
        int Progress = 0;
        /// <summary>
        /// -1 main menu, 0 play, 1 level selection, 2 options, 3 controls, 4 preview, 5 summary;
        /// Initialize starts it at -1.
        /// </summary>
        int GameState;
        /// <summary>
        /// Ordered list of 18 save codes; a code's position is the progress value it stands for, so
        /// the save file holds one code.
        /// </summary>
        string[] Cheats;
        /// <summary>
        /// Edge flags for menu keys: each is set while its key is up and cleared when a press is
        /// handled, so a held key acts once until released instead of once per frame.
        /// </summary>
        bool MenuUp = false;
        bool MenuDown = false;
        bool MenuRight = false;
        bool MenuLeft = false;
        bool MenuEnter = false;
        bool MenuEsc = false;
        /// <summary>
        /// Map and hero passed to Play.Start, kept so the pause menu's restart can replay the same
        /// run.
        /// </summary>
        string LastMap;
        string LastHero;
        int Width;
        int Height;
        /// <summary>
        /// Width in pixels of the menu background when stretched to the full Height with its aspect
        /// ratio kept.
        /// </summary>
        int MenuAspect;

        /// <summary>
        /// Toggled by Escape during play; while set, Play.Update is skipped and the pause panel is
        /// drawn.
        /// </summary>
        bool Paused;

        public static int Till = 8;

        /// <summary>
        /// Set from the mode list; it is passed to Play.Start and picks the HUD's second line and
        /// where Enter and Escape lead after a run.
        /// </summary>
        bool Survival;
        /// <summary>
        /// True only when the level chosen is the last one listed, the newest unlocked, so only
        /// winning that level calls SaveProgress.
        /// </summary>
        bool Progressing = false;
        
        
        public Game1()
        {
            // Only the graphics manager and content root are set here; all loading waits for
            // Initialize.
            Graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

        }

        protected override void Initialize()
        {
            
            GameState = -1;
            Paused = false;
            
            // The back buffer starts at the desktop resolution in a window; LoadMenu later
            // switches to the saved resolution and full-screen setting.
            DisplayMode screen = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
            Graphics.PreferredBackBufferHeight = screen.Height;
            Graphics.PreferredBackBufferWidth = screen.Width;
            Graphics.IsFullScreen = false;
            Graphics.ApplyChanges();
            // Width and Height are read back after ApplyChanges and drive every menu layout.
            Width = Graphics.PreferredBackBufferWidth;
            Height = Graphics.PreferredBackBufferHeight;


            MenuShader = Content.Load<Effect>("MenuEffect");

	        Font = new List<SpriteFont>();
            Font.Add(Content.Load<SpriteFont>(@"Fonts\MainFont"));
            Font.Add(Content.Load<SpriteFont>(@"Fonts\FloatingTextFont"));
            Font.Add(Content.Load<SpriteFont>(@"Fonts\CDFont"));

            GUI = new List<Texture2D>();
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\hp"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\hpbar"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\ui_bar"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\player_bar"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\player_hp"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\menu_background"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\menu_cover"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\cp_0"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\cp_1"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\cp_2"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\cp_3"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\hp_warning"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\hit_warning"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\Icons\icon_frame"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\Icons\icon_emboss"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\cp_glow"));
            GUI.Add(Content.Load<Texture2D>(@"Pics\UI\pause_background"));
            // Scales the background's width by Height over its texture height so its ratio is
            // kept; a 1024 by 768 texture at Height 1080 gives 1080 / 768 * 1024 = 1440.
            MenuAspect = (int)((float)Height / (float)GUI[5].Height * GUI[5].Width);
            
            MenuSong = Content.Load<Song>(@"Sounds\Music\Damage Vault - Damaged");
            // The menu song loops until a run starts; Update stops it when play begins and
            // restarts it when a run ends or is quit.
            MediaPlayer.Play(MenuSong);
            MediaPlayer.IsRepeating = true;

            MUI = new List<SoundEffect>();
            MUI.Add(Content.Load<SoundEffect>(@"Sounds\SFX\Menu\menu_enter"));
            MUI.Add(Content.Load<SoundEffect>(@"Sounds\SFX\Menu\menu_slide"));
            MUI.Add(Content.Load<SoundEffect>(@"Sounds\SFX\stamped"));

            String line;
            // Only the first line of config.cfg is read; its first ten characters are dropped and
            // the rest names the language file, so a name N after that prefix opens
            // Language\N.iwl.
            StreamReader sr = new StreamReader("config.cfg");
            using (sr) 
            {
                     line = sr.ReadLine();
            }
            Language = new Language(Path.Combine("Language", line.Remove(0,10) + ".iwl"));
            LUI = Language.LUI;  
            // PlayEngine must exist before LoadMenu, which writes Play.LUI and Play.Controls and
            // may call Play.ChangeResolution.
            Play = new PlayEngine(Content, Graphics.GraphicsDevice.Viewport.AspectRatio, Graphics, Font, GUI,LUI);
            Play.MediaVolume = MediaPlayer.Volume;

            // Must run before LoadMenu, whose LoadLevels reads Progress to decide which levels to
            // list.
            LoadProgress();

            LoadMenu();

            Play.explosionParticles = new ExplosionParticleSystem(this, Content);
            Play.explosionSmokeParticles =new ExplosionSmokeParticleSystem(this, Content);
            Play.projectileTrailParticles = new ProjectileTrailParticleSystem(this, Content);
            Play.smokePlumeParticles = new SmokePlumeParticleSystem(this, Content);
            Play.fireParticles = new FireParticleSystem(this, Content);
            //change particle systems' draw order
            Play.smokePlumeParticles.DrawOrder = 100;
            Play.explosionSmokeParticles.DrawOrder = 200;
            Play.projectileTrailParticles.DrawOrder= 300;
            Play.explosionParticles.DrawOrder = 400;
            Play.fireParticles.DrawOrder = 500;

            // Registered as game components, so base.Update and base.Draw run them each frame
            // after this class's own work, drawn in ascending DrawOrder from smoke plume to fire.
            Components.Add(Play.explosionParticles);
            Components.Add(Play.explosionSmokeParticles);
            Components.Add(Play.projectileTrailParticles);
            Components.Add(Play.smokePlumeParticles);
            Components.Add(Play.fireParticles);
	
            
            base.Initialize();
       }

        /// <summary>
        /// Reads the first line of IW.iwp and sets Progress to the index of the first code it
        /// equals; a line matching no code leaves Progress at its current value.
        /// </summary>
        void LoadProgress()
        {
            String line;
            Cheats = new string[18];
            Cheats[0] = "xgJH92BmaX";
            Cheats[1] = "owbHGaO4i5";
            Cheats[2] = "qJQbKZiRjG";
            Cheats[3] = "AaxvVYPgj4";
            Cheats[4] = "cPFhlOCkoI";
            Cheats[5] = "n9Tbnkck20";
            Cheats[6] = "Qerr8dPzud";
            Cheats[7] = "iS0PrmHexf";
            Cheats[8] = "QAkpIOjF2y";
            Cheats[9] = "5FuMT1Z69x";
            Cheats[10] = "DlK92JLYab";
            Cheats[11] = "0Fow8drmlN";
            Cheats[12] = "mMyEG8K4Vg";
            Cheats[13] = "dXOb0PzcWx";
            Cheats[14] = "evAc7HMobN";
            Cheats[15] = "eUb9tK6ps9";
            Cheats[16] = "9tZCB0KfgQ";
            Cheats[17] = "9vbz7hQI9i";

            StreamReader sr = new StreamReader("IW.iwp");
            using (sr) 
            {
                line = sr.ReadLine();
            }
            for (int i = 0; i < Cheats.Length; i++)
            {
                if (line.Equals(Cheats[i]))
                {
                    Progress = i;
                    break;
                }
            }
        }

        void SaveProgress(int x)
        {
            // Progress moves forward by exactly one step, whatever x is, up to the last code. The
            // code for the new level overwrites the save file, and LoadLevels then appends the
            // newly unlocked entry.
            if (Progress < Cheats.Length - 1)
                Progress++;
            StreamWriter sw = new StreamWriter("IW.iwp");
            sw.Write(Cheats[Progress]);
            sw.Close();
            LoadLevels();
        }

        /// <summary>
        /// Appends level entries in a fixed order, each guarded by Progress and by the current
        /// count, so an entry is added only when every earlier one is present and repeated calls
        /// add only what is new. Example: Progress 2 on an empty list adds Tutorial, Initium,
        /// Tepidus and Laquedus, leaving 4 items; after SaveProgress raises it to 3, the next call
        /// adds only Celeritas.
        /// </summary>
        void LoadLevels()
        {
            if (LevelSelection.menuItemCount == 0)
                LevelSelection.addMenuItem("Tutorial", "tutorial");
            if (Progress >= 0)
                if (LevelSelection.menuItemCount == 1)
                    LevelSelection.addMenuItem("Initium", "initium");
            if (Progress >= 1)
                if (LevelSelection.menuItemCount == 2)
                    LevelSelection.addMenuItem("Tepidus", "tepidus");
            if (Progress >= 2)
                if (LevelSelection.menuItemCount == 3)
                    LevelSelection.addMenuItem("Laquedus", "Laquedus");
            if (Progress >= 3)
                if (LevelSelection.menuItemCount == 4)
                    LevelSelection.addMenuItem("Celeritas", "celeritas");
            if (Progress >= 4)
                if (LevelSelection.menuItemCount == 5)
                    LevelSelection.addMenuItem("Christianae", "christianae");
            if (Progress >= 5)
                if (LevelSelection.menuItemCount == 6)
                    LevelSelection.addMenuItem("Recta", "recta");
            if (Progress >= 6)
                if (LevelSelection.menuItemCount == 7)
                    LevelSelection.addMenuItem("Lignum", "lignum");
            if (Progress >= 7)
                if (LevelSelection.menuItemCount == 8)
                    LevelSelection.addMenuItem("Catta", "catta");
            if (Progress >= 8)
                if (LevelSelection.menuItemCount == 9)
                    LevelSelection.addMenuItem("Conventus", "conventus");
            if (Progress >= 9)
                if (LevelSelection.menuItemCount == 10)
                    LevelSelection.addMenuItem("Senex", "senex");
            if (Progress >= 10)
                if (LevelSelection.menuItemCount == 11)
                    LevelSelection.addMenuItem("Mendum", "mendum");
            if (Progress >= 11)
                if (LevelSelection.menuItemCount == 12)
                    LevelSelection.addMenuItem("Postremus", "postremus");
            if (Progress >= 12)
                if (LevelSelection.menuItemCount == 13)
                    LevelSelection.addMenuItem("Velox", "velox");
            if (Progress >= 13)
                if (LevelSelection.menuItemCount == 14)
                    LevelSelection.addMenuItem("Repugno", "ai_test");
            if (Progress >= 14)
                if (LevelSelection.menuItemCount == 15)
                    LevelSelection.addMenuItem("Interea", "interea");

        }

        /// <summary>
        /// Rebuilds every menu object from the current Width, Height and LUI, so it is rerun
        /// whenever the language, resolution or saved options change; positions are offsets from
        /// the screen centre, 50 pixels apart in the main and options lists.
        /// </summary>
        void LoadMenu()
        {
            //MAIN MENU SECTION
            Menu = new MenuEngine(
                new Color(0.25f, 0.25f, 0.25f),
                new Color(0.511f, 0.617f, 0.109f),
                Font[0]);

            
            // The third argument groups the item under the menuState value Update handles for that
            // section: 0 main, 1 mode, 2 hero.
            Menu.addMenuItem(LUI[1], new Vector2 ((int)(Width / 2 - 50),(int) (Height / 2 - 80)),0,0);
            Menu.addMenuItem(LUI[2], new Vector2(Width / 2 - 50, Height / 2 - 30),0,0);
            Menu.addMenuItem(LUI[43], new Vector2(Width / 2 - 50, Height / 2 + 20),0,0);
            Menu.addMenuItem(LUI[4], new Vector2(Width / 2 - 50, Height / 2 + 70),0,0);

            //GAMEMOD SECTION
            Menu.addMenuItem(LUI[5], new Vector2(Width / 2 - 50, Height / 2 - 80),1,0);
            Menu.addMenuItem(LUI[6], new Vector2(Width / 2 - 50, Height / 2 - 30),1,0);

            //HERO SELECTION
             Menu.addMenuItem(LUI[33], new Vector2(Width / 2 - 50, Height / 2 - 80), 2, 0);
             Menu.addMenuItem(LUI[34], new Vector2(Width / 2 - 50, Height / 2- 30), 2, 0);

             //LEVEL SELECTION
             LevelSelection = new LevelSelection(
                new Color(0.25f, 0.25f, 0.25f),
                new Color(0.511f, 0.617f, 0.109f),
                Font[0],
                Width,Height);

            LoadLevels();

        

            //OPTIONS
            List<Vector2> aspects = new List<Vector2>();
            // Only display modes of at least 800 by 600 in the Color surface format are offered as
            // resolutions.
            DisplayModeCollection screens = GraphicsAdapter.DefaultAdapter.SupportedDisplayModes;
            foreach (DisplayMode screen in screens)
            {
                if (screen.Width >= 800 && screen.Height >= 600 && screen.Format == SurfaceFormat.Color)
                {
                    aspects.Add(new Vector2(screen.Width, screen.Height));
                }
            }
            Options = new Options(
                new Color(0.25f, 0.25f, 0.25f),
                new Color(0.511f, 0.617f, 0.109f),
                Font[0],
                Width,
                LUI[18],
                LUI[19],
                aspects
            );

            Options.addMenuItem(LUI[12], new Vector2 ( (int)(Width / 2 - 150), (int) (Height / 2 - 80)));
            Options.addMenuItem(LUI[13], new Vector2(Width / 2 - 150, Height / 2 - 30));
            Options.addMenuItem(LUI[14], new Vector2(Width / 2 - 150, Height / 2 + 20));
            Options.addMenuItem(LUI[15], new Vector2(Width / 2 - 150, Height / 2 + 70));
            Options.addMenuItem(LUI[16], new Vector2(Width / 2 - 150, Height / 2 + 120));
            Options.addMenuItem(LUI[17], new Vector2(Width / 2, Height / 2 + 170));

            // The language, resolution, full-screen and volume values applied below are read after
            // this call.
            Options.loadSettings();
            // When the saved language differs, the strings are reloaded and LoadMenu recurses to
            // rebuild with them; after that call returns, the rest of this call still runs, so the
            // settings below are applied twice.
            if (Language.Path != Options.getLanguage())
            {
                Language = new Language(Options.getLanguage());
                LUI = Language.LUI;
                LoadMenu();
            }
            Vector2 screenS = Options.getResolution();
            // A saved resolution that differs from the current size updates Width, Height, Play
            // and MenuAspect, then rebuilds the menus at the new size; the back buffer changes at
            // an ApplyChanges below.
            if (Width != screenS.X || Height != screenS.Y)
            {
            Width = (int)screenS.X;
            Height = (int)screenS.Y;
            Play.ChangeResolution(Width, Height);
               Graphics.PreferredBackBufferWidth = Width;
               Graphics.PreferredBackBufferHeight = Height;
               MenuAspect = (int)((float)Height / (float)GUI[5].Height * GUI[5].Width);
               LoadMenu();

           }

            Play.LUI = LUI;
            // Stored volumes are divided by 10, so a stored 7 becomes 0.7.
            SoundEffect.MasterVolume = Options.sfxVolume / 10f;
            MediaPlayer.Volume = Options.musicVolume / 10f;
            Play.MediaVolume = MediaPlayer.Volume;

            // Plays the confirm sound on every rebuild, including the one after saving options.
            MUI[0].Play();

            Graphics.IsFullScreen = Options.fullScreen;
            Graphics.ApplyChanges();

            //Summary
            Summary = new Summary(
                Content.Load<Texture2D>(@"Pics\Textures\paper"),
                Content.Load<Texture2D>(@"Pics\UI\upjs"),
                Content.Load<Model>(@"Models\Objects\stamp"),
                MUI[2],
                Font[0],Width,Height,
                LUI[47],
                LUI[48],
                LUI[49],
                LUI[50],
                LUI[51],
                LUI[52]

            );


            //Controls
            Controls = new Controls(
                new Color(0.25f, 0.25f, 0.25f),
                new Color(0.511f, 0.617f, 0.109f),
               Color.NavajoWhite,
                Font[0]
               
            );


            // Ten binding rows, 40 pixels apart.
            Controls.addMenuItem(LUI[35], new Vector2 ((int)(Width / 2 - 150), (int)(Height / 2 - 100)));
            Controls.addMenuItem(LUI[36], new Vector2(Width / 2 - 150, Height / 2 - 60));
            Controls.addMenuItem(LUI[37], new Vector2(Width / 2 - 150, Height / 2 - 20));
            Controls.addMenuItem(LUI[38], new Vector2(Width/2 - 150, Height / 2 + 20));
            Controls.addMenuItem(LUI[39], new Vector2(Width / 2 - 150, Height / 2 + 60));
            Controls.addMenuItem(LUI[40], new Vector2(Width / 2 - 150, Height / 2 + 100));
            Controls.addMenuItem(LUI[41], new Vector2(Width / 2 - 150, Height / 2 + 140));
            Controls.addMenuItem(LUI[42], new Vector2(Width / 2 - 150, Height / 2 + 180));
            Controls.addMenuItem(LUI[53], new Vector2(Width / 2 - 150, Height / 2 + 220));
            Controls.addMenuItem(LUI[54], new Vector2(Width / 2 - 150, Height / 2 + 260));
            // Play.Controls is assigned Controls.controls; Update assigns it again after edited
            // bindings are saved.
            Play.Controls = Controls.controls;
            

           
        }

        protected override void LoadContent()
        {
            // base.Initialize calls LoadContent, so the SpriteBatch exists before the first Draw
            // uses it.
            SpriteBatch = new SpriteBatch(GraphicsDevice);
        }

        protected override void UnloadContent()
        {
          

        }

        /// <summary>
        /// Samples the keyboard once and runs only the branch for the current GameState; a branch
        /// that changes GameState takes effect on the next frame. Most branches gate keys with the
        /// edge flags so each press acts once.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {


            KeyState = Keyboard.GetState();

            if (GameState == -1)
            {
                // D opens a 3D preview of the highlighted hero; it has no edge flag, but the state
                // changes at once, so it fires once per visit.
                if (Menu.menuState == 2 &&  KeyState.IsKeyDown(Keys.D))
                {
                    MUI[0].Play();
                    int hero = Menu.getSelectedNum();
                    switch (hero)
                    {
                        case (0):
                            Preview = new Preview(Graphics, Content.Load<Model>("herkules"));
                            break;
                        case (1):
                            Preview = new Preview(Graphics, Content.Load<Model>("mantis"));
                            break;
                    }
                    GameState = 4;
                }
                
                if (KeyState.IsKeyDown(Keys.Escape) && MenuEsc)
                {
                    MenuEsc = false;
                    MUI[0].Play();
                    switch (Menu.menuState)
                    {
                        case (1):
                            Menu.menuState = 0;
                            break;
                        // Backing out of hero selection returns to the screen that led here: level
                        // selection in story mode, the mode menu in survival.
                        case (2):
                            Menu.menuState = 1;
                            if (!Survival)
                                GameState = 1;
                            break;
                    }
                }
                else if (KeyState.IsKeyUp(Keys.Escape))
                    MenuEsc = true;
                if (KeyState.IsKeyDown(Keys.Up)  && MenuUp)
                {
                    Menu.selectPrev();
                    MUI[1].Play();
                    MenuUp = false;
                }
                else if (KeyState.IsKeyUp(Keys.Up))
                {
                    MenuUp = true;
                }
                if (KeyState.IsKeyDown(Keys.Down)&& MenuDown)
                {
                    Menu.selectNext();
                    MenuDown = false;
                    MUI[1].Play();
                }
                else if (KeyState.IsKeyUp(Keys.Down))
                {
                    MenuDown = true;
                }
                // Enter acts on the highlighted item of the current section: main items open the
                // mode list, options or controls, or exit; mode items choose story (on to level
                // selection) or survival (straight to the hero list with the survival map).
                if (KeyState.IsKeyDown(Keys.Enter) && MenuEnter)
                {
                    MenuEnter = false;
                    MUI[0].Play();
                    switch( Menu.menuState)
                    {
                        case (0):
                            switch (Menu.getSelectedNum())
                            {
                                case (0):
                                    Menu.menuState = 1;
                                    break;
                                case (1):
                                    GameState = 2;
                                    break;
                                case (2):
                                    GameState = 3;
                                    break;
                                case (3):
                                    Exit();

                                    break;
                            }
                            break;
                        case (1):
                            switch (Menu.getSelectedNum())
                            {
                                case (0):
                                    Survival = false;
                                    GameState = 1;
                                    break;
                                case (1):
                                    Survival = true;
                                    LastMap = "survival";
                                    Menu.menuState = 2;
                                    break;
        
                            }
                            break;
                        // Choosing a hero completes the run setup: the map comes from the level
                        // list unless in survival, Play.Finished is reset to 0 so the summary acts
                        // as a briefing, and the sheet gets the mode and hero names.
                        case (2):
                            String hero = "";
                            String mode = "";
                            switch (Menu.getSelectedNum())
                            {
                                case (0):
                                    LastHero = "Hercules";
                                    hero = LUI[33];
                                    break;
                                case (1):
                                    LastHero = "Mantis";
                                    hero = LUI[34];
                                    break;
                            }
                            MUI[0].Play();
                            Paused = false;
                            if (Survival)
                                mode = "Survival";
                            else
                            {
                                LastMap = LevelSelection.mapNames[LevelSelection.getSelectedNum()];
                                mode = LevelSelection.menuItems[LevelSelection.getSelectedNum()];
                            }
                            Menu.curMenuItem = 0;
                            MenuEnter = false;
                            Play.Finished = 0;
                            Summary.WriteNew(mode, hero);
                            GameState = 5;
                            break;
                    }
                }
                else if (KeyState.IsKeyUp(Keys.Enter))
                {
                    MenuEnter = true;
                }
                Menu.Update(gameTime);
            }
            //LevelSelection
            else if (GameState == 1)
            {
                LevelSelection.Update(gameTime);
                if (KeyState.IsKeyDown(Keys.Up)  && MenuUp)
                {
                    LevelSelection.selectPrev();
                    MUI[1].Play();
                    MenuUp = false;
                }
                else if (KeyState.IsKeyUp(Keys.Up))
                {
                    MenuUp = true;
                }
                if (KeyState.IsKeyDown(Keys.Down)&& MenuDown)
                {
                    LevelSelection.selectNext();
                    MenuDown = false;
                    MUI[1].Play();
                }
                else if (KeyState.IsKeyUp(Keys.Down))
                {
                    MenuDown = true;
                }
                
                if(KeyState.IsKeyDown(Keys.Escape)&& MenuEsc)
                {
                    MenuEsc = false;
                    GameState = -1;
                    // Back to the mode menu, also when a finished level led here from hero selection.
                    Menu.menuState = 1;
                }
                else if (KeyState.IsKeyUp(Keys.Escape))
                    MenuEsc = true;
                if (KeyState.IsKeyDown(Keys.Enter) && MenuEnter)
                {
                    MUI[0].Play();
                    MenuEnter = false;
                    GameState = -1;
                    // Picking the last, newest entry marks the run as progressing; an older level
                    // can be replayed without advancing anything. Either way the hero list comes
                    // next.
                    if (LevelSelection.getSelectedNum() == LevelSelection.menuItemCount - 1)
                        Progressing = true;
                    else
                        Progressing = false;
                    Menu.menuState = 2;
                }
                else if (KeyState.IsKeyUp(Keys.Enter))
                    MenuEnter = true;
            }
            else if (GameState == 2)
            {
                // change is +1 or -1 only on the frame an arrow is newly pressed and 0 otherwise,
                // and goes to whichever option row is highlighted, so each press steps that
                // setting once.
                int change = 0;
                Options.Update(gameTime);
                if (KeyState.IsKeyDown(Keys.Right) && MenuRight)
                {
                    MUI[1].Play();
                    change = 1;
                    MenuRight = false;
                }
                else if (KeyState.IsKeyUp(Keys.Right))
                    MenuRight = true;
                if (KeyState.IsKeyDown(Keys.Left) && MenuLeft)
                {
                    MUI[1].Play();
                    change = -1;
                    MenuLeft = false;
                }
                else if (KeyState.IsKeyUp(Keys.Left))
                    MenuLeft = true;
                switch (Options.getSelectedNum())
                {
                    case (0):
                        Options.changeLanguage(change);
                        break;
                    case (1):
                        Options.changeResolution(change);
                        break;
                    case (2):
                        Options.changeFullScreen(change);
                        break;
                    case (3):
                        Options.changeMusicVolume(change);
                        break;
                    case (4):
                        Options.changeSFXVolume(change);
                        break;
                    case (5):
                        // The last row saves: it writes the settings and rebuilds all menus so a
                        // new language or resolution takes effect.
                        if (KeyState.IsKeyDown(Keys.Enter) && MenuEnter)
                        {
                            Options.saveSettings();
                            MenuEnter = false;
                            LoadMenu();
                        }
                        else if (KeyState.IsKeyUp(Keys.Enter))
                            MenuEnter = true;

                        break;
                }

                if (KeyState.IsKeyDown(Keys.Up) && MenuUp)
                {
                    Options.selectPrev();
                    MUI[1].Play();
                    MenuUp = false;
                }
                else if (KeyState.IsKeyUp(Keys.Up))
                {
                    MenuUp = true;
                }
                if (KeyState.IsKeyDown(Keys.Down) && MenuDown)
                {
                    Options.selectNext();
                    MenuDown = false;
                    MUI[1].Play();
                }
                else if (KeyState.IsKeyUp(Keys.Down))
                {
                    MenuDown = true;
                }

                if (KeyState.IsKeyDown(Keys.Escape))
                {
                    GameState = -1;
                }
                // Volumes are applied every frame here, so adjustments are heard before saving.
                SoundEffect.MasterVolume = Options.sfxVolume / 10f;
                MediaPlayer.Volume = Options.musicVolume / 10f;
                Play.MediaVolume = MediaPlayer.Volume;
            }
            //Controls
            else if (GameState == 3)
            {
                // While scanning, the keys pressed this frame go to Controls.keys and scan runs
                // once any key is down; clearing the Up, Down and Escape flags keeps the same
                // press from also moving the selection or leaving the screen when scanning ends.
                if (Controls.scanning)
                {
                    MenuDown = false;
                    MenuUp = false;
                    MenuEsc = false;
                    Controls.keys = KeyState.GetPressedKeys();
                    if (Controls.keys.Length != 0)
                        Controls.scan();
                }
                else
                {
                    Controls.Update(gameTime);
                    if (KeyState.IsKeyDown(Keys.Up) && MenuUp)
                    {
                        Controls.selectPrev();
                        MUI[1].Play();
                        MenuUp = false;
                    }
                    else if (KeyState.IsKeyUp(Keys.Up))
                    {
                        MenuUp = true;
                    }
                    if (KeyState.IsKeyDown(Keys.Down) && MenuDown)
                    {
                        Controls.selectNext();
                        MenuDown = false;
                        MUI[1].Play();
                    }
                    else if (KeyState.IsKeyUp(Keys.Down))
                    {
                        MenuDown = true;
                    }

                    if (KeyState.IsKeyDown(Keys.Escape) && MenuEsc)
                    {
                        // Escape saves the bindings and hands the list to Play before returning to
                        // the main menu.
                        Controls.saveSettings();
                       Play.Controls = Controls.controls;
                        GameState = -1;
                    }
                    else if (KeyState.IsKeyUp(Keys.Escape))
                        MenuEsc = true;
                    if (KeyState.IsKeyDown(Keys.Enter) && MenuEnter)
                    {
                        MUI[0].Play();
                        MenuEnter = false;
                        // Enter starts scanning for a new key for the highlighted row.
                        Controls.scanning = true;
                    }
                    else if (KeyState.IsKeyUp(Keys.Enter))
                        MenuEnter = true;
                }
            }
            //Preview
            else if (GameState == 4)
            {
                // Preview receives the key state to react to keys itself; Escape and Enter both
                // return to GameState -1 with menuState still 2, so the hero list is shown again.
                Preview.Update(gameTime, KeyState);
                if (KeyState.IsKeyDown(Keys.Escape) && MenuEsc)
                {
                    MenuEsc = false;
                    GameState = -1;
                }
                else if (KeyState.IsKeyUp(Keys.Escape))
                    MenuEsc = true;
                if (KeyState.IsKeyDown(Keys.Enter) && MenuEnter)
                {
                    MenuEnter = false;
                    GameState = -1;
                }
                else if (KeyState.IsKeyUp(Keys.Enter))
                    MenuEnter = true;
            }
            //Summary
           else if (GameState == 5)
            {
                // Finished 0 means the sheet is the briefing before a run, and Enter stops the
                // menu song and starts play; otherwise it is a result, and Enter returns to level
                // selection in story mode or the menu in survival.
                if (KeyState.IsKeyDown(Keys.Enter) && MenuEnter)
                {
                    MUI[0].Play();
                    if (Play.Finished == 0)
                    {
                        MediaPlayer.Stop();
                        GameState = 0;
                        Play.Start(LastMap, false, LastHero,Survival);
                    }
                    else
                    {
                        if(Survival)
                            GameState = -1;
                        else
                            GameState = 1;
                        MenuEnter = false;
                    }
                }
                else if (KeyState.IsKeyUp(Keys.Enter))
                    MenuEnter = true;
                // Escape from a story result goes to level selection; from a briefing or in
                // survival it goes back to the MenuEngine screen.
                if (KeyState.IsKeyDown(Keys.Escape) && MenuEsc)
                {
                    MenuEsc = false;
                        if (Play.Finished != 0 && !Survival)
                            GameState = 1;
                        else
                            GameState = -1;
                    MUI[0].Play();
                }
                else if (KeyState.IsKeyUp(Keys.Escape))
                    MenuEsc = true;
            }
            //Game
            else if (GameState == 0)
            {
                // Play.Finished positive is a win and negative a loss; a win on the newest level
                // advances progress before Summary.Win, and either way the menu song resumes and
                // the summary follows.
                if (Play.Finished != 0)
                {
                    if (Play.Finished > 0)
                    {
                        if (Progressing)
                            SaveProgress(LevelSelection.getSelectedNum());
                        Summary.Win();
                    }
                    else
                        Summary.Lose();
                    MediaPlayer.Play(MenuSong);
                    GameState = 5;
                }
                if (KeyState.IsKeyDown(Keys.Escape) && MenuEsc)
                {
                    MenuEsc = false;
                   if (Paused)
                        Paused = false;
                   else
                   {
                       Paused = true;
                   }
                }
                else if (KeyState.IsKeyUp(Keys.Escape))
                    MenuEsc = true;
                if (Paused)
                {
                    // While paused, Q quits to the mode list, C continues and A restarts the same
                    // map and hero through Play.Start with true; these keys have no edge flags.
                    // Clearing MenuEsc on quit keeps the held Escape from acting in the menu.
                    if (KeyState.IsKeyDown(Keys.Q))
                    {
                        Menu.menuState = 1;
                        MediaPlayer.Play(MenuSong);
                        GameState = -1;
                        MenuEsc = false;
                    }
                    else if (KeyState.IsKeyDown(Keys.C))
                    {
                        Paused = false;
                    }
                    else if (KeyState.IsKeyDown(Keys.A)){
                        Paused = false;
                        Play.Start(LastMap, true, LastHero, Survival);
                    }
                }
                else
                {
                    // Play advances only when not paused, which freezes the run while the panel is
                    // up.
                    Play.Update(gameTime,KeyState);
                }
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            // Every screen but play first draws the menu background through MenuShader, then the
            // current state's own screen on top.
            if (GameState != 0)
            {
                SpriteBatch.Begin(
                    SpriteSortMode.Immediate,
                   BlendState.AlphaBlend,
                   null,
                   null,
                   null,
                   MenuShader
                );
                GraphicsDevice.Clear(Color.Black);
                // Maps the time within a 5-second cycle to half a sine wave, so x rises from 0.6
                // to 1.1 and back: at 2.5 s, (2 * 1000 + 500) / 5000 = 0.5, sin(0.5 * pi) = 1,
                // giving 1.1.
                MenuShader.Parameters["x"].SetValue(
                        (float)(Math.Sin(((gameTime.TotalGameTime.Seconds % 5 * 1000 + gameTime.TotalGameTime.Milliseconds) / 5000f) * MathHelper.Pi) * 0.5 + 0.6f));
                // Stretched to full height at MenuAspect width from the left edge; on a screen
                // wider than MenuAspect the rest stays black.
                SpriteBatch.Draw(GUI[5], new Rectangle(0, 0, MenuAspect, Height), Color.White);
                SpriteBatch.End();
            }
            if (GameState == -1)
                Menu.Draw(SpriteBatch);
            else if (GameState == 1)
                LevelSelection.Draw(SpriteBatch);
            else if (GameState == 2)
                Options.Draw(SpriteBatch);
            else if (GameState == 3)
                Controls.Draw(SpriteBatch);
            else if (GameState == 4)
                Preview.Draw(gameTime);
            else if (GameState == 5)
            {
                // Clears the background drawn above, so the summary sheet sits on plain black.
                GraphicsDevice.Clear(Color.Black);
                Summary.Draw(SpriteBatch,Graphics);
            }
            else if (GameState == 0)
            {
                GraphicsDevice.Clear(Color.Black);
                
                Play.Draw(gameTime);
                
                SpriteBatch.Begin();
                // Each HUD string is drawn twice, black offset by 2 pixels and then in colour,
                // giving a drop shadow; the first line shows the living enemy count.
                SpriteBatch.DrawString(Font[0], LUI[45] + " " + Play.EnemiesAlive, new Vector2(52, 52), Color.Black);
                SpriteBatch.DrawString(Font[0], LUI[45] + " " + Play.EnemiesAlive, new Vector2(50, 50), Color.Wheat);
                // The second line is Play.Time in survival and the level's Song value in story
                // mode.
                if (Survival)
                {
                    SpriteBatch.DrawString(Font[0], Play.Time.ToString(), new Vector2(52, 82), Color.Black);
                    SpriteBatch.DrawString(Font[0], Play.Time.ToString(), new Vector2(50, 80), Color.Wheat);
                }
                else
                {
                    SpriteBatch.DrawString(Font[0], Play.Level.Song.ToString(), new Vector2(52, 82), Color.Black);
                    SpriteBatch.DrawString(Font[0], Play.Level.Song.ToString(), new Vector2(50, 80), Color.Wheat);
                }
                if (Paused)
                {
                    // The pause panel shows LUI 8 as its title and LUI 9 to 11 as the three choice
                    // lines, with the same shadow offset.
                    SpriteBatch.Draw(GUI[16], new Vector2(Width / 2 - 340, Height / 2 - 230), Color.White);
                    SpriteBatch.DrawString(Font[2], LUI[8], new Vector2(Width / 2 - 198, Height / 2 - 148), Color.Black);
                    SpriteBatch.DrawString(Font[2], LUI[8], new Vector2(Width / 2 - 200, Height / 2 - 150), Color.White);
                    SpriteBatch.DrawString(Font[2], LUI[9], new Vector2(Width / 2 - 118, Height / 2 - 48), Color.Black);
                    SpriteBatch.DrawString(Font[2], LUI[9], new Vector2(Width / 2 - 120, Height / 2 - 50), Color.White);
                    SpriteBatch.DrawString(Font[2], LUI[10], new Vector2(Width / 2 - 118, Height / 2 + 12), Color.Black);
                    SpriteBatch.DrawString(Font[2], LUI[10], new Vector2(Width / 2 - 120, Height / 2 + 10), Color.White);
                    SpriteBatch.DrawString(Font[2], LUI[11], new Vector2(Width / 2 - 118, Height / 2 + 72), Color.Black);
                    SpriteBatch.DrawString(Font[2], LUI[11], new Vector2(Width / 2 - 120, Height / 2 + 70), Color.White);
                }
                SpriteBatch.End();
            }
            
            
            
            // base.Draw then draws the particle components on top, in DrawOrder.
            base.Draw(gameTime);
        }
        
    }
}
