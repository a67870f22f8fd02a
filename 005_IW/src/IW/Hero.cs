/*
 * Simulates one arena fighter of kind "Hercules" or "Mantis" on a tile grid. The constructor loads
 * the kind's cooldowns, health and animation clips through LoadBug. The caller then runs Update
 * each frame with the keyboard state, a key list, the shared int Map and a shared list of Damage
 * entries. Update handles death and the drop-in, reads ability keys before direction keys, steps
 * the hero one cell at a time with turning and smooth motion, then advances the ability chosen by
 * Action. Abilities share the scratch fields Acting, AOEAngle, TempBool and Trance, so only one
 * runs at a time.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SkinnedModel;
using Intelligent_Arena;

namespace IW
{
    /// <summary>
    /// Action picks what each Update call does: 0 idle, 1 to 4 a one-cell step toward +Y, +X, -Y or
    /// -X, 10 nothing, 11 to 17 the kind's ability methods, and -1 while dead. Rotation.Z and
    /// Dmg.Angle use matching facing codes: angle 0 with Angle 3 faces -Y, PiOver2 with 2 faces +X,
    /// Pi with 1 faces +Y, and 3*PiOver2 with 4 faces -X.
    /// </summary>
    class Hero
    {
        /// <summary>
        /// Used only to pick a Mantis idle dance.
        /// </summary>
        Random Random;
        public int Action = 0;
        /// <summary>
        /// World units per grid cell: targets are TilePosition * Tile, so cell (3, 2) is at (24,
        /// 16). Several lines multiply by the literal 8 instead, so the two must stay equal.
        /// </summary>
        public int Tile = 8;
        /// <summary>
        /// Frame counter of the running ability; each ability method increments it and fires its
        /// sounds, hits and ending at fixed counts.
        /// </summary>
        public int Acting = 0;
        /// <summary>
        /// Grid cell used to index Map. A step or charge changes it first, and Position then moves
        /// toward TilePosition * Tile over the following calls.
        /// </summary>
        public Vector2 TilePosition;
        public int HP;
        public int MaxHP;
        /// <summary>
        /// Combo points read by the starts of the first three abilities: Hercules takes the
        /// enhanced branch at exactly 3, Mantis at 3 or more, and both reset it to 0 there. Update
        /// removes one point each time LastCombo runs out.
        /// </summary>
        public int Combo;
        /// <summary>
        /// Sign, +1 or -1, applied to Turning while turning; the direction keys choose it so the
        /// hero turns the shorter way round to the new facing.
        /// </summary>
        int Way = 1;
        /// <summary>
        /// Calls left before Combo loses a point; -1 means no countdown is running.
        /// </summary>
        public int LastCombo;
        /// <summary>
        /// Scratch value whose meaning depends on the running ability. The Hercules enhanced stab
        /// saves Dmg.Angle in it. The Mantis enhanced dash keeps -1 while moving and the stop frame
        /// afterwards. Mantis ability 4 keeps the direction of the current step, 0 for none.
        /// </summary>
        public int AOEAngle;
        /// <summary>
        /// Used only by Hercules: 1 during the enhanced second ability, and a countdown from 210
        /// during the fourth.
        /// </summary>
        public int Trance;
        /// <summary>
        /// Set to 0, 1 or 3 by the abilities and by the low-health check in Update, which overrides
        /// it with 3 while health is at or below a quarter.
        /// </summary>
        public int State;
        /// <summary>
        /// Calls left before each of the four ability slots can fire again; Update lowers every
        /// non-zero entry by one per call, and a key only starts its slot at 0.
        /// </summary>
        public int[] Cooldown;
        /// <summary>
        /// Full cooldown per slot, filled by LoadBug for the hero's kind and copied into Cooldown
        /// when an ability takes effect.
        /// </summary>
        public int[] TotalCooldown;
        /// <summary>
        /// 0 while alive. Once something sets it above 0, Update adds one per call and plays the
        /// death sound and clip when it reads 2. From 140 on, Update stops advancing the animation.
        /// </summary>
        public int Dead = 0;
        int HPState = 0;
        bool TempBool = false;
        /// <summary>
        /// World units moved per call during a step; it equals 8/17, so covering one 8-unit cell
        /// takes 17 calls.
        /// </summary>
        public float Speed = 0.47058824f;
        /// <summary>
        /// Radians turned per call. A half turn from 0 toward Pi takes 11 increments to 2.915; the
        /// remaining 0.227 is under Turning, so the next call snaps to Pi.
        /// </summary>
        public float Turning = 0.265f;
        public string Type;
        public Model Model;
        /// <summary>
        /// Sounds by index: 0 plays on steps and every eighth call of a charge, 1 on death, 2 to 9
        /// cycle by AbilitiesUsed % 8, and 10 to 13 belong to specific abilities. Hercules reads up
        /// to index 13 and Mantis up to 12, so the list must be at least that long.
        /// </summary>
        List<SoundEffect> Sound;
        /// <summary>
        /// Single Damage template reused for every entry this hero adds to the damage list. Each
        /// ability sets the fields it needs and calls Add; fields it does not set keep their last
        /// values. Angle also serves as the facing code that charges and hits read.
        /// </summary>
        public Damage Dmg;
        /// <summary>
        /// Time spent with Action 0; any other action resets it, and it drives the idle dance.
        /// </summary>
        public TimeSpan IdleTime;
        /// <summary>
        /// True only while State was forced to 3 by low health, so Update resets State to 0 after
        /// healing without touching a State an ability set.
        /// </summary>
        bool ForcedState = false;
        public SkinningData SkinningData;
        public AnimationPlayer Animate;
        /// <summary>
        /// Grid bounds, used only by the walking checks toward +X and +Y.
        /// </summary>
        int MaxX;
        int MaxY;
        /// <summary>
        /// Cell at the start of the current Update call, taken before any step changes
        /// TilePosition; the step checks, the step completion and the Mantis ability 4 area read
        /// it.
        /// </summary>
        int px;
        int py;
        /// <summary>
        /// Only Z is used: the facing angle, which Update wraps back into the range 0 to 2*Pi.
        /// </summary>
        public Vector3 Rotation;
        public Vector3 Position;
        /// <summary>
        /// Position copied at the start of each Update call, before this call's movement.
        /// </summary>
        public Vector3 Difference;
        /// <summary>
        /// Drop-in counter; while non-zero it blocks input and lowers the hero onto the arena.
        /// </summary>
        public float Picked = 60;
        /// <summary>
        /// Clips per kind in the order LoadBug adds them; code selects them by index, so the order
        /// of the Add calls must be kept.
        /// </summary>
        public List<AnimationClip> Clips;
        /// <summary>
        /// Cleared during the Hercules enhanced stab until its blast, and during the Mantis leap
        /// until it ends.
        /// </summary>
        public bool Damageable;
        /// <summary>
        /// Places the hero at cell (1, 1), which gives Position (8, 8, 0), facing -Y, with empty
        /// cooldowns and no combo. It then loads the kind's data and starts the idle clip; the
        /// drop-in follows from Picked = 60.
        /// </summary>
        public Hero(string type, Model model, List<SoundEffect> sound, int maxx, int maxy)
        {
            Random = new Random();
            IdleTime = TimeSpan.Zero;
            State = 0;
            // Starts armed so the first ability 1 press works.
            Spam = true;
            AbilitiesUsed = 0;
            Sound = sound;
            Cooldown = new int[4];
            for (int i = 0; i < 4; i++)
            {
                Cooldown[i] = 0;
            }
            Type = type;
            Damageable = true;
            Combo = 0;
            Trance = 0;
            LastCombo = -1;
            Dmg = new Damage();
            // Angle 3 matches Rotation.Z = 0, the starting facing toward -Y.
            Dmg.Angle = 3;
            Dmg.Origin = -1;
            MaxX = maxx;
            MaxY = maxy;
            TilePosition = new Vector2(1, 1);
            Position = new Vector3(TilePosition.X * Tile, TilePosition.Y * Tile, 0);
            Rotation = new Vector3(0, 0, 0);
            Model = model;
            // LoadBug creates Animate and Clips, so it must run before StartClip; a Type other
            // than the two it handles leaves Animate null and the next line throws.
            LoadBug(Type);
            Animate.StartClip(Clips[0]);
        }
        /// <summary>
        /// Fills the per-kind cooldowns, health, skinning data, animation player and clip list from
        /// the model.
        /// </summary>
        private void LoadBug(string Type)
        {
            switch (Type)
            {
                case "Hercules":
                    TotalCooldown = new int[4];
                    // Slot 0 belongs to ability 1 (key Controls[5]) and so on up to slot 3,
                    // ability 4 (Controls[8]).
                    TotalCooldown[0] = 25;
                    TotalCooldown[1] = 105;
                    TotalCooldown[2] = 135;
                    TotalCooldown[3] = 1800;
                    MaxHP = 120;
                    HP = MaxHP;
                    // The skinned model must carry SkinningData in its Tag, or construction fails
                    // here.
                    SkinningData = Model.Tag as SkinningData;
                    if (SkinningData == null) throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");
                    Animate = new AnimationPlayer(SkinningData);
                    Clips = new List<AnimationClip>();
                    // Indices 0 idle, 1 walk and 2 death are shared by both kinds. Update and the
                    // ability methods pick the rest by index, such as 9 for the plain charge and
                    // 10 for the idle dance.
                    Clips.Add(SkinningData.AnimationClips["idle"]);
                    Clips.Add(SkinningData.AnimationClips["walk"]);
                    Clips.Add(SkinningData.AnimationClips["death"]);
                    Clips.Add(SkinningData.AnimationClips["ability1"]);
                    Clips.Add(SkinningData.AnimationClips["ability2"]);
                    Clips.Add(SkinningData.AnimationClips["ability1s"]);
                    Clips.Add(SkinningData.AnimationClips["ability4"]);
                    Clips.Add(SkinningData.AnimationClips["ability2s"]);
                    Clips.Add(SkinningData.AnimationClips["ability3s"]);
                    Clips.Add(SkinningData.AnimationClips["charge"]);
                    Clips.Add(SkinningData.AnimationClips["dance"]);
                    Clips.Add(SkinningData.AnimationClips["dance2"]);
                    break;
                case "Mantis":
                    TotalCooldown = new int[4];
                    TotalCooldown[0] = 15;
                    TotalCooldown[1] = 150;
                    TotalCooldown[2] = 240;
                    TotalCooldown[3] = 1800;
                    MaxHP = 85;
                    HP = MaxHP;
                    SkinningData = Model.Tag as SkinningData;
                    if (SkinningData == null)
                        throw new InvalidOperationException
                            ("This model does not contain a SkinningData tag.");
                    Animate = new AnimationPlayer(SkinningData);
                    Clips = new List<AnimationClip>();
                    // Same first three clips as Hercules; Mantis abilities pick from indices 3 to
                    // 14 and the idle dance from 15 to 17.
                    Clips.Add(SkinningData.AnimationClips["idle"]);
                    Clips.Add(SkinningData.AnimationClips["walk"]);
                    Clips.Add(SkinningData.AnimationClips["death"]);
                    Clips.Add(SkinningData.AnimationClips["slash1"]);
                    Clips.Add(SkinningData.AnimationClips["slash2"]);
                    Clips.Add(SkinningData.AnimationClips["slash1s"]);
                    Clips.Add(SkinningData.AnimationClips["bite"]);
                    Clips.Add(SkinningData.AnimationClips["bite2"]);
                    Clips.Add(SkinningData.AnimationClips["flip"]);
                    Clips.Add(SkinningData.AnimationClips["charge1"]);
                    Clips.Add(SkinningData.AnimationClips["charge2"]);
                    Clips.Add(SkinningData.AnimationClips["standup"]);
                    Clips.Add(SkinningData.AnimationClips["standdown"]);
                    Clips.Add(SkinningData.AnimationClips["counter"]);
                    Clips.Add(SkinningData.AnimationClips["storm"]);
                    Clips.Add(SkinningData.AnimationClips["dance"]);
                    Clips.Add(SkinningData.AnimationClips["dance2"]);
                    Clips.Add(SkinningData.AnimationClips["dance3"]);
                    break;
            }
        }
        /// <summary>
        /// Advances the hero one frame. Controls[1] to [4] are the +Y, +X, -Y and -X keys, and
        /// Controls[5] to [8] the four abilities. Map holds one int per cell: values above 0 can be
        /// walked, and negative values stop steps and charges. Input is read only while alive and
        /// landed. Ability keys come before direction keys; then the current Action is advanced and
        /// the timers tick.
        /// </summary>
        public void Update(KeyboardState KeyState, List<Keys> Controls, GameTime gameTime, int[,] Map, List<Damage> Damage, ParticleSystem Smoke)
        {
            // The animation advances every call until Dead reaches 140, which gives the death clip
            // that many calls to play.
            if (Dead < 140) Animate.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
            Difference = Position;
            // Dead is tested before it is incremented below. A Dead set to 1 becomes 2 on the next
            // call, and the call after that plays the death sound and clip once.
            if (Dead == 2) 
            {
                Sound[1].Play();
                Animate.StartClip(Clips[2]);
            }
            // Cell before any movement in this call; the step completion code uses it to look at
            // the cell beyond the target.
            px = (int)TilePosition.X;
            py = (int)TilePosition.Y;
            // A dead hero gets Action -1, which no switch below handles, so it neither moves nor
            // acts.
            if (Dead > 0)
            {
                Action = -1;
                Dead += 1;
            }
            else if (Picked != 0)
            {
                // Drop-in: Picked falls by 0.25 per call from 60, so input stays locked for 240
                // calls. While Picked is at least 25, the height is Picked - 25: 35 at Picked 60,
                // falling to 0 at Picked 25, 140 calls later.
                Animate.StartClip(Clips[0]);
                Action = 0;
                if (Math.Abs(Picked) >= 25) Position.Z = Math.Abs(Picked) - 25;
                Picked -= 0.25f;
            }
            else if (Dead == 0)
            {
                // Releasing the ability 1 key re-arms it.
                if (KeyState.IsKeyUp(Controls[5])) Spam = true;
                // Ability keys are read only from idle and before the direction keys, so a started
                // ability changes Action and blocks a step in the same call. The else-if chain
                // lets one ability start per call, in slot order.
                if (Action == 0)
                {
                    // Ability 1 needs its cooldown at 0 and a release of the key since its last
                    // start.
                    if (KeyState.IsKeyDown(Controls[5]) && Cooldown[0] == 0 && Spam)
                    {
                        Spam = false;
                        switch (Type)
                        {
                            case "Hercules":
                                HerculesAbility1(Damage, true);
                                break;
                            case "Mantis":
                                MantisAbility1(Damage, true);
                                break;
                        }
                    }
                    else if (KeyState.IsKeyDown(Controls[6]) && Cooldown[1] == 0)
                    {
                        switch (Type)
                        {
                            case "Hercules":
                                HerculesAbility2(Damage, true);
                                break;
                            case "Mantis":
                                MantisAbility2(Damage, true);
                                break;
                        }
                    }
                    else if (KeyState.IsKeyDown(Controls[7]) && Cooldown[2] == 0)
                    {
                        switch (Type)
                        {
                            case "Hercules":
                                // Acting is cleared before ability 3 starts. Hercules passes no
                                // Map because its Start branch reads none; the Mantis start checks
                                // the cell ahead and may refuse.
                                Acting = 0;
                                HerculesAbility3(Damage, Smoke, true, null);
                                break;
                            case "Mantis":
                                Acting = 0;
                                MantisAbility3(Damage, Smoke, true, Map);
                                break;
                        }
                    }
                    else if (KeyState.IsKeyDown(Controls[8]) && Cooldown[3] == 0)
                    {
                        switch (Type)
                        {
                            case "Hercules":
                                HerculesAbility4(Damage, true);
                                break;
                            case "Mantis":
                                // Mantis ability 4 gets the keyboard because it keeps reading the
                                // direction keys while it runs.
                                MantisAbility4(Damage, Smoke, KeyState, Controls, true, Map);
                                break;
                        }
                    }
                }
                // Up (+Y) is accepted from idle, from Action 10, or while stepping -Y when the
                // cell above TilePosition is above 0, which reverses that step.
                if (((KeyState.IsKeyDown(Controls[1] ) && (Action == 0 || Action == 10 ||
                (Action == 3 && Map[(int)TilePosition.X, (int)TilePosition.Y + 1] > 0))))) // Arriba
                {
                    // A -5 cell directly ahead, with a non-negative cell past it, is entered only
                    // when already facing +Y, and adds a zero-amount Effect 3 entry at that cell.
                    if (Map[px, py + 1] == -5 && Map[px, py + 2] >= 0 && Rotation.Z == MathHelper.Pi)
                    {
                        TilePosition.Y += 1;
                        Dmg.Amount = 0;
                        Dmg.Effect = 3;
                        Dmg.Position = TilePosition;
                        Damage.Add(Dmg);
                    }
                    else if (py + 1 < MaxY && Map[px, py + 1] > 0 && (Rotation.Z == MathHelper.Pi || Action == 3))
                    {
                        // Otherwise the hero walks only into a cell above 0 inside MaxY, and only
                        // when already facing +Y or reversing. In any other case TilePosition
                        // stays the same, and Action 1 below turns the hero toward +Y.
                        Sound[0].Play();
                        TilePosition.Y += 1;
                    }
                    // Way makes the turn go the shorter way: below Pi the angle increases toward
                    // Pi, above it decreases.
                    if (Rotation.Z < MathHelper.Pi) Way = 1;
                    else Way = -1;
                    // Action 1 is set even when no cell was entered, so the turn still happens.
                    Action = 1;
                    Animate.StartClip(Clips[1]);
                }
                else if (KeyState.IsKeyDown(Controls[2]) && (Action == 0 || Action == 10 ||
                    (Action == 4 && Map[(int)TilePosition.X + 1, (int)TilePosition.Y] > 0))) // Derecha
                {
                    // Same rules as the +Y key, toward +X with facing PiOver2.
                    if (Map[px + 1, py] == -5 && Map[px + 2, py] >= 0 && Rotation.Z == MathHelper.PiOver2)
                    {
                        TilePosition.X += 1;
                        Dmg.Effect = 3;
                        Dmg.Amount = 0;
                        Dmg.Position = TilePosition;
                        Damage.Add(Dmg);
                    }
                    else if (px + 1 < MaxX && Map[px + 1, py] > 0 && (Rotation.Z == MathHelper.PiOver2 || Action == 4))
                    {
                        Sound[0].Play();
                        TilePosition.X += 1;
                    }
                    // Between PiOver2 and 3*PiOver2 the angle decreases to PiOver2; otherwise it
                    // increases, wrapping through 2*Pi.
                    if ((MathHelper.PiOver2 < Rotation.Z) && (Rotation.Z < 3 * MathHelper.PiOver2)) Way = -1;
                    else Way = 1;
                    Action = 2;
                    Animate.StartClip(Clips[1]);
                }
                else if (KeyState.IsKeyDown(Controls[3]) && (Action == 0 || Action == 10 ||
                    (Action == 1 && Map[(int)TilePosition.X, (int)TilePosition.Y - 1] > 0))) // Abajo
                {
                    // Same rules toward -Y with facing 0, bounded by py > 0 instead of MaxY.
                    if (Map[px, py - 1] == -5 && Map[px, py - 2] >= 0 && Rotation.Z == 0f) 
                    {
                        TilePosition.Y -= 1;
                        Dmg.Effect = 3;
                        Dmg.Amount = 0;
                        Dmg.Position = TilePosition;
                        Damage.Add(Dmg);
                    }
                    else if (py > 0 && Map[px, py - 1] > 0 && (Rotation.Z == 0f || Action == 1))
                    {
                        Sound[0].Play();
                        TilePosition.Y -= 1;
                    }
                    // Below Pi the angle decreases to 0. Otherwise it increases until within
                    // Turning of 2*Pi, where case 3 snaps it to 0.
                    if (Rotation.Z < MathHelper.Pi) Way = -1;
                    else Way = 1;
                    Action = 3;
                    Animate.StartClip(Clips[1]);
                }
                else if (KeyState.IsKeyDown(Controls[4]) && (Action == 0 || Action == 10 ||
                    (Action == 2 && Map[px - 1, py] > 0))) // Izquierda
                {
                    // Same rules toward -X with facing 3*PiOver2, bounded by px > 0.
                    if (Map[px - 1, py] == -5 && Map[px - 2, py] >= 0 && Rotation.Z == (3 * MathHelper.PiOver2))
                    {
                        TilePosition.X -= 1;
                        Dmg.Effect = 3;
                        Dmg.Amount = 0;
                        Dmg.Position = TilePosition;
                        Damage.Add(Dmg);
                    }
                    else if (px > 0 && Map[px - 1, py] > 0 && (Rotation.Z == (3 * MathHelper.PiOver2) || Action == 2))
                    {
                        Sound[0].Play();
                        TilePosition.X -= 1;
                    }
                    // Between PiOver2 and 3*PiOver2 the angle increases to 3*PiOver2; otherwise it
                    // decreases, wrapping below 0.
                    if ((MathHelper.PiOver2 < Rotation.Z) && (Rotation.Z < 3 * MathHelper.PiOver2)) Way = 1;
                    else Way = -1;
                    Action = 4;
                    Animate.StartClip(Clips[1]);
                }
            }
            // Steps run in two phases. First the hero turns by Turning per call until within
            // Turning of the target angle. Then the angle snaps to the target, the facing is
            // recorded in Dmg.Angle, and the hero slides at Speed toward the cell.
            switch (Action)
            {
                    // Arriba
                case 1:
                    if (Math.Abs(Rotation.Z - MathHelper.Pi) > Turning)
                        Rotation += new Vector3(0, 0, Turning * Way);
                    else
                    {
                        Rotation.Z = MathHelper.Pi;
                        Dmg.Angle = 1;
                        // When the step starts exactly one cell back, this branch runs 16 times,
                        // leaving the hero 8/17 short of the target; the next call takes the else
                        // branch.
                        if (Position.Y + Speed < TilePosition.Y * Tile)
                            Position += new Vector3(0, Speed, 0);
                        else
                        {
                            // On arrival the hero stands again. If the cell beyond is
                            // non-negative, one more Speed is added; otherwise Position snaps to
                            // the cell.
                            Action = 0;
                            if (Map[px, py + 1] >= 0) Position.Y += Speed;
                            else Position.Y = TilePosition.Y * 8;
                            Animate.StartClip(Clips[0]);
                        }
                    } break;
                    // Derecha
                case 2:
                    if (Math.Abs(Rotation.Z - MathHelper.PiOver2) > Turning)
                        Rotation.Z += Turning * Way;
                    else
                    {
                        Rotation.Z = MathHelper.PiOver2;
                        Dmg.Angle = 2;
                        if (Position.X + Speed < TilePosition.X * Tile)
                            Position += new Vector3(Speed, 0, 0);
                        else
                        {
                            if (Map[px + 1, py] >= 0) Position.X += Speed;
                            else Position.X = TilePosition.X * 8;
                            Action = 0;
                            Animate.StartClip(Clips[0]);
                        }
                    } break;
                    // Abajo
                case 3:
                    // Facing -Y is angle 0, which can be approached from either 0 or 2*Pi, so the
                    // test checks both ends.
                    if (Rotation.Z > Turning && Rotation.Z < (2 * MathHelper.Pi) - Turning)
                        Rotation += new Vector3(0, 0, Turning * Way);
                    else
                    {
                        Rotation.Z = 0;
                        Dmg.Angle = 3;
                        if (Position.Y - Speed > TilePosition.Y * Tile)
                            Position -= new Vector3(0, Speed, 0);
                        else
                        {
                            if (Map[px, py - 1] >= 0) Position.Y -= Speed;
                            else Position.Y = TilePosition.Y * 8;
                            Action = 0;
                            Animate.StartClip(Clips[0]);
                        }
                    } break;
                    // Izquierda
                case 4:
                    if (Math.Abs(Rotation.Z - 3 * MathHelper.PiOver2) > Turning)
                        Rotation.Z += Turning * Way;
                    else
                    {
                        Rotation.Z = 3 * MathHelper.PiOver2;
                        Dmg.Angle = 4;
                        if (Position.X - Speed > TilePosition.X * Tile)
                            Position -= new Vector3(Speed, 0, 0);
                        else
                        {
                            if (Map[px - 1, py] >= 0) Position.X -= Speed;
                            else Position.X = TilePosition.X * 8;
                            Action = 0;
                            Animate.StartClip(Clips[0]);
                        }
                    } break;
            }
            // Running abilities are advanced here on every call after the step handling; Action 10
            // passes through without doing anything.
            switch (Type)
            {
                case "Hercules":
                    switch (Action)
                    {
                        // Reposicionamiento
                        case 10:
                            break;
                        // Estocada
                        case 11:
                            HerculesAbility1(Damage);
                            break;
                        // SuperEstocada
                        case 12:
                            HerculesAbility1s(Damage, Smoke);
                            break;
                        // WindHow
                        case 13:
                            HerculesAbility2(Damage);
                            break;
                        // WindHow Trance
                        case 14:
                            HerculesAbility2s(Damage, Smoke);
                            break;
                        // Racha
                        case 15:
                            HerculesAbility3(Damage, Smoke, false, Map);
                            break;
                        // SupeRacha
                        case 16:
                            HerculesAbility3s(Damage, Smoke, Map);
                            break;
                        // God's Hammer
                        case 17:
                            HerculesAbility4(Damage);
                            break;
                    } break;
                case "Mantis":
                    switch (Action)
                    {
                        // Reposicionamiento
                        case 10:
                            break;
                        // Tajo
                        case 11:
                            MantisAbility1(Damage);
                            break;
                        // Super Tajo
                        case 12:
                            MantisAbility1s(Damage, Smoke);
                            break;
                        // Mordida
                        case 13:
                            MantisAbility2(Damage);
                            break;
                        // Doble Mordida
                        case 14:
                            MantisAbility2s(Damage, Smoke);
                            break;
                        // Carga
                        case 15:
                            MantisAbility3(Damage, Smoke, false, Map);
                            break;
                        // Super Carga
                        case 16:
                            MantisAbility3s(Damage, Smoke, Map);
                            break;
                        // Contraataque
                        case 17:
                            MantisAbility4(Damage, Smoke, KeyState, Controls, false, Map);
                            break;
                    } break;
            }
            // Keeps Rotation.Z within 0 to 2*Pi. One correction per call is enough because no path
            // changes the angle by more than 0.3 per call.
            if (Rotation.Z > 2 * MathHelper.Pi) Rotation.Z -= 2 * MathHelper.Pi;
            if (Rotation.Z < 0) Rotation.Z = (2 * MathHelper.Pi) + Rotation.Z;
            // Health above MaxHP is cut back to MaxHP.
            if (MaxHP < HP) HP = MaxHP; 
            // At or below a quarter of MaxHP, State is forced to 3 on every call, overriding
            // abilities: Hercules (120) reaches this at 30 HP, Mantis (85) at 21. Above it, State
            // returns to 0 only if it was forced.
            if (HP * 1f / MaxHP <= 0.25f)
            {
                ForcedState = true;
                State = 3;
            }
            else if (ForcedState)
            {
                ForcedState = false;
                State = 0;
            }
            // Cooldowns count down one per call and stop at 0.
            for (int i = 0; i < 4; i++)
            {
                if (Cooldown[i] > 0) Cooldown[i]--;
            }
            // Combo decay: while LastCombo is positive it counts down. At 0 one Combo point is
            // lost; if points remain, another 480-call countdown starts, otherwise -1 stops it. A
            // Combo of 2 with no new ability falls to 0 after two countdowns.
            if (LastCombo > 0) LastCombo--;
            else if (LastCombo == 0 && Combo > 0)
            {
                Combo--;
                if (Combo > 0) LastCombo = 480;
                else LastCombo = -1;
            }
            // Idle time grows only with Action 0; any action resets it.
            if (Action == 0)
            {
                IdleTime += gameTime.ElapsedGameTime;
            }
            else IdleTime = TimeSpan.Zero;
            // Once idle reaches 7 seconds the kind's dance starts. After 7 seconds plus the dance
            // length, the idle clip returns and the timer restarts.
            if (IdleTime.Seconds >= 7)
            {
                switch (Type)
                {
                    case "Hercules":
                        // The dance starts only while idle is still the current clip, so it is not
                        // restarted on every call.
                        if (Animate.CurrentClip.Equals(Clips[0]))
                            Animate.StartClip(Clips[10]);
                        if (new TimeSpan(0, 0, 0, 7) + Animate.CurrentClip.Duration < IdleTime)
                        {
                            Animate.StartClip(Clips[0]);
                            IdleTime = TimeSpan.Zero;
                        } break;
                    case "Mantis":
                        if (Animate.CurrentClip.Equals(Clips[0]))
                        {
                            // Random.Next(0, 10) gives 0 to 9: values 0 to 3 pick clip 15, 4 to 7
                            // clip 17, and 8 or 9 clip 16, so the odds are 40, 40 and 20 percent.
                            int Dance = Random.Next(0, 10);
                            if (Dance < 4) Animate.StartClip(Clips[15]);
                            else if (Dance < 8) Animate.StartClip(Clips[17]);
                            else Animate.StartClip(Clips[16]);
                        }
                        if (new TimeSpan(0, 0, 0, 7) + Animate.CurrentClip.Duration < IdleTime)
                        {
                            Animate.StartClip(Clips[0]);
                            IdleTime = TimeSpan.Zero;
                        } break;
                }
            }
        }
        /// <summary>
        /// Counts ability uses; modulo 8 it picks among sounds 2 to 9, and for Mantis modulo 2
        /// alternates the two slash clips.
        /// </summary>
        int AbilitiesUsed;
        /// <summary>
        /// True when the ability 1 key has been released since the last ability 1 start.
        /// </summary>
        bool Spam;
        /// <summary>
        /// Hercules ability 1. Start begins the plain stab (Action 11) or, with exactly 3 combo
        /// points, the enhanced stab (Action 12, which Update sends to HerculesAbility1s). Later
        /// calls advance the plain stab: sound at 15, hit at 30, idle at 45.
        /// </summary>
        private void HerculesAbility1(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                if (Combo != 3)
                {
                    AbilitiesUsed++;
                    Animate.StartClip(Clips[3]);
                    Action = 11;
                    Acting = 1;
                    LastCombo = 480;
                }
                else
                {
                    // The enhanced stab spends all combo points and stops the countdown; the hero
                    // is not Damageable until its blast.
                    Damageable = false;
                    Animate.StartClip(Clips[5]);
                    Action = 12;
                    Acting = 1;
                    Combo = 0;
                    LastCombo = -1;
                }
            }
            else
            {
                Acting += 1;
                if (Acting == 15) Sound[2 + (AbilitiesUsed % 8)].Play();
                // The hit lands on the cell in front, taken from Rotation.Z, which a finished step
                // has snapped to one of four exact angles. Vector2 is a value type, so adjusting
                // Dmg.Position leaves TilePosition unchanged.
                if (Acting == 30)
                {
                    Dmg.ResetCD = -1;
                    Dmg.Amount = 16;
                    Dmg.EffectAmount = 12;
                    Dmg.Effect = 0;
                    Dmg.Position = TilePosition;
                    if (Rotation.Z == 0) Dmg.Position.Y -= 1;
                    else if (Rotation.Z == MathHelper.Pi) Dmg.Position.Y += 1;
                    else if (Rotation.Z == MathHelper.PiOver2) Dmg.Position.X += 1;
                    else Dmg.Position.X -= 1;
                    Dmg.ComboGenerating = true;
                    Damage.Add(Dmg);
                    // The cooldown starts at the hit, not at the start, so part of it runs out
                    // while the swing finishes.
                    Cooldown[0] = TotalCooldown[0];
                }
                else if (Acting == 45)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }
        /// <summary>
        /// Enhanced stab, driven by Update while Action is 12. It plays a sound at 20, sets State 1
        /// at 30, adds a full smoke ring at 60, blasts all four neighbouring cells at 70, and
        /// returns to idle at 90. The else-if branches test exact counts, so their order does not
        /// matter.
        /// </summary>
        private void HerculesAbility1s(List<Damage> Damage, ParticleSystem Smoke)
        {
            Acting += 1;
            if (Acting == 20) Sound[12].Play();
            if (Acting == 60) SmokeCircle(Smoke, Position);
            else if (Acting == 70)
            {
                State = 0;
                Dmg.ResetCD = -1;
                Dmg.Amount = 20;
                Dmg.EffectAmount = 24;
                Dmg.Position = TilePosition;
                // The blast reuses Dmg.Angle to point each entry away from the hero, so the facing
                // is saved in AOEAngle and restored afterwards.
                AOEAngle = Dmg.Angle;
                Dmg.ComboGenerating = false;
                Dmg.Angle = 3;
                // Dmg.Position visits the four neighbours in turn: from the hero's cell to y-1,
                // then y+1, then back to the centre and on to x+1, then x-1. Each neighbour gets
                // two entries, 20 damage with Effect 2 and 0 damage with Effect 1, both with
                // EffectAmount 24.
                Dmg.Position.Y -= 1;
                Dmg.Effect = 2;
                Damage.Add(Dmg);
                Dmg.Amount = 0;
                Dmg.Effect = 1;
                Damage.Add(Dmg);
                Dmg.Angle = 1;
                Dmg.Position.Y += 1;
                Dmg.Position.Y += 1;
                Dmg.Amount = 20;
                Dmg.Effect = 2;
                Damage.Add(Dmg);
                Dmg.Amount = 0;
                Dmg.Effect = 1;
                Damage.Add(Dmg);
                Dmg.Position.Y -= 1;
                Dmg.Angle = 2;
                Dmg.Position.X += 1;
                Dmg.Amount = 20;
                Dmg.Effect = 2;
                Damage.Add(Dmg);
                Dmg.Amount = 0;
                Dmg.Effect = 1;
                Damage.Add(Dmg);
                Dmg.Angle = 4;
                Dmg.Position.X -= 1;
                Dmg.Position.X -= 1;
                Dmg.Amount = 20;
                Dmg.Effect = 2;
                Damage.Add(Dmg);
                Dmg.Amount = 0;
                Dmg.Effect = 1;
                Damage.Add(Dmg);
                Cooldown[0] = TotalCooldown[0];
                Dmg.Angle = AOEAngle;
                Damageable = true;
            }
            else if (Acting == 30)
            {
                State = 1; 
            }
            else if (Acting == 90)
            {
                Action = 0;
                Animate.StartClip(Clips[0]);
            }
        }
        /// <summary>
        /// Hercules ability 2. Start begins the plain swing (Action 13) or, with exactly 3 combo
        /// points, the enhanced version (Action 14, handled by HerculesAbility2s). Later calls
        /// advance the plain swing, hitting the cell in front at 30 and ending at 35.
        /// </summary>
        private void HerculesAbility2(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                if (Combo != 3)
                {
                    Animate.StartClip(Clips[4]);
                    Action = 13;
                    Acting = 1;
                    LastCombo = 480;
                }
                else
                {
                    // The enhanced version spends the combo and keeps Trance at 1 until it ends;
                    // with LastCombo and Combo both 0, the decay step does nothing.
                    Combo = 0;
                    LastCombo = 0;
                    Animate.StartClip(Clips[7]);
                    Action = 14;
                    Trance = 1;
                    Acting = 0;
                }
            }
            else
            {
                Acting = Acting + 1;
                if (Acting == 15) Sound[2 + (AbilitiesUsed % 8)].Play();
                if (Acting == 30)
                {
                    Dmg.Amount = 39;
                    Dmg.EffectAmount = 30;
                    Dmg.Effect = 1;
                    Dmg.Position = TilePosition;
                    if (Rotation.Z == 0) Dmg.Position.Y -= 1;
                    else if (Rotation.Z == MathHelper.Pi) Dmg.Position.Y += 1;
                    else if (Rotation.Z == MathHelper.PiOver2) Dmg.Position.X += 1;
                    else Dmg.Position.X -= 1;
                    Dmg.ComboGenerating = true;
                    Dmg.ResetCD = -1;
                    Damage.Add(Dmg);
                    Cooldown[1] = TotalCooldown[1];
                }
                else if (Acting == 35)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }

        }
        /// <summary>
        /// Enhanced swing, driven while Action is 14. It sets State 1 at 100, strikes the three
        /// cells ahead for 72 at 120, and ends at 240, which also clears Trance and State.
        /// </summary>
        private void HerculesAbility2s(List<Damage> Damage, ParticleSystem Smoke)
        {
            Acting += 1;
            if (Acting == 120)
            {
                Sound[10].Play();
                // Cells are counted from the hero's current cell along Dmg.Angle. For example, at
                // cell (4, 4) facing +X (Angle 2) the hits land on (5, 4), (6, 4) and (7, 4), each
                // with a directional smoke burst at the cell times 8.
                int PosX = (int)TilePosition.X;
                int PosY = (int)TilePosition.Y;
                Cooldown[1] = TotalCooldown[1];
                Dmg.ResetCD = -1;
                Dmg.Amount = 72;
                Dmg.Effect = 0;
                Dmg.ComboGenerating = false;
                switch (Dmg.Angle)
                {
                    case 1:
                        Dmg.Position = new Vector2(PosX, PosY + 1);
                        Damage.Add(Dmg);
                        SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0f), Dmg.Angle);
                        Dmg.Position = new Vector2(PosX, PosY + 2);
                        Damage.Add(Dmg);
                        SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0f), Dmg.Angle);
                        Dmg.Position = new Vector2(PosX, PosY + 3);
                        Damage.Add(Dmg);
                        SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0f), Dmg.Angle);
                        break;
                    case 2:
                        Dmg.Position = new Vector2(PosX + 1, PosY);
                        Damage.Add(Dmg);
                        SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0f), Dmg.Angle);
                        Dmg.Position = new Vector2(PosX + 2, PosY);
                        Damage.Add(Dmg);
                        SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0f), Dmg.Angle);
                        Dmg.Position = new Vector2(PosX + 3, PosY);
                        Damage.Add(Dmg);
                        SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0f), Dmg.Angle);
                        break;
                    case 3:
                        Dmg.Position = new Vector2(PosX, PosY - 1);
                        Damage.Add(Dmg);
                        SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0f), Dmg.Angle);
                        Dmg.Position = new Vector2(PosX, PosY - 2);
                        SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0f), Dmg.Angle);
                        Damage.Add(Dmg);
                        Dmg.Position = new Vector2(PosX, PosY - 3);
                        SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0f), Dmg.Angle);
                        Damage.Add(Dmg);
                        break;
                    case 4:
                        Dmg.Position = new Vector2(PosX - 1, PosY);
                        Damage.Add(Dmg);
                        SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0f), Dmg.Angle);
                        Dmg.Position = new Vector2(PosX - 2, PosY);
                        Damage.Add(Dmg);
                        SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0f), Dmg.Angle);
                        Dmg.Position = new Vector2(PosX - 3, PosY);
                        Damage.Add(Dmg);
                        SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0f), Dmg.Angle);
                        break;
                }
            }
            else if (Acting == 100)
            {
                State = 1;
            }
            else if (Acting == 240)
            {
                Action = 0;
                Trance = 0;
                Animate.StartClip(Clips[0]);
                State = 0;
            }
        }
        /// <summary>
        /// Hercules ability 3, a straight charge. Start sets up the plain charge (Action 15) or,
        /// with exactly 3 combo points, the enhanced one (Action 16, run by HerculesAbility3s), and
        /// starts the cooldown at once. Later calls run the plain charge, which advances up to five
        /// cells and stops at the first negative cell.
        /// </summary>
        private void HerculesAbility3(List<Damage> Damage, ParticleSystem Smoke, bool Start = false, int[,] Map = null)
        {
            int PosX = (int)TilePosition.X;
            int PosY = (int)TilePosition.Y;
            if (Start)
            {
                // Ranged stays true for the whole charge and is cleared when it stops or ends.
                Dmg.Ranged = true;
                Sound[11].Play();
                if (Combo != 3)
                {
                    Animate.StartClip(Clips[9]);
                    Action = 15;
                    Acting = 0;
                    LastCombo = 480;
                    Dmg.ResetCD = 2;
                    Dmg.ComboGenerating = true;
                    Cooldown[2] = TotalCooldown[2];
                }
                else
                {
                    Animate.StartClip(Clips[8]);
                    Action = 16;
                    Acting = 0;
                    LastCombo = 480;
                    Combo = 0;
                    // The enhanced charge's damage (4, Effect 2, EffectAmount 8) is set once here,
                    // because HerculesAbility3s only places the entries.
                    Dmg.Amount = 4;
                    Dmg.ComboGenerating = false;
                    Dmg.Effect = 2;
                    Dmg.EffectAmount = 8;
                    Dmg.ResetCD = 0;
                    Dmg.ComboGenerating = true;
                    Cooldown[2] = TotalCooldown[2];
                }
            }
            else
            {
                // Dmg.Position starts on the hero's own cell each call, so a blocked charge can
                // shift it one cell ahead onto the obstacle.
                TempBool = false;
                Dmg.Position = TilePosition;
                // Every third call a smoke particle is added 5 units above the hero, since
                // subtracting (0, 0, -5) raises Z.
                if (Acting % 3 == 0) Smoke.AddParticle(Position - new Vector3(0, 0, -5),
                    new Vector3(0, 0, 5f));
                if (Acting % 8 == 0) Sound[0].Play();
                // Cell checks happen at Acting 0, 8, 16, 24, 32 and 40. Each one either enters the
                // next cell along Dmg.Angle or, when that cell is negative, stops the charge
                // against it.
                if (Acting <= 40 && (Acting % 8 == 0 || Acting == 0))
                {
                    switch (Dmg.Angle)
                    {
                        case 1:
                            if (Map[PosX, PosY + 1] < 0)
                            {
                                // Except at the very first check, the hero is pushed 2 units
                                // further toward the obstacle.
                                if (Acting != 0)
                                {
                                    Position.Y += 1;
                                    Position.Y += 1;
                                }
                                Action = 0;
                                Dmg.Position.Y += 1;
                                TempBool = true;
                            }
                            else TilePosition.Y += 1;
                            break;
                        case 2:
                            if (Map[PosX + 1, PosY] < 0)
                            {
                                if (Acting != 0)
                                {
                                    Position.X += 1;
                                    Position.X += 1;
                                }
                                Action = 0;
                                Dmg.Position.X += 1;
                                TempBool = true;
                            }
                            else TilePosition.X += 1;
                            break;
                        case 3:
                            if (Map[PosX, PosY - 1] < 0)
                            {
                                if (Acting != 0)
                                {
                                    Position.Y -= 1;
                                    Position.Y -= 1;
                                }
                                Action = 0;
                                Dmg.Position.Y -= 1;
                                TempBool = true;
                            }
                            else TilePosition.Y -= 1;
                            break;
                        case 4:
                            if (Map[PosX - 1, PosY] < 0)
                            {
                                if (Acting != 0)
                                {
                                    Position.X -= 1;
                                    Position.X -= 1;
                                }
                                Action = 0;
                                Dmg.Position.X -= 1;
                                TempBool = true;
                            }
                            else TilePosition.X -= 1;
                            break;
                    }
                    if (TempBool)
                    {
                        Dmg.Effect = 2;
                        Dmg.EffectAmount = 8;
                        // Damage grows with the distance run: stopping at Acting 0 deals 4, at 16
                        // deals 28, and at 40 deals 64. The entry lands on the blocking cell.
                        Dmg.Amount = (int)(Acting * 1.5f) + 4;
                        Damage.Add(Dmg);
                        Dmg.Ranged = false;
                        Action = 0;
                        Animate.StartClip(Clips[0]);
                    }
                }
                // Position moves 1 unit per call for Acting 2 to 41, 40 units or five cells in
                // all.
                if (Acting > 1)
                {
                    switch (Dmg.Angle)
                    {
                        case 1:
                            Position.Y += 1;
                            break;
                        case 2:
                            Position.X += 1;
                            break;
                        case 3:
                            Position.Y -= 1;
                            break;
                        case 4:
                            Position.X -= 1;
                            break;
                    }
                }
                Acting++;
                // If nothing blocked it, the six checks added six cells but Position covered only
                // five, so the last cell is taken back.
                if (Acting > 41)
                {
                    Action = 0;
                    Dmg.Ranged = false;
                    Animate.StartClip(Clips[0]);
                    switch (Dmg.Angle)
                    {
                        case 1:
                            TilePosition.Y -= 1;
                            break;
                        case 2:
                            TilePosition.X -= 1;
                            break;
                        case 3:
                            TilePosition.Y += 1;
                            break;
                        case 4:
                            TilePosition.X += 1;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Enhanced charge, run while Action is 16. Cell checks come at Acting 0, 8 and so on up to
        /// 64, nine in all. Position moves 1 unit per call from Acting 2 to 65, so an unblocked
        /// charge covers 64 units, eight cells, and the ninth cell is taken back at the end. Unlike
        /// the plain charge, it passes through cells of value -4, damaging each. It stops only at
        /// -3, at -5, or at a -4 followed by a negative cell.
        /// </summary>
        private void HerculesAbility3s(List<Damage> Damage, ParticleSystem Smoke, int[,] Map = null)
        {
            if (Acting % 8 == 0) Sound[0].Play();
            int PosX = (int)TilePosition.X;
            int PosY = (int)TilePosition.Y;
            TempBool = false;
            // Entries from this charge never generate combo points.
            Dmg.ComboGenerating = false;
            Dmg.Position = TilePosition;
            // Smoke here is added every third call with no velocity, 5 units above the hero.
            if (Acting % 3 == 0) Smoke.AddParticle(Position - new Vector3(0, 0, -5),
                Vector3.Zero);
            if (Acting <= 64)
            {
                if (Acting % 8 == 0 || Acting == 0)
                {
                    switch (Dmg.Angle)
                    {
                        case 1:
                            if (Map[PosX, PosY + 1] == -3 || Map[PosX, PosY + 1] == -5 ||
                                (Map[PosX, PosY + 1] == -4 && Map[PosX, PosY + 2] < 0))
                            {
                                if (Acting != 0)
                                {
                                    Position.Y += 1;
                                    Position.Y += 1;
                                }
                                Action = 0;
                                TempBool = true;
                            }
                            else TilePosition.Y += 1;
                            // A -4 cell that did not stop the charge gets the prepared damage
                            // entry as the hero moves onto it.
                            if (!TempBool && Map[PosX, PosY + 1] == -4)
                            {
                                Dmg.Position.Y += 1;
                                Damage.Add(Dmg);
                            }
                            break;
                        case 2:
                            if (Map[PosX + 1, PosY] == -3 || Map[PosX + 1, PosY] == -5 ||
                                (Map[PosX + 1, PosY] == -4 && Map[PosX + 2, PosY] < 0))
                            {
                                if (Acting != 0)
                                {
                                    Position.X += 1;
                                    Position.X += 1;
                                }
                                Action = 0;
                                TempBool = true;
                            }
                            else TilePosition.X += 1;
                            if (!TempBool && Map[PosX + 1, PosY] == -4)
                            {
                                Dmg.Position.X += 1;
                                Damage.Add(Dmg);
                            }
                            break;
                        case 3:
                            if (Map[PosX, PosY - 1] == -3 || Map[PosX, PosY - 1] == -5 ||
                                (Map[PosX, PosY  - 1] == -4 && Map[PosX, PosY - 2] < 0))
                            {
                                if (Acting != 0)
                                {
                                    Position.Y -= 1;
                                    Position.Y -= 1;
                                }
                                Action = 0;
                                Dmg.Position.Y -= 1;
                                TempBool = true;
                            }
                            else TilePosition.Y -= 1;
                            if (!TempBool && Map[PosX, PosY - 1] == -4)
                            {
                                Dmg.Position.Y -= 1;
                                Damage.Add(Dmg);
                            }
                            break;
                        case 4:
                            if (Map[PosX - 1, PosY] == -3 || Map[PosX - 1, PosY] == -5 ||
                                (Map[PosX - 1, PosY] == -4 && Map[PosX - 2, PosY] < 0))
                            {
                                if (Acting != 0)
                                {
                                    Position.X -= 1;
                                    Position.X -= 1;
                                }
                                Action = 0;
                                Dmg.Position.X -= 1;
                                TempBool = true;
                            }
                            else TilePosition.X -= 1;
                            if (!TempBool && Map[PosX - 1, PosY] == -4)
                            {
                                Dmg.Position.X -= 1;
                                Damage.Add(Dmg);
                            }
                            break;
                    }
                    // Stopping ends the charge without further damage. The step-back below is
                    // skipped, and Update stops calling this method since Action is now 0.
                    if (TempBool)
                    {
                        Dmg.Ranged = false;
                        Action = 0;
                        Animate.StartClip(Clips[0]);
                    }
                }
            }
            if (Acting > 1)
            {
                switch (Dmg.Angle)
                {
                    case 1:
                        Position.Y += 1;
                        break;
                    case 2:
                        Position.X += 1;
                        break;
                    case 3:
                        Position.Y -= 1;
                        break;
                    case 4:
                        Position.X -= 1;
                        break;
                }
            }
            Acting++;
            if (Acting > 65)
            {
                Action = 0;
                Dmg.Ranged = false;
                Animate.StartClip(Clips[0]);
                switch (Dmg.Angle)
                {
                    case 1:
                        TilePosition.Y -= 1;
                        break;
                    case 2:
                        TilePosition.X -= 1;
                        break;
                    case 3:
                        TilePosition.Y += 1;
                        break;
                    case 4:
                        TilePosition.X += 1;
                        break;
                }
            }
        }
        /// <summary>
        /// Hercules ability 4. Start forces State 3 and runs 210 calls, counted down in Trance.
        /// Each time Trance reaches a multiple of 45, at 180, 135, 90, 45 and 0, an entry with
        /// Amount -15 is added on the hero's own cell. At 0 the hero returns to idle.
        /// </summary>
        private void HerculesAbility4(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                State = 3;
                Action = 17;
                Trance = 210;
                Animate.StartClip(Clips[6]);
                Cooldown[3] = TotalCooldown[3];
            }
            else
            {
                Trance--;
                if (Trance % 45 == 0)
                {
                    Sound[13].Play();
                    Dmg.Position = TilePosition;
                    // Effect, EffectAmount and Angle keep whatever the last ability set.
                    Dmg.ComboGenerating = false;
                    Dmg.Amount = -15;
                    Damage.Add(Dmg);
                }
                if (Trance == 0)
                {
                    State = 0;
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }
        /// <summary>
        /// Mantis ability 1. Start begins a slash (Action 11) below 3 combo points, or the enhanced
        /// slash (Action 12, run by MantisAbility1s) at 3 or more. Later calls hit the cell in
        /// front at 15 and end at 30.
        /// </summary>
        private void MantisAbility1(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                if (Combo < 3)
                {
                    // The sound uses the count before the increment and the clip the count after,
                    // so the clip alternates between 3 and 4. With 4 uses so far, sound 6 plays
                    // and clip 4 starts.
                    Sound[2 + (AbilitiesUsed % 8)].Play();
                    AbilitiesUsed++;
                    Animate.StartClip(Clips[3 + (AbilitiesUsed % 2)]);
                    Action = 11;
                    Acting = 1;
                    LastCombo = 480;
                }
                else 
                {
                    AbilitiesUsed++;
                    Animate.StartClip(Clips[5]);
                    Action = 12;
                    Acting = 1;
                    Combo = 0;
                    LastCombo = -1;
                }
            }
            else 
            {
                Acting += 1;
                if (Acting == 15)
                {
                    Dmg.ResetCD = -1;
                    Dmg.Amount = 10;
                    Dmg.EffectAmount = 16;
                    Dmg.Effect = 0;
                    Dmg.Position = TilePosition;
                    if (Rotation.Z == 0) Dmg.Position.Y -= 1;
                    else if (Rotation.Z == MathHelper.Pi) Dmg.Position.Y += 1;
                    else if (Rotation.Z == MathHelper.PiOver2) Dmg.Position.X += 1;
                    else Dmg.Position.X -= 1;
                    Dmg.ComboGenerating = true;
                    Damage.Add(Dmg);
                    Cooldown[0] = TotalCooldown[0];
                }
                else if (Acting == 30)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }
        /// <summary>
        /// Enhanced slash, run while Action is 12. At Acting 22 it adds a directional smoke burst,
        /// a Ranged 46-damage Effect 1 entry on the cell in front, and two 23-damage Effect 0
        /// entries on the cells at the hero's sides. It ends at 42.
        /// </summary>
        private void MantisAbility1s(List<Damage> Damage, ParticleSystem Smoke)
        {
            Acting += 1;
            if (Acting == 15) Sound[2 + (AbilitiesUsed % 8)].Play();
            if (Acting == 22) 
            {
                Dmg.Ranged = true;
                SmokeCircle(Smoke, Position, Dmg.Angle);
                Dmg.ResetCD = -1;
                Dmg.Amount = 46;
                Dmg.EffectAmount = 20;
                Dmg.Effect = 1;
                Dmg.Position = TilePosition;
                if (Rotation.Z == 0) Dmg.Position.Y -= 1;
                else if (Rotation.Z == MathHelper.Pi) Dmg.Position.Y += 1;
                else if (Rotation.Z == MathHelper.PiOver2) Dmg.Position.X += 1;
                else Dmg.Position.X -= 1;
                Dmg.ComboGenerating = false;
                Damage.Add(Dmg);
                Dmg.Ranged = false;
                Cooldown[0] = TotalCooldown[0];
                Dmg.Amount = 23;
                Dmg.Effect = 0;
                // Side cells lie across the facing: facing along X (Angle 2 or 4) hits y+1 and y-1
                // of the hero's own cell, and facing along Y hits x+1 and x-1.
                if (Dmg.Angle == 2 || Dmg.Angle == 4)
                {
                    Dmg.Position = TilePosition;
                    Dmg.Position.Y += 1;
                    Damage.Add(Dmg);
                    Dmg.Position.Y -= 1;
                    Dmg.Position.Y -= 1;
                    Damage.Add(Dmg);
                }
                if (Dmg.Angle == 1 || Dmg.Angle == 3)
                {
                    Dmg.Position = TilePosition;
                    Dmg.Position.X += 1;
                    Damage.Add(Dmg);
                    Dmg.Position.X -= 1;
                    Dmg.Position.X -= 1;
                    Damage.Add(Dmg);
                }
            }
            else if (Acting == 42)
            {
                Action = 0;
                Animate.StartClip(Clips[0]);
            }
        }
        /// <summary>
        /// Mantis ability 2. Start begins a bite (Action 13) below 3 combo points, or the double
        /// bite (Action 14, run by MantisAbility2s) at 3 or more. Later calls play sound 10 at 10,
        /// add a 30-damage Effect 4 entry in front at 20, and end at 38.
        /// </summary>
        private void MantisAbility2(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                if (Combo < 3)
                {
                    Animate.StartClip(Clips[6]);
                    Action = 13;
                    Acting = 1;
                    LastCombo = 480;
                }
                else
                {
                    // The enhanced start spends the combo; with LastCombo and Combo both 0, no
                    // decay runs.
                    Combo = 0;
                    LastCombo = 0;
                    Animate.StartClip(Clips[7]);
                    Action = 14;
                    Acting = 0;
                }
            }
            else
            {
                Acting += 1;
                if (Acting == 10) Sound[10].Play();
                if (Acting == 20)
                {
                    Dmg.Amount = 30;
                    Dmg.EffectAmount = 30;
                    Dmg.Effect = 4;
                    Dmg.Position = TilePosition;
                    if (Rotation.Z == 0) Dmg.Position.Y -= 1;
                    else if (Rotation.Z == MathHelper.Pi) Dmg.Position.Y += 1;
                    else if (Rotation.Z == MathHelper.PiOver2) Dmg.Position.X += 1;
                    else Dmg.Position.X -= 1;
                    Dmg.ComboGenerating = true;
                    Dmg.ResetCD = -1;
                    Damage.Add(Dmg);
                    Cooldown[1] = TotalCooldown[1];
                }
                else if (Acting == 38)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }

        }
        /// <summary>
        /// Double bite, run while Action is 14. At Acting 20 it adds two entries on the cell in
        /// front: one with no damage and Effect 6 (EffectAmount 45), then one with 16 damage and
        /// Effect 1 (EffectAmount 20). It ends at 60.
        /// </summary>
        private void MantisAbility2s(List<Damage> Damage, ParticleSystem Smoke)
        {
            Acting++;
            if (Acting == 10) Sound[10].Play();
            if (Acting == 20)
            {
                SmokeCircle(Smoke, Position, Dmg.Angle);
                Dmg.Amount = 0;
                Dmg.Effect = 6;
                Dmg.EffectAmount = 45;
                Dmg.Position = TilePosition;
                if (Rotation.Z == 0) Dmg.Position.Y -= 1;
                else if (Rotation.Z == MathHelper.Pi) Dmg.Position.Y += 1;
                else if (Rotation.Z == MathHelper.PiOver2) Dmg.Position.X += 1;
                else Dmg.Position.X -= 1;
                Dmg.ComboGenerating = false;
                Dmg.ResetCD = -1;
                Damage.Add(Dmg);
                Dmg.Amount = 16;
                Dmg.EffectAmount = 20;
                Dmg.Effect = 1;
                Damage.Add(Dmg);
                Cooldown[1] = TotalCooldown[1];
            }
            else if (Acting == 60)
            {
                Action = 0;
                Animate.StartClip(Clips[0]);
            }
        }
        /// <summary>
        /// Mantis ability 3. Below 3 combo points, Start begins a leap (Action 15) into the cell
        /// ahead, refused when that cell is negative and not -4. At 3 or more it begins the
        /// enhanced dash (Action 16, run by MantisAbility3s). Later calls run the leap over 60
        /// calls, switching cells and striking at 30.
        /// </summary>
        private void MantisAbility3(List<Damage> Damage, ParticleSystem Smoke, bool Start = false, int[,] Map = null)
        {
            int PosX = (int)TilePosition.X;
            int PosY = (int)TilePosition.Y;
            if (Start)
            {
                if (Combo < 3) 
                {
                    TempBool = true;
                    switch (Dmg.Angle)
                    {
                        case 1:
                            // A refused leap leaves Action at 0, with no cooldown, sound or combo
                            // change.
                            if (Map[PosX, PosY + 1] < 0 && Map[PosX, PosY + 1] != -4) TempBool = false;
                            break;
                        case 2:
                            if (Map[PosX + 1, PosY] < 0 && Map[PosX + 1, PosY] != -4) TempBool = false;
                            break;
                        case 3:
                            if (Map[PosX, PosY - 1] < 0 && Map[PosX, PosY - 1] != -4) TempBool = false;
                            break;
                        case 4:
                            if (Map[PosX - 1, PosY] < 0 && Map[PosX - 1, PosY] != -4) TempBool = false;
                            break;
                    }
                    if (TempBool)
                    {
                        // The hero is not Damageable until the leap ends at Acting 60.
                        Damageable = false;
                        Sound[11].Play();
                        Animate.StartClip(Clips[8]);
                        Action = 15;
                        Acting = 0;
                        LastCombo = 480;
                        Dmg.ComboGenerating = true;
                        Cooldown[2] = TotalCooldown[2];
                    }
                }
                else
                {
                    Sound[11].Play();
                    AbilitiesUsed++;
                    // AOEAngle -1 tells MantisAbility3s the dash has not stopped yet.
                    AOEAngle = -1;
                    Animate.StartClip(Clips[9]);
                    Action = 16;
                    Acting = 0;
                    LastCombo = 480;
                    Combo = 0;
                    Dmg.Amount = 4;
                    Dmg.ComboGenerating = false;
                    Dmg.Effect = 2;
                    Dmg.EffectAmount = 8;
                    Dmg.ResetCD = 0;
                    Cooldown[2] = TotalCooldown[2];
                }
            }
            else
            {
                // Invert is chosen from Acting before the increment: the hero rises 0.1 per call
                // while Acting was at most 30 and falls afterwards. Z is reset to 0 at the end, so
                // the arc lands flat.
                int Invert = 1;
                if (Acting > 30) Invert = -1;
                Acting += 1;
                if (Acting == 60)
                {
                    // Combo is capped at 3 when the leap ends.
                    if (Combo > 3) Combo = 3;
                    Action = 0;
                    Damageable = true;
                    Animate.StartClip(Clips[0]);
                    Position.Z = 0;
                }
                else if (Acting == 30)
                {
                    // At the midpoint the hero moves into the target cell. The cell left behind is
                    // written as 1 and the new cell as -1 in the shared Map. A 26-damage Effect 2
                    // entry lands on the new cell with Angle pointing back the way the hero came,
                    // and Angle is restored afterwards.
                    Dmg.Amount = 26;
                    Map[PosX, PosY] = 1;
                    Dmg.Effect = 2;
                    Dmg.EffectAmount = 8;
                    switch (Dmg.Angle)
                    {
                        case 1:
                            Dmg.Position = new Vector2(PosX, PosY + 1);
                            TilePosition.Y += 1;
                            Map[PosX, PosY + 1] = -1;
                            Dmg.Angle = 3;
                            Damage.Add(Dmg);
                            Dmg.Angle = 1;
                            break;
                        case 2:
                            Dmg.Position = new Vector2(PosX + 1, PosY);
                            TilePosition.X += 1;
                            Map[PosX + 1, PosY] = -1;
                            Dmg.Angle = 4;
                            Damage.Add(Dmg);
                            Dmg.Angle = 2;
                            break;
                        case 3:
                            Dmg.Position = new Vector2(PosX, PosY - 1);
                            TilePosition.Y -= 1;
                            Map[PosX, PosY - 1] = -1;
                            Dmg.Angle = 1;
                            Damage.Add(Dmg);
                            Dmg.Angle = 3;
                            break;
                        case 4:
                            Dmg.Position = new Vector2(PosX - 1, PosY);
                            TilePosition.X -= 1;
                            Map[PosX - 1, PosY] = -1;
                            Dmg.Angle = 2;
                            Damage.Add(Dmg);
                            Dmg.Angle = 4;
                            break;
                    }
                }
                else
                {
                    // Forward motion is 0.2667 / 2, or 8/60 units per call: one 8-unit cell spread
                    // over the 60-call leap.
                    Position.Z += 0.1f * Invert;
                    switch (Dmg.Angle)
                    {
                        case 1:
                            Position.Y += 0.266666667f * 0.5f;
                            break;
                        case 2:
                            Position.X += 0.266666667f * 0.5f;
                            break;
                        case 3:
                            Position.Y -= 0.266666667f * 0.5f;
                            break;
                        case 4:
                            Position.X -= 0.266666667f * 0.5f;
                            break;
                            
                    }
                }
            }
        }
        /// <summary>
        /// Enhanced dash, run while Action is 16, with AOEAngle -1 until it stops. Cell checks at
        /// Acting 0, 8, 16, 24 and 32 enter the next cell or, at any negative cell, record the stop
        /// frame in AOEAngle. An unblocked dash moves 1 unit per call for Acting 2 to 32 and idles
        /// at 75. A blocked one strikes twice in front, with damage growing with the stop frame.
        /// </summary>
        private void MantisAbility3s(List<Damage> Damage, ParticleSystem Smoke, int[,] Map = null)
        {
            int PosX = (int)TilePosition.X;
            int PosY = (int)TilePosition.Y;
            TempBool = false;
            Dmg.Position = TilePosition;
            // Smoke every fifth call, 5 units above the hero, only while still dashing.
            if (Acting % 5 == 0 && Acting <= 32 && AOEAngle == -1) 
                Smoke.AddParticle(Position - new Vector3(0, 0, -5), new Vector3(0, 0, 5f));
            if (Acting <= 32 && (Acting % 8 == 0 || Acting == 0) && AOEAngle == -1)
            {
                switch (Dmg.Angle)
                {
                    case 1:
                        if (Map[PosX, PosY + 1] < 0)
                        {
                            // Any negative cell stops the dash, including -4, which the plain leap
                            // accepts.
                            AOEAngle = Acting;
                        }
                        else TilePosition.Y += 1;
                        break;
                    case 2:
                        if (Map[PosX + 1, PosY] < 0)
                        {
                            AOEAngle = Acting;
                        }
                        else TilePosition.X += 1;
                        break;
                    case 3:
                        if (Map[PosX, PosY - 1] < 0)
                        {
                            AOEAngle = Acting;
                        }
                        else TilePosition.Y -= 1;
                        break;
                    case 4:
                        if (Map[PosX - 1, PosY] < 0)
                        {
                            AOEAngle = Acting;
                        }
                        else TilePosition.X -= 1;
                        break;
                }
            }
            Acting ++;
            if (AOEAngle == -1)
            {
                if (Acting > 1 && Acting < 33)
                {
                    switch (Dmg.Angle)
                    {
                        case 1:
                            Position.Y += 1;
                            break;
                        case 2:
                            Position.X += 1;
                            break;
                        case 3:
                            Position.Y -= 1;
                            break;
                        case 4:
                            Position.X -= 1;
                            break;
                    }
                }
                // At 33 clip 10 starts and the cell entered at the Acting 32 check is taken back.
                if (Acting == 33)
                {
                    Animate.StartClip(Clips[10]);
                    switch (Dmg.Angle)
                    {
                        case 1:
                            TilePosition.Y -= 1;
                            break;
                        case 2:
                            TilePosition.X -= 1;
                            break;
                        case 3:
                            TilePosition.Y += 1;
                            break;
                        case 4:
                            TilePosition.X += 1;
                            break;
                    }
                }
                if (Acting == 75)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
            else
            {
                // Timing after a stop at frame S: clip 10 starts in the same call (Acting S + 1),
                // a sound plays at S + 3, strikes land at S + 18 and S + 28, and the hero idles at
                // S + 42. A stop at S = 16 gives strikes of 2 + 24 = 26 and 12 + 24 = 36.
                if (Acting == AOEAngle + 1) Animate.StartClip(Clips[10]);
                else if (Acting == AOEAngle + 3) Sound[2 + (AbilitiesUsed % 8)].Play();
                else if (Acting == AOEAngle + 18)
                {
                    Dmg.Amount = 2 + (int)(AOEAngle * 1.5f);
                    Dmg.Position = TilePosition;
                    Dmg.Effect = 0;
                    if (Rotation.Z == 0) Dmg.Position.Y -= 1;
                    else if (Rotation.Z == MathHelper.Pi) Dmg.Position.Y += 1;
                    else if (Rotation.Z == MathHelper.PiOver2) Dmg.Position.X += 1;
                    else Dmg.Position.X -= 1;
                    Damage.Add(Dmg);
                    // The second sound uses the incremented count, so it differs from the one
                    // played at S + 3.
                    AbilitiesUsed++;
                    Sound[2 + (AbilitiesUsed % 8)].Play();
                }
                else if (Acting == AOEAngle + 28)
                {
                    Dmg.Amount = 12 + (int)(AOEAngle * 1.5f);
                    Dmg.Position = TilePosition;
                    Dmg.Effect = 0;
                    if (Rotation.Z == 0) Dmg.Position.Y -= 1;
                    else if (Rotation.Z == MathHelper.Pi) Dmg.Position.Y += 1;
                    else if (Rotation.Z == MathHelper.PiOver2) Dmg.Position.X += 1;
                    else Dmg.Position.X -= 1;
                    Damage.Add(Dmg);
                }
                else if (Acting == AOEAngle + 42)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }
        /// <summary>
        /// Mantis ability 4, a spinning attack during which the hero keeps moving. Start sets State
        /// 1, Action 17 and a 14-damage Effect 0 template. Later calls read the direction keys,
        /// slide one cell at a time at Speed, emit smoke, hit the 3 by 3 block around the hero
        /// every 40 calls, and turn Rotation.Z by -0.3 per call. From Acting 250 on, it ends once
        /// the spin lines up with the facing.
        /// </summary>
        private void MantisAbility4(List<Damage> Damage, ParticleSystem Smoke, KeyboardState KeyState, List<Keys> Controls, bool Start = false, int[,] Map = null)
        {
            if (Start)
            {
                // TempBool is this ability's finished flag and must start false.
                TempBool = false;
                Cooldown[3] = TotalCooldown[3];
                State = 1;
                Acting = 0;
                Dmg.Amount = 14;
                Dmg.Effect = 0;
                Dmg.ComboGenerating = false;
                Action = 17;
                AOEAngle = 0;
                Animate.StartClip(Clips[14]);
            }
            else
            {
                // A new step is taken only after the previous one has finished (AOEAngle 0).
                // Unlike normal walking it needs no turning, only a target cell above 0.
                if (AOEAngle == 0)
                {
                    if (KeyState.IsKeyDown(Controls[1]) && Map[(int)TilePosition.X, (int)TilePosition.Y + 1] > 0)
                    {
                        TilePosition.Y += 1;
                        AOEAngle = 1;
                    }
                    else if (KeyState.IsKeyDown(Controls[2]) && Map[(int)TilePosition.X + 1, (int)TilePosition.Y] > 0)
                    {
                        TilePosition.X += 1;
                        AOEAngle = 2;
                    }
                    else if (KeyState.IsKeyDown(Controls[3]) && Map[(int)TilePosition.X, (int)TilePosition.Y - 1] > 0)
                    {
                        TilePosition.Y -= 1;
                        AOEAngle = 3;
                    }
                    else if (KeyState.IsKeyDown(Controls[4]) && Map[(int)TilePosition.X - 1, (int)TilePosition.Y] > 0)
                    {
                        TilePosition.X -= 1;
                        AOEAngle = 4;
                    }
                }
                // Dmg.Angle follows the step direction, so the final facing is the last direction
                // moved.
                switch (AOEAngle)
                {
                    case 1:
                        Dmg.Angle = 1;
                        if (Position.Y + Speed < TilePosition.Y * Tile)
                            Position.Y += Speed;
                        else
                        {
                            // Arrival snaps Position exactly onto the cell and frees the next
                            // step.
                            Position.Y = TilePosition.Y * Tile;
                            AOEAngle = 0;
                        } break;
                    case 2:
                        Dmg.Angle = 2;
                        if (Position.X + Speed < TilePosition.X * Tile)
                            Position.X += Speed;
                        else
                        {
                            Position.X = TilePosition.X * Tile;
                            AOEAngle = 0;
                        } break;
                    case 3:
                        Dmg.Angle = 3;
                        if (Position.Y - Speed > TilePosition.Y * Tile)
                            Position.Y -= Speed;
                        else
                        {
                            Position.Y = TilePosition.Y * Tile;
                            AOEAngle = 0;
                        } break;
                    case 4:
                        Dmg.Angle = 4;
                        if (Position.X - Speed > TilePosition.X * Tile)
                            Position.X -= Speed;
                        else
                        {
                            Position.X = TilePosition.X * Tile; 
                            AOEAngle = 0;
                        } break;
                }
                // Smoke and sound alternate every 10 calls: straight bursts when Acting is a
                // multiple of 20, diagonal ones (5 times sin 45 degrees, about 3.54 per axis) when
                // it is 10 more.
                if (Acting % 20 == 0)
                {
                    Sound[12].Play();
                    Smoke.AddParticle(Position, new Vector3(5f, 0, 1));
                    Smoke.AddParticle(Position, new Vector3(0, 5f, 1));
                    Smoke.AddParticle(Position, new Vector3(-5f, 0, 1));
                    Smoke.AddParticle(Position, new Vector3(0, -5f, 1));
                }
                if ((Acting + 10) % 20 == 0) 
                {
                    Sound[12].Play();
                    float i = (float)(Math.Sin(Math.PI / 4) * 5);
                    Smoke.AddParticle(Position, new Vector3(i, i, 1));
                    Smoke.AddParticle(Position, new Vector3(-i, i, 1));
                    Smoke.AddParticle(Position, new Vector3(i, -i, 1));
                    Smoke.AddParticle(Position, new Vector3(-i, -i, 1));
                }
                // At Acting 0, 40, 80 and so on, nine entries cover the cell at the start of this
                // call and its eight neighbours.
                if (Acting % 40 == 0)
                {
                    for (int i = -1; i < 2; i++)
                    {
                        for (int j = -1; j < 2; j++)
                        {
                            Dmg.Position = new Vector2(px + i, py + j);
                            Damage.Add(Dmg);
                        }
                    }
                }
                Acting++;
                // At 0.3 per call, one full turn takes about 21 calls.
                Rotation.Z -= 0.3f;
                // From 250 on, the idle clip is started each call until the angle comes within 0.4
                // of the facing for Dmg.Angle. The window is wider than the 0.3 step, so the spin
                // cannot skip over it and stops within one more turn.
                if (Acting >= 250)
                {
                    Animate.StartClip(Clips[0]);
                    switch (Dmg.Angle)
                    {
                        case 1:
                            if (Math.Abs((Rotation.Z % (2 * MathHelper.Pi)) - MathHelper.Pi) <= 0.4f)
                            {
                                Rotation.Z = MathHelper.Pi;
                                TempBool = true;
                            } break;
                        case 2:
                            if (Math.Abs((Rotation.Z % (2 * MathHelper.Pi)) - MathHelper.PiOver2) <= 0.4f)
                            {
                                Rotation.Z = MathHelper.PiOver2;
                                TempBool = true;
                            } break;
                        case 3:
                            if (Math.Abs((Rotation.Z % (2 * MathHelper.Pi))) <= 0.4f)
                            {
                                Rotation.Z = 0;
                                TempBool = true;
                            } break;
                        case 4:
                            if (Math.Abs((Rotation.Z % (2 * MathHelper.Pi)) - 3 * MathHelper.PiOver2) <= 0.4f)
                            {
                                Rotation.Z = 3 * MathHelper.PiOver2;
                                TempBool = true;
                            } break;
                    }
                }
                // The finished flag is set only by the alignment check above, so the ability ends
                // in the same call the angle snaps.
                if (TempBool)
                {
                    State = 0;
                    Animate.StartClip(Clips[0]);
                    Action = 0;
                }
            }
        }
        /// <summary>
        /// Adds a burst of smoke particles at SmokePosition, each with horizontal components built
        /// from speed 5 and an upward component of 1. Angle 0 emits all 16 directions: the four
        /// axes and three spread vectors per quadrant. Angle 1 to 4 drops every direction pointing
        /// behind that facing, leaving 9. For example, Angle 1 (+Y) skips the -Y axis and both
        /// quadrants with negative y.
        /// </summary>
        private void SmokeCircle(ParticleSystem Smoke, Vector3 SmokePosition, int Angle = 0)
        {
            int speed = 5;
            // x, y and z are three magnitudes, about 3.54, 2.5 and 4.33, mixed into the quadrant
            // vectors.
            float x = (float)(Math.Sin(Math.PI / 4) * speed);
            float y = (float)(Math.Sin(Math.PI / 6) * speed);
            float z = (float)(Math.Sin(Math.PI / 3) * speed);
            if (Angle != 4) Smoke.AddParticle(SmokePosition,
                    new Vector3(speed, 0, 1));
            if (Angle != 3) Smoke.AddParticle(SmokePosition,
                new Vector3(0, speed, 1));
            if (Angle != 2) Smoke.AddParticle(SmokePosition,
                new Vector3(-speed, 0, 1));
            if (Angle != 1) Smoke.AddParticle(SmokePosition,
                new Vector3(0, -speed, 1));
            if (Angle != 3 && Angle != 4)
            {
                Smoke.AddParticle(SmokePosition,
                    new Vector3(x, x, 1));
                Smoke.AddParticle(SmokePosition,
                    new Vector3(z, x, 1));
                Smoke.AddParticle(SmokePosition,
                    new Vector3(x, y, 1));
            }
            if (Angle != 3 && Angle != 2)
            {
                Smoke.AddParticle(SmokePosition,
                    new Vector3(-x, x, 1));
                Smoke.AddParticle(SmokePosition,
                    new Vector3(-z, x, 1));
                Smoke.AddParticle(SmokePosition,
                    new Vector3(-x, y, 1));
            }
            if (Angle != 1 && Angle != 4)
            {
                Smoke.AddParticle(SmokePosition,
                    new Vector3(x, -x, 1));
                Smoke.AddParticle(SmokePosition,
                    new Vector3(z, -x, 1));
                Smoke.AddParticle(SmokePosition,
                    new Vector3(x, -y, 1));
            }
            if (Angle != 1 && Angle != 2)
            {
                Smoke.AddParticle(SmokePosition,
                    new Vector3(-x, -x, 1));
                Smoke.AddParticle(SmokePosition,
                    new Vector3(-z, -x, 1));
                Smoke.AddParticle(SmokePosition,
                    new Vector3(-x, -y, 1));
            }
        }
    }
}
