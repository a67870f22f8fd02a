/*
 * Simulates one grid-based enemy whose type string picks its stats and animation clips in LoadBug,
 * and whose Update, called once per tick, advances animation, fear, knockback, AI, movement,
 * rising and falling, and idling in that order. Movement has two phases: an AI pass moves
 * TilePosition one cell at once, then later ticks turn Rotation.Z toward that direction and glide
 * Position until it equals TilePosition times Tile. AggresiveAI and DefensiveAI choose a move by
 * reading the four neighbouring cells of an int Map grid, and either may start an ability.
 * Abilities are multi-tick timelines: a Start call sets Action to 11, 12 or 13 and resets Acting,
 * and Update then calls the same method each tick to count Acting, fill the shared Dmg value and
 * append it to the caller's Damage list. Action, Acting, Scared, Aggro and the two cooldowns are
 * the state these methods share between ticks.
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
    /// One instance per enemy on the grid. Update reads the public fields Knocking, Direction and
    /// Flying at the start of every tick, so values written into them between ticks take effect on
    /// the next Update.
    /// </summary>
    class Enemy
    {
        /// <summary>
        /// Grid cell the enemy occupies or is moving into. The AI changes it before the glide
        /// starts, so during a move it leads Position, whose target is TilePosition times Tile.
        /// </summary>
        public Vector2 TilePosition;
        /// <summary>
        /// Set to TilePosition in both AI methods just before a neighbour step is committed, so
        /// after a step it holds the cell the enemy left.
        /// </summary>
        public Vector2 PrevTilePosition;
        /// <summary>
        /// Compared with MaxHP against Risk each tick to start fear. At zero or below, the next
        /// grounded tick starts the death clip.
        /// </summary>
        public int HP;
        /// <summary>
        /// Set by LoadBug per type. Update caps HP to it at the end of every tick.
        /// </summary>
        public int MaxHP;
        /// <summary>
        /// 0 means free. 1 to 4 turn toward and glide along +Y, +X, -Y and -X, with rotation
        /// targets π, π/2, 0 and 3π/2. 11 to 13 run the type's first, second or third ability. The
        /// AI methods only choose a new Action while it is 0.
        /// </summary>
        public int Action = 0;
        /// <summary>
        /// 0 while alive. Set to 1 when the death clip starts, then raised by one on each grounded
        /// tick. Animation stops advancing once it reaches 38.
        /// </summary>
        public int Dead;
        /// <summary>
        /// Copied into Dmg.Origin by the constructor, so every Damage this enemy adds carries it.
        /// </summary>
        public int ID = 0;
        /// <summary>
        /// World units per grid cell: Position is TilePosition scaled by this. The smoke positions
        /// in the Digger abilities use a literal 8, which matches it.
        /// </summary>
        public int Tile = 8;
        /// <summary>
        /// Ticks of rising still left. While it is above zero, each tick lifts Position.Z by one
        /// and the AI does not run.
        /// </summary>
        public int Flying = 0;
        /// <summary>
        /// Knockback direction, using the same axes as Action 1 to 4: 1 is +Y, 2 is +X, 3 is -Y, 4
        /// is -X.
        /// </summary>
        public int Direction;
        /// <summary>
        /// Sign of the per-tick rotation step, +1 or -1. The AI sets it from the current angle so
        /// that the turn goes the shorter way around.
        /// </summary>
        public int Way = 1;
        /// <summary>
        /// Best neighbour value found in the current AI pass. Update resets it to 9999999 before
        /// AggresiveAI, and DefensiveAI resets it to -1.
        /// </summary>
        public int Min = 50;
        /// <summary>
        /// Ticks elapsed inside the running ability. Each Start call sets it to 0, and rising also
        /// clears it.
        /// </summary>
        public int Acting = 0;
        public bool Active = true;
        /// <summary>
        /// When true, Update always takes AggresiveAI, whatever the fear state or PlayerState. Only
        /// the Digger sets it.
        /// </summary>
        public bool Boss = false;
        /// <summary>
        /// Must match one of the cases in LoadBug. An unmatched value leaves Clips empty, and the
        /// constructor's StartClip(Clips[0]) then throws ArgumentOutOfRangeException.
        /// </summary>
        public string Type;
        /// <summary>
        /// Records whether Action was 0 when the tick began, before the AI changed it. The idle
        /// block at the end of Update needs both this and Action still being 0.
        /// </summary>
        bool Idling;
        /// <summary>
        /// Tells AggresiveAI whether to commit the chosen step this tick. It starts true for
        /// walkers and is cleared when the chosen neighbour holds -1 or an attack starts.
        /// </summary>
        bool Walk = false;
        bool Attacking = false;
        /// <summary>
        /// Set when a -1 neighbour lies exactly in the facing direction. It persists across ticks
        /// until an attack actually starts (which needs GlobalCooldown at 0) or DefensiveAI clears
        /// it.
        /// </summary>
        bool InRange = false;
        /// <summary>
        /// Width of Map, indexed as Map[x, y]. With MaxY it is used to keep neighbour reads inside
        /// the grid edges.
        /// </summary>
        int MaxX;
        int MaxY;
        /// <summary>
        /// Separate from GlobalCooldown. It gates only the Tant leap and the Ant2 heal in
        /// AggresiveAI, and it counts down once per grounded, living tick.
        /// </summary>
        int SpecialCooldown = 0;
        
        /// <summary>
        /// AggresiveAI ignores neighbour values at or above this threshold. Once any neighbour
        /// qualifies, it is raised to 150. DefensiveAI and the Digger only act on it when it is
        /// above 100.
        /// </summary>
        int Aggro;
        int IdleMoves;
        /// <summary>
        /// DefensiveAI steps only onto cells whose value is 0 or lies from 0 up to, but not
        /// including, this value.
        /// </summary>
        int Fear;
        /// <summary>
        /// 0 means calm. It becomes 1 when HP falls below Risk, rises by one on each defensive tick
        /// with PlayerState 0, and is set to 400 on an idle tick. At 400 or more the enemy is
        /// aggressive again. Rapid sets it to 300 after striking.
        /// </summary>
        int Scared;

        /// <summary>
        /// Ticks before another attack can start. It counts down only on grounded, living ticks
        /// without knockback.
        /// </summary>
        int GlobalCooldown = 0;

        /// <summary>
        /// World units per tick while gliding. At 0.25 a cell of 8 units takes 32 ticks; this
        /// default takes about 34.
        /// </summary>
        float Speed = 0.23529412f;
        /// <summary>
        /// Radians turned per tick. At 0.211, a quarter turn of about 1.571 needs seven rotating
        /// ticks, leaving about 0.094, which is within one step, so the eighth tick snaps to the
        /// target.
        /// </summary>
        float Turning = 211f / 1000f;
        /// <summary>
        /// Fraction of MaxHP under which fear starts. With 100 MaxHP and 0.22, fear starts at 21
        /// HP, since 0.21 &lt; 0.22.
        /// </summary>
        float Risk = 0.22f;
        /// <summary>
        /// Knockback ticks left. Each tick moves Position one unit, and every eighth tick also
        /// moves TilePosition a cell, so a value that is a multiple of 8 keeps the two aligned.
        /// </summary>
        public float Knocking = 0;
        public float Scale;
        
        public Model Model;
        /// <summary>
        /// One Damage value reused for every attack. Origin and Effect are set at construction,
        /// Angle follows the facing, and Amount and Position are rewritten just before each Add.
        /// </summary>
        Damage Dmg;
        /// <summary>
        /// Only indices 4 and 5 are played in this code: Tant, Leaper and Digger play Sound[4], and
        /// Mandi plays 4 and 5. The list must reach those indices for those types.
        /// </summary>
        public List<SoundEffect> Sound;
        
        Random Random;

        /// <summary>
        /// False for Dummy and Digger. AggresiveAI then never sets Walk, and DefensiveAI never
        /// moves TilePosition, so these stay on their starting cell unless knocked back.
        /// </summary>
        bool Walker = true;
        public SkinningData SkinningData;
        public AnimationPlayer Animate;
        public Vector3 Rotation;
        public Vector3 Position;
        /// <summary>
        /// Indexed by how this code plays them: 0 when idle and after an ability, 1 while walking,
        /// 2 on death, and 3 to 5 by the abilities. LoadBug decides which named clip sits at each
        /// index.
        /// </summary>
        List<AnimationClip> Clips;

        /// <summary>
        /// Position must be set before LoadBug, because the Digger case adds to its Z. LoadBug must
        /// fill Clips before the first StartClip.
        /// </summary>
        public Enemy(string type, int id, Model model, List<SoundEffect> sound, Vector2 position, int maxx, int maxy, int aggro, float scale)
        {
            Sound = sound;
            Type = type;
            Fear = 6;
            Scared = 0;
            Random = new Random();
            Scale = scale;
            IdleMoves = 2;
            Flying = 0;
            Aggro = aggro;
            ID = id;
            Dmg = new Damage();
            Dmg.Effect = 0;
            Dmg.Origin = ID;
            Dead = 0;
            MaxX = maxx;
            MaxY = maxy;
            TilePosition = position;
            PrevTilePosition = TilePosition;
            
            Position = new Vector3(TilePosition.X * Tile, TilePosition.Y * Tile, 0);
            Rotation = new Vector3(0, 0, 0);
            Model = model;
            
            // The skinned model must carry SkinningData in its Tag. Otherwise construction stops
            // here with InvalidOperationException.
            SkinningData = Model.Tag as SkinningData;
            if (SkinningData == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            Animate = new AnimationPlayer(SkinningData);
            Clips = new List<AnimationClip>();
            // Runs after Position is set, so the Digger's height offset is not overwritten.
            LoadBug();
            Animate.StartClip(Clips[0]);
        }

        /// <summary>
        /// Sets speed, turn rate, HP and the ordered clip list per type. Types that override Fear,
        /// Risk or Dmg.Effect change them here, after the constructor's defaults.
        /// </summary>
        void LoadBug()
        {
            switch (Type)
            {
                case "Ant1":
                    Turning = 211f / 1000f;
                    Speed = 0.25f;
                    MaxHP = 100;
                    HP = 100;
                    Clips.Add(SkinningData.AnimationClips["PoseLib"]);
                    Clips.Add(SkinningData.AnimationClips["walk"]);
                    Clips.Add(SkinningData.AnimationClips["ArmatureAction"]);
                    Clips.Add(SkinningData.AnimationClips["ability1"]);
                    Clips.Add(SkinningData.AnimationClips["ability2"]);
                    Clips.Add(SkinningData.AnimationClips["idle1"]);
                    break;

                case "Tant":
                    Turning = 111f / 1000f;
                    Speed = 0.25f;
                    MaxHP = 160;
                    HP = MaxHP;
                    Clips.Add(SkinningData.AnimationClips["PoseLib"]);
                    Clips.Add(SkinningData.AnimationClips["walk"]);
                    Clips.Add(SkinningData.AnimationClips["death"]);
                    Clips.Add(SkinningData.AnimationClips["attack"]);
                    Clips.Add(SkinningData.AnimationClips["jump"]);
                    Clips.Add(SkinningData.AnimationClips["attack2"]);
                    break;

                // Three copies of the same idle clip fill indices 0 to 2, so idle, walk and death
                // lookups all resolve. With Speed and Turning 0, no walking and no ability case,
                // it only takes damage.
                case "Dummy":
                    Walker = false;
                    Turning = 0 / 1000f;
                    Speed = 0;
                    MaxHP = 20000;
                    HP = MaxHP;
                    Clips.Add(SkinningData.AnimationClips["idle"]);
                    Clips.Add(SkinningData.AnimationClips["idle"]);
                    Clips.Add(SkinningData.AnimationClips["idle"]);
                    break;

                // A higher Risk of 0.3 means fear starts below 36 of its 120 HP. Fear 9 lets
                // DefensiveAI accept a wider range of cells. Index 5 feeds its heal ability.
                case "Ant2":
                    Turning = 211f / 1000f;
                    Speed = 0.28f;
                    Fear = 9;
                    Risk = 0.3f;
                    MaxHP = 120;
                    HP = MaxHP;
                    Clips.Add(SkinningData.AnimationClips["idle"]);
                    Clips.Add(SkinningData.AnimationClips["walk"]);
                    Clips.Add(SkinningData.AnimationClips["ArmatureAction"]);
                    Clips.Add(SkinningData.AnimationClips["ability1"]);
                    Clips.Add(SkinningData.AnimationClips["ability2"]);
                    Clips.Add(SkinningData.AnimationClips["heal"]);
                    break;

                // At 0.5 a cell takes 16 ticks. Update raises Speed to 0.8 while HP is under Risk,
                // and so does DefensiveAI on the second fear tick.
                case "Rapid":
                    Turning = 311f / 1000f;
                    Speed = 0.5f;
                    MaxHP = 100;
                    HP = MaxHP;
                    Clips.Add(SkinningData.AnimationClips["idle"]);
                    Clips.Add(SkinningData.AnimationClips["walk"]);
                    Clips.Add(SkinningData.AnimationClips["death"]);
                    Clips.Add(SkinningData.AnimationClips["attack"]);
                    break;

                case "Mandi":
                    Turning = 133f / 1000f;
                    Speed = 0.2f;
                    MaxHP = 100;
                    HP = MaxHP;
                    Clips.Add(SkinningData.AnimationClips["idle"]);
                    Clips.Add(SkinningData.AnimationClips["walk"]);
                    Clips.Add(SkinningData.AnimationClips["death"]);
                    Clips.Add(SkinningData.AnimationClips["bite"]);
                    break;

                // Index 4 is used by LeaperAbility2's repeated hits.
                case "Leaper":
                    Turning = 211f / 1000f;
                    Speed = 0.26666668f;
                    MaxHP = 100;
                    HP = 100;
                    Clips.Add(SkinningData.AnimationClips["idle"]);
                    Clips.Add(SkinningData.AnimationClips["walk"]);
                    Clips.Add(SkinningData.AnimationClips["death"]);
                    Clips.Add(SkinningData.AnimationClips["attack"]);
                    Clips.Add(SkinningData.AnimationClips["frenzy"]);
                    break;

                // A stationary boss. Risk 0 means the fear check can never pass, and Boss forces
                // AggresiveAI. Its three abilities use indices 3 to 5.
                case "Digger":
                    Risk = 0f;
                    Dmg.Effect = 10;
                    Walker = false;
                    Boss = true;
                    Turning = 0 / 1000f;
                    Speed = 0;
                    // Starts 4 units up. The falling step lowers Z one unit per tick, so the AI
                    // first runs on the fifth tick.
                    Position.Z += 4f;
                    MaxHP = 1200;
                    HP = MaxHP;
                    Clips.Add(SkinningData.AnimationClips["idle"]);
                    Clips.Add(SkinningData.AnimationClips["idle"]);
                    Clips.Add(SkinningData.AnimationClips["death"]);
                    Clips.Add(SkinningData.AnimationClips["center"]);
                    Clips.Add(SkinningData.AnimationClips["left"]);
                    Clips.Add(SkinningData.AnimationClips["right"]);
                    break;
            }
        }

        /// <summary>
        /// Advances the enemy by one tick. As used here, PlayerState 3 forces aggression, 1 forces
        /// caution for non-bosses, and 0 lets fear keep counting. Smoke is only dereferenced when a
        /// Digger ability reaches its hit tick, so it must be non-null for Diggers.
        /// </summary>
        public void Update(GameTime gameTime, int[,] Map, List<Damage> Damage, int PlayerState, ParticleSystem Smoke = null)
        {
            // Animation stops once Dead reaches 38, leaving the death clip held after about 37
            // grounded ticks.
            if (Dead < 38)
                Animate.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
            // A move that finishes during this tick sets Action to 0 but leaves Idling false, so
            // the idle clip waits until the next tick.
            if (Action == 0)
                Idling = true;
            else
                Idling = false;

            // Scaring enemies
            if (((float)HP / (float)MaxHP) < (Risk))
            {
                // Only a calm enemy is moved to 1, so a fear count already running, such as 300 or
                // 400, is not reset.
                if(Scared == 0)
                    Scared = 1;
                // Runs on every tick under Risk, so Rapid keeps the higher speed however the fear
                // state changes later.
                if (Type == "Rapid")
                    Speed = 0.8f;
            }

            // Knockback
            if (Knocking > 0)
            {
                // Knockback cancels any running ability (11 to 13) but keeps a move in progress,
                // which resumes once the AI runs again.
                if (Action > 4)
                    Action = 0;
                // With Knocking 16, tick 16 steps a cell and moves Position 1, ticks 15 to 9 move
                // Position 7, tick 8 steps again, and ticks 7 to 1 move 7. That makes 16 units and
                // two cells.
                if (Knocking % 8 == 0)
                {
                    switch (Direction)
                    {
                        case 1:
                            // A negative cell ahead stops the knockback at once, without moving
                            // Position on this tick.
                            if (Map[(int)TilePosition.X, (int)TilePosition.Y + 1] < 0)
                            {
                                Knocking = 0;
                                break;
                            }
                            TilePosition.Y += 1;
                            Position.Y += 1;
                            break;
                        case 2:
                            if (Map[(int)TilePosition.X + 1, (int)TilePosition.Y] < 0)
                            {
                                Knocking = 0;
                                break;
                            }
                            TilePosition.X += 1;
                            Position.X += 1;
                            break;
                        case 3:
                            if (Map[(int)TilePosition.X, (int)TilePosition.Y - 1] < 0)
                            {
                                Knocking = 0;
                                break;
                            }
                            TilePosition.Y -= 1;
                            Position.Y -= 1;
                            break;
                        case 4:
                            if (Map[(int)TilePosition.X - 1, (int)TilePosition.Y] < 0)
                            {
                                Knocking = 0;
                                break;
                            }
                            TilePosition.X -= 1;
                            Position.X -= 1;
                            break;
                    }
                }
                else
                {
                    // Ticks between cell steps slide Position only. After eight ticks Position has
                    // covered the cell that TilePosition moved on the step tick.
                    switch (Direction)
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
                // Skipped after a blocked step, which already set the counter to 0.
                if(Knocking != 0)
                    Knocking--;
            }

            // AI
            if (Position.Z == 0 && Flying == 0 && Knocking == 0)
            {
                // Reached only when grounded, not rising and not knocked back, so cooldowns, AI,
                // gliding and the death count all pause while airborne or knocked.
                if (HP > 0)
                {
                    if (GlobalCooldown > 0)
                        GlobalCooldown--;
                    if (SpecialCooldown > 0)
                        SpecialCooldown--;

                    // Any real neighbour value is below this start value, so the first qualifying
                    // neighbour in AggresiveAI is always accepted.
                    Min = 9999999;
                    int px = (int)TilePosition.X;
                    int py = (int)TilePosition.Y;
                    Attacking = false;
                    // Non-walkers leave Walk as it was. It starts false and no other code sets it
                    // true for them, so they never commit a step.
                    if (Walker)
                        Walk = true;

                    // Aggressive when PlayerState is 3, when the Boss flag is set, or when calm
                    // (0) or recovered (400 or more) and PlayerState is not 1. For example, Scared
                    // 150 with PlayerState 0 is cautious; Scared 0 with PlayerState 1 is cautious
                    // for non-bosses.
                    if ((PlayerState == 3 || ((Scared >= 400 || Scared == 0) && PlayerState != 1)) || Boss)
                        AggresiveAI(Map, px, py, PlayerState, Damage);
                    else // Cautious AI
                    {
                        // The count rises before DefensiveAI runs. A newly scared enemy at 1
                        // therefore reaches 2 on its first cautious tick, which triggers
                        // DefensiveAI's one-time type tweaks.
                        if(PlayerState == 0)
                            Scared++;
                        
                        DefensiveAI(Map, px, py);
                    }
                    
                    //Action codes
                    // 1 Turn UP
                    // 2 Turn LEFT           
                    // 3 Turn DOWN
                    // 4 Turn RIGHT
                    // 11 - 13 Ability

                    switch (Action)
                    {
                        // Each move case first turns by Turning times Way until within one step of
                        // the target angle. It then snaps, records the facing in Dmg.Angle, and
                        // glides one Speed per tick.
                        case 1:
                            if (Math.Abs(Rotation.Z - (float)Math.PI) > Turning)
                                Rotation += new Vector3(0, 0, Turning * Way);
                            else
                            {
                                Dmg.Angle = 1;
                                Rotation.Z = (float)Math.PI;
                                // Overshooting by less than one Speed on the last step is
                                // corrected on the next tick by the snap below.
                                if (Position.Y < TilePosition.Y * Tile)
                                    Position += new Vector3(0, Speed, 0);
                                else
                                {
                                    // Snapping to the exact cell and freeing Action lets the next
                                    // AI pass choose again from an aligned position.
                                    Position.Y = TilePosition.Y * Tile;
                                    Action = 0;
                                }
                            }
                            break;
                        case 2:
                            if (Math.Abs(Rotation.Z - (float)Math.PI / 2) > Turning)
                                Rotation.Z += Turning * Way;
                            else
                            {
                                Dmg.Angle = 2;
                                Rotation.Z = (float)Math.PI / 2;
                                if (Position.X < TilePosition.X * Tile)
                                    Position.X += Speed;
                                else
                                {
                                    Position.X = TilePosition.X * Tile;
                                    Action = 0;
                                }
                            }
                            break;
                        case 3:
                            // The target 0 is at the wrap point, so turning continues while the
                            // angle lies strictly between Turning and 2π minus Turning, from
                            // either side.
                            if (Rotation.Z > Turning && Rotation.Z < 2 * (float)Math.PI - Turning)
                                Rotation += new Vector3(0, 0, Turning * Way);
                            else
                            {
                                Dmg.Angle = 3;
                                Rotation.Z = 0;
                                if (Position.Y > TilePosition.Y * Tile)
                                    Position -= new Vector3(0, Speed, 0);
                                else
                                {
                                    Position.Y = TilePosition.Y * Tile;
                                    Action = 0;
                                }
                            }
                            break;
                        case 4:
                            if (Math.Abs(Rotation.Z - (float)Math.PI * 3 / 2) > Turning)
                                Rotation.Z += Turning * Way;
                            else
                            {
                                Dmg.Angle = 4;
                                Rotation.Z = (float)Math.PI * 3 / 2;
                                if (Position.X > TilePosition.X * Tile)
                                    Position.X -= Speed;
                                else
                                {
                                    Position.X = TilePosition.X * Tile;
                                    Action = 0;
                                }
                            }
                            break;
                        // Advances the running ability by one tick (Start false). Types without a
                        // case here leave Action unchanged.
                        case 11:
                            switch (Type)
                            {
                                case "Ant1":
                                    Ant1Ability1(Damage);
                                    break;
                                case "Ant2":
                                    Ant2Ability1(Damage);
                                    break;
                                case "Tant":
                                    TantAbility1(Damage);
                                    break;
                                case "Rapid":
                                    RapidAbility1(Damage);
                                    break;
                                case "Mandi":
                                    MandiAbility1(Damage);
                                    break;
                                case "Leaper":
                                    LeaperAbility1(Damage);
                                    break;
                                case "Digger":
                                    DiggerAbility1(Damage, false, Smoke);
                                    break;
                            }
                            break;
                        // Tant's leap needs Map and the cell coordinates, so it is the only
                        // ability given them.
                        case 12:
                            switch (Type)
                            {
                                case "Ant1":
                                    Ant1Ability2(Damage);
                                    break;
                                case "Ant2":
                                    Ant2Ability2(Damage);
                                    break;
                                case "Tant":
                                    TantAbility2(Damage, Map, px, py);
                                    break;
                                case "Leaper":
                                    LeaperAbility2(Damage);
                                    break;
                                case "Digger":
                                    DiggerAbility2(Damage, false, Smoke);
                                    break;
                            }
                            break;
                        case 13:
                            switch (Type)
                            {
                                case "Ant2":
                                    Ant2Ability3(Damage);
                                    break;
                                case "Tant":
                                    TantAbility3(Damage);
                                    break;
                                case "Digger":
                                    DiggerAbility3(Damage, false, Smoke);
                                    break;
                            }
                            break;
                    }
                    // Keeps Rotation.Z within 0 to 2π. The AI's range checks and the abilities'
                    // exact facing comparisons assume this range.
                    if (Rotation.Z > (float)Math.PI * 2)
                        Rotation.Z -= (float)Math.PI * 2;
                    if (Rotation.Z < 0)
                        Rotation.Z = (float)Math.PI * 2 + Rotation.Z;

                }
                else if (Dead == 0)
                {
                    // Starts the death clip once. Later grounded ticks only raise Dead.
                    Animate.StartClip(Clips[2]);
                    Dead = 1;
                }
                else
                    Dead++;
            }
            else if(Position.Z < 0)
            {
                // Recovers from a negative height by grounding the enemy and cancelling any rise.
                Flying = 0;
                Position.Z = 0;
            }

            // Falling
            if (Flying == 0 && Position.Z != 0)
            {
                // Descends one unit per tick and clamps at 0, so grounding happens on the tick Z
                // reaches 0.
                Position.Z--;
                if (Position.Z < 0)
                    Position.Z = 0;
            }
            else if (Flying > 0)
            {
                // Rising cancels any running ability and clears its tick count.
                Acting = 0;
                if (Action > 4)
                    Action = 0;
                Position.Z++;
                Flying--;
            }

            // Idling
            if (Idling == true && Action == 0 && Dead == 0)
            {
                // A scared Ant2 that has been aggroed heals instead of idling. The heal's Start
                // sets Scared to 0, so the next check does not move it to 400.
                if (Scared > 0 && Aggro > 100 && Type == "Ant2")
                    Ant2Ability3(Damage, true);
                else
                    Animate.StartClip(Clips[0]);
                // An idle tick ends the fear phase. Scared 400 passes the aggression test on the
                // next tick.
                if(Scared > 0)
                    Scared = 400;
            }

            // Clamp HP
            if (HP > MaxHP)
                HP = MaxHP;
        }

        /// <summary>
        /// Runs only when Update picks aggression. It may trigger a special, then chooses the
        /// lowest qualifying neighbour, then either starts an attack or commits a step toward that
        /// neighbour.
        /// </summary>
        void AggresiveAI(int[,] Map, int px, int py, int PlayerState, List<Damage> Damage)
        {
            // Specials are checked before moving. If one starts, Action is no longer 0 and the
            // neighbour search below is skipped for this tick.
            if (Action == 0 && SpecialCooldown == 0)
            {
                switch (Type)
                {
                    case "Ant2":
                        // Heals only at exactly 400, the value the idle block writes.
                        if (Scared == 400)
                        {
                            Ant2Ability3(Damage, true);
                        }
                        break;
                    case "Tant":
                        // Leaps forward along the current facing when the next cell holds 1 and
                        // the one after holds -1. Facing +X from (3,5) with Map[4,5] = 1 and
                        // Map[5,5] = -1, the leap lands on (4,5), next to the -1 cell.
                        switch (Dmg.Angle)
                        {
                            case 1:
                                if (py + 2 < MaxY && Map[px, py + 2] == -1 && Map[px, py + 1] == 1)
                                    TantAbility2(Damage, Map, px, py, true);
                                break;
                            case 2:
                                if (px + 2 < MaxX && Map[px + 2, py] == -1 && Map[px + 1, py] == 1)
                                    TantAbility2(Damage, Map, px, py, true);
                                break;
                            case 3:
                                // Requires py of at least 3 when looking two cells down the grid.
                                if (py > 2 && Map[px, py - 2] == -1 && Map[px, py - 1] == 1)
                                    TantAbility2(Damage, Map, px, py, true);
                                break;
                            case 4:
                                if (px > 2 && Map[px - 2, py] == -1 && Map[px - 1, py] == 1)
                                    TantAbility2(Damage, Map, px, py, true);
                                break;
                        }
                        break;
                }
            }
            // Neighbours are checked in the order +X, -X, +Y, -Y. A later one replaces the choice
            // only if its value is strictly smaller, so ties keep the earlier one.
            if (Action == 0)
            {
                if (px != MaxX - 1)
                {
                    // A neighbour qualifies when its value is below Aggro, at least -1 and not 0.
                    // With +X 5, -X 4, +Y 4 and -Y -1, the choice moves to -X, keeps -X over the
                    // tied +Y, and ends on -Y with Action 3.
                    if (Map[px + 1, py] < Aggro && Map[px + 1, py] > -2 && Map[px + 1, py] != 0)
                    {
                        // A -1 neighbour is treated as a target, not as a place to walk into. It
                        // is in range only if the enemy already faces it exactly, which the
                        // snapping in Update makes possible.
                        if (Map[px + 1, py] == -1)
                        {
                            Walk = false;
                            if (Rotation.Z == (float)Math.PI / 2)
                                InRange = true;
                        }
                        Min = Map[px + 1, py];
                        // Facing between π/2 and 3π/2, turning down toward π/2 is shorter.
                        // Otherwise counting up, wrapping through 2π, is shorter.
                        if ((float)Math.PI / 2 < Rotation.Z && Rotation.Z < 3 * (float)Math.PI / 2)
                            Way = -1;
                        else
                            Way = 1;
                        // Once engaged, the threshold rises to 150, so cells up to 149 qualify
                        // from then on.
                        Aggro = 150;
                        Dmg.Angle = 2;
                        Action = 2;
                    }
                }
                if (px != 0)
                {
                    if (Map[px - 1, py] < Aggro && (Map[px - 1, py] > -2 && Map[px - 1, py] != 0 && Min > Map[px - 1, py]))
                    {
                        if (Map[px - 1, py] == -1)
                        {
                            Walk = false;
                            if (Rotation.Z == 3 * (float)Math.PI / 2)
                                InRange = true;
                        }
                        Min = Map[px - 1, py];
                        // The target 3π/2 reverses the rule used for +X: up from inside the range,
                        // down and wrapping below 0 from outside it.
                        if ((float)Math.PI / 2 < Rotation.Z && Rotation.Z < 3 * (float)Math.PI / 2)
                            Way = 1;
                        else
                            Way = -1;
                        Aggro = 150;
                        Action = 4;
                        Dmg.Angle = 4;
                    }
                }
                if (py != MaxY - 1)
                {
                    if (Map[px, py + 1] < Aggro && Map[px, py + 1] > -2 && Map[px, py + 1] != 0 && Min > Map[px, py + 1])
                    {
                        if (Map[px, py + 1] == -1)
                        {
                            Walk = false;
                            if (Rotation.Z == (float)(Math.PI))
                                InRange = true;
                        }
                        Min = Map[px, py + 1];
                        // For the π target, angles below π turn up and angles above π turn down.
                        if (Rotation.Z < (float)Math.PI)
                            Way = 1;
                        else
                            Way = -1;
                        Aggro = 150;
                        Action = 1;
                        Dmg.Angle = 1;
                    }
                }
                if (py != 0)
                {
                    if (Map[px, py - 1] < Aggro && Map[px, py - 1] > -2 && Map[px, py - 1] != 0 && Min > Map[px, py - 1])
                    {
                        if (Map[px, py - 1] == -1)
                        {
                            Walk = false;
                            if (Rotation.Z == 0)
                                InRange = true;
                        }
                        Min = Map[px, py - 1];
                        // The target 0 is reached by going down from below π and up through 2π
                        // from above it.
                        if (Rotation.Z < (float)Math.PI)
                            Way = -1;
                        else
                            Way = 1;
                        Aggro = 150;
                        Action = 3;
                        Dmg.Angle = 3;
                    }
                }
                PrevTilePosition = TilePosition;
                // A Digger that is aggroed never moves. It drops any move choice and treats itself
                // as in range on every pass, so it attacks whenever GlobalCooldown is 0.
                if (Type == "Digger" && Aggro > 100)
                {
                    if (Action < 5)
                        Action = 0;
                    InRange = true;
                }
                // If the cooldown has not expired, InRange stays set and is retried on the next
                // pass.
                if (InRange && GlobalCooldown == 0)
                {
                    InRange = false;
                    Acting = 0;
                    // Starting an attack cancels this tick's step. The ability's Start call then
                    // replaces Action, and Update's switch runs the attack's first tick in the
                    // same Update.
                    Walk = false;

                    switch (Type)
                    {
                        case "Ant1":
                            // Random.Next(10) gives 0 to 9, so values 0 to 6 give a 70% chance of
                            // the first ability and the rest 30% for the second.
                            int x = Random.Next(10);
                            if (x < 7)
                                Ant1Ability1(Damage, true);
                            else
                                Ant1Ability2(Damage, true);
                            break;
                        case "Ant2":
                            x = Random.Next(10);
                            if (x < 7)
                                Ant2Ability1(Damage, true);
                            else
                                Ant2Ability2(Damage, true);
                            break;
                        case "Tant":
                            // Values 0 to 5 give 60% for the first ability and 40% for the third.
                            x = Random.Next(10);
                            if (x < 6)
                                TantAbility1(Damage, true);
                            else
                                TantAbility3(Damage, true);
                            break;
                        case "Rapid":
                            RapidAbility1(Damage, true);
                            break;
                        case "Mandi":
                            MandiAbility1(Damage, true);
                            break;
                        case "Leaper":
                            x = Random.Next(10);
                            if (x < 6)
                                LeaperAbility1(Damage, true);
                            else
                                LeaperAbility2(Damage, true);
                            break;
                        case "Digger":
                            // Random.Next(1, 5) gives 1 to 4. The first -1 cell found below, to
                            // the right or to the left picks the ability whose hit cells cover
                            // that side, with a 75% favoured choice and a 25% other one.
                            x = Random.Next(1, 5);
                            if (Map[px, py - 1] == -1)
                            {
                                if (x == 1)
                                    DiggerAbility2(Damage, true);
                                else
                                    DiggerAbility1(Damage, true);
                            }
                            else if (Map[px + 1, py] == -1)
                            {
                                if(x == 1)
                                    DiggerAbility3(Damage, true);
                                else
                                    DiggerAbility2(Damage, true);
                            }
                            else if (Map[px - 1, py] == -1)
                            {
                                if (x == 1)
                                    DiggerAbility2(Damage, true);
                                else
                                    DiggerAbility3(Damage, true);
                            }
                            else
                            {
                                // With no adjacent -1 cell, values 1 and 4 give the first ability
                                // a 50% share, and 2 and 3 each give 25%.
                                switch (x)
                                {
                                    case 1:
                                        DiggerAbility1(Damage, true);
                                        break;
                                    case 4:
                                        DiggerAbility1(Damage, true);
                                        break;
                                    case 2:
                                        DiggerAbility2(Damage, true);
                                        break;
                                    case 3:
                                        DiggerAbility3(Damage, true);
                                        break;
                                }
                            }
                            break;
                    }
                }
                // Commits the step by moving TilePosition now. Update's move case then turns and
                // glides Position to match over the following ticks.
                if (Walk)
                {
                    // Restarting only when another clip is playing avoids resetting the walk cycle
                    // on each step.
                    if (!Animate.CurrentClip.Equals(Clips[1]))
                        Animate.StartClip(Clips[1]);
                    switch (Action)
                    {
                        case 1:
                            TilePosition.Y += 1;
                            break;
                        case 2:
                            TilePosition.X += 1;
                            break;
                        case 3:
                            TilePosition.Y -= 1;
                            break;
                        case 4:
                            TilePosition.X -= 1;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Used when Update picks caution. It looks for the highest-valued neighbour below Fear, or
        /// any 0 cell, and steps there only when walking is allowed and Aggro is above 100.
        /// </summary>
        void DefensiveAI(int[,] Map, int px, int py)
        {
            // Scared is 2 only on the first cautious tick after fear starts, so these changes
            // apply once. Ant2 gets its heal available again, and Rapid speeds up.
            if(Scared == 2)
            {
                switch (Type)
                {
                    case "Ant2":
                        SpecialCooldown = 0;
                        break;
                    case "Rapid":
                        Speed = 0.8f;
                        break;
                }
            }

            // Drops any pending attack, so a cautious enemy never starts one from here.
            InRange = false;
            // -1 lets any value from 0 up to Fear qualify for the first candidate.
            Min = -1;
            if (Action == 0)
            {
                if (px != MaxX - 1)
                {
                    // With Fear 6 and neighbours +X 3, -X 5, +Y 0 and -Y 4, the choice goes to +X,
                    // then -X, then +Y with value 0. -Y is then skipped, leaving Action 1.
                    if (Map[px + 1, py] >= 0 && (Map[px + 1, py] < Fear || Map[px + 1, py] == 0))
                    {
                        Min = Map[px + 1, py];
                        if ((float)Math.PI / 2 < Rotation.Z && Rotation.Z < 3 * (float)Math.PI / 2)
                            Way = -1;
                        else
                            Way = 1;
                        Action = 2;                
                    }
                }
                // Once a 0 cell is chosen, Min is 0 and all later neighbours are skipped.
                if (px != 0 && Min != 0)
                {
                    if (Map[px - 1, py] >= 0 && ((Min < Map[px - 1, py] && Fear > Map[px - 1, py]) || Map[px - 1, py] == 0))
                    {
                        Min = Map[px - 1, py];
                        if ((float)Math.PI / 2 < Rotation.Z && Rotation.Z < 3 * (float)Math.PI / 2)
                            Way = 1;
                        else
                            Way = -1;
                        Action = 4;
                    }
                }
                if (py != MaxY - 1 && Min != 0)
                {
                    if (Map[px, py + 1] >= 0 && ((Min < Map[px, py + 1] && Fear > Map[px, py + 1]) || Map[px, py + 1] == 0))
                    {
                        Min = Map[px, py + 1];
                        if (Rotation.Z < (float)Math.PI)
                            Way = 1;
                        else
                            Way = -1;
                        Action = 1;
                    }
                }
                if (py != 0 && Min != 0)
                {
                    if (Map[px, py - 1] >= 0 && ((Min < Map[px, py - 1] && Fear > Map[px, py - 1]) || Map[px, py - 1] == 0))
                    {
                        Min = Map[px, py - 1];
                        if (Rotation.Z < (float)Math.PI)
                            Way = -1;
                        else
                            Way = 1;
                        Action = 3;
                    }
                }
                PrevTilePosition = TilePosition;
                // Played even when no neighbour qualified. In that case the idle block at the end
                // of Update switches back to clip 0.
                if (!Animate.CurrentClip.Equals(Clips[1]))
                    Animate.StartClip(Clips[1]);
                // Without this step, the chosen Action only turns the enemy in place. Position
                // already matches TilePosition, so the glide ends as soon as the turn finishes.
                if (Walker && Aggro > 100)
                {
                    switch (Action)
                    {
                        case 1:
                            TilePosition.Y += 1;
                            break;
                        case 2:
                            TilePosition.X += 1;
                            break;
                        case 3:
                            TilePosition.Y -= 1;
                            break;
                        case 4:
                            TilePosition.X -= 1;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// All abilities share one pattern. Start sets the cooldown, Action and clip. Each later
        /// call raises Acting, adds Dmg on its hit tick and frees Action on its end tick. Here: 5
        /// damage at tick 8, ending at tick 25.
        /// </summary>
        void Ant1Ability1(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                // The 55-tick cooldown outlasts the 25-tick ability, so about 30 ticks pass after
                // it ends before another attack.
                GlobalCooldown = 55;
                Acting = 0;
                Action = 11;
                Animate.StartClip(Clips[3]);
            }
            else
            {
                Acting++;
                if (Acting == 8)
                {
                    Dmg.Amount = 5;
                    Dmg.Position = TilePosition;
                    
                    // Targets the cell in front, read from the exact snapped angle: 0 faces -Y, π
                    // faces +Y, π/2 faces +X, and anything else is taken as -X.
                    if (Rotation.Z == 00f) { Dmg.Position.Y -= 1; }
                    else if (Rotation.Z == (float)Math.PI) { Dmg.Position.Y += 1; }
                    else if (Rotation.Z == (float)Math.PI / 2) { Dmg.Position.X += 1; }
                    else { Dmg.Position.X -= 1; }

                    Damage.Add(Dmg);
                }
                else if (Acting == 25)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// A slower strike: 13 damage at tick 60, ending at tick 130. The 60-tick cooldown has
        /// already run out by then.
        /// </summary>
        void Ant1Ability2(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                GlobalCooldown = 60;
                Acting = 0;
                Action = 12;
                Animate.StartClip(Clips[4]);
            }
            else
            {
                Acting++;
                if (Acting == 60)
                {
                    Dmg.Amount = 13;
                    Dmg.Position = TilePosition;

                    if (Rotation.Z == 00f) { Dmg.Position.Y -= 1; }
                    else if (Rotation.Z == (float)Math.PI) { Dmg.Position.Y += 1; }
                    else if (Rotation.Z == (float)Math.PI / 2) { Dmg.Position.X += 1; }
                    else { Dmg.Position.X -= 1; }

                    Damage.Add(Dmg);
                }
                else if (Acting == 130)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// Same timing as Ant1Ability1, with 9 damage at tick 8.
        /// </summary>
        void Ant2Ability1(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                GlobalCooldown = 55;
                Acting = 0;
                Action = 11;
                Animate.StartClip(Clips[3]);
            }
            else
            {
                Acting++;
                if (Acting == 8)
                {
                    Dmg.Amount = 9;
                    Dmg.Position = TilePosition;

                    if (Rotation.Z == 00f) { Dmg.Position.Y -= 1; }
                    else if (Rotation.Z == (float)Math.PI) { Dmg.Position.Y += 1; }
                    else if (Rotation.Z == (float)Math.PI / 2) { Dmg.Position.X += 1; }
                    else { Dmg.Position.X -= 1; }

                    Damage.Add(Dmg);
                }
                else if (Acting == 25)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// Same timing as Ant1Ability2, with 25 damage at tick 60.
        /// </summary>
        void Ant2Ability2(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                GlobalCooldown = 60;
                Acting = 0;
                Action = 12;
                Animate.StartClip(Clips[4]);
            }
            else
            {
                Acting++;
                if (Acting == 60)
                {
                    Dmg.Amount = 25;
                    Dmg.Position = TilePosition;

                    if (Rotation.Z == 00f) { Dmg.Position.Y -= 1; }
                    else if (Rotation.Z == (float)Math.PI) { Dmg.Position.Y += 1; }
                    else if (Rotation.Z == (float)Math.PI / 2) { Dmg.Position.X += 1; }
                    else { Dmg.Position.X -= 1; }

                    Damage.Add(Dmg);
                }
                else if (Acting == 130)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// A heal over time on its own cell. Start fixes a negative Amount and the position once,
        /// clears fear and blocks another heal for 1200 ticks.
        /// </summary>
        void Ant2Ability3(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                Scared = 0;
                SpecialCooldown = 1200;
                Acting = 0;
                Action = 13;
                Animate.StartClip(Clips[5]);
                Dmg.Amount = -7;
                Dmg.Position = TilePosition;
            }
            else
            {
                Acting++;
                // Pulses at ticks 24, 48 and so on up to 288: twelve adds of -7, 84 in total. Tick
                // 300 is not a multiple of 24, so the end branch is reachable.
                if (Acting % 24 == 0)
                {
                    Damage.Add(Dmg);
                }
                else if (Acting == 300)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// 4 damage at tick 35, ending at tick 60, which matches its cooldown.
        /// </summary>
        void TantAbility1(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                GlobalCooldown = 60;
                Acting = 0;
                Action = 11;
                Animate.StartClip(Clips[3]);
            }
            else
            {
                Acting++;
                if (Acting == 35)
                {
                    Dmg.Amount = 4;
                    Dmg.Position = TilePosition;

                    if (Rotation.Z == 00f) { Dmg.Position.Y -= 1; }
                    else if (Rotation.Z == (float)Math.PI) { Dmg.Position.Y += 1; }
                    else if (Rotation.Z == (float)Math.PI / 2) { Dmg.Position.X += 1; }
                    else { Dmg.Position.X -= 1; }

                    Damage.Add(Dmg);
                }
                else if (Acting == 60)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// A forward leap. Start moves TilePosition one cell along Dmg.Angle at once. Each tick
        /// then slides Position half a unit, and after 16 ticks, 8 units or one cell, it strikes
        /// and ends.
        /// </summary>
        void TantAbility2(List<Damage> Damage, int[,] Map, int px, int py, bool Start = false)
        {
            if (Start)
            {
                SpecialCooldown = 300;
                Sound[4].Play();
                Acting = 0;
                Action = 12;
                Animate.StartClip(Clips[5]);

                // Uses Dmg.Angle, the facing recorded by the last move or neighbour choice, rather
                // than Rotation.Z.
                switch (Dmg.Angle)
                {
                    case 1:
                        TilePosition.Y += 1;
                        break;
                    case 2:
                        TilePosition.X += 1;
                        break;
                    case 3:
                        TilePosition.Y -= 1;
                        break;
                    case 4:
                        TilePosition.X -= 1;
                        break;
                }
            }
            else
            {
                Acting++;

                switch (Dmg.Angle)
                {
                    case 1:
                        Position.Y += 0.5f;
                        break;
                    case 2:
                        Position.X += 0.5f;
                        break;
                    case 3:
                        Position.Y -= 0.5f;
                        break;
                    case 4:
                        Position.X -= 0.5f;
                        break;
                }
                // At tick 16 Position has reached the new cell, and the blow lands on the next
                // cell along the facing.
                if (Acting == 16)
                {
                    // Ranged is turned back off right after the Add, so later attacks from this
                    // enemy do not carry it.
                    Dmg.Ranged = true;
                    Dmg.Amount = 15;
                    Dmg.Position = TilePosition;

                    if (Rotation.Z == 00f) { Dmg.Position.Y -= 1; }
                    else if (Rotation.Z == (float)Math.PI) { Dmg.Position.Y += 1; }
                    else if (Rotation.Z == (float)Math.PI / 2) { Dmg.Position.X += 1; }
                    else { Dmg.Position.X -= 1; }

                    Damage.Add(Dmg);
                    Dmg.Ranged = false;

                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// 6 damage at tick 52, ending at tick 90. It shares clip index 5 with the leap.
        /// </summary>
        void TantAbility3(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                GlobalCooldown = 60;
                Acting = 0;
                Action = 13;
                Animate.StartClip(Clips[5]);
            }
            else
            {
                Acting++;
                if (Acting == 52)
                {
                    Dmg.Amount = 6;
                    Dmg.Position = TilePosition;

                    if (Rotation.Z == 00f) { Dmg.Position.Y -= 1; }
                    else if (Rotation.Z == (float)Math.PI) { Dmg.Position.Y += 1; }
                    else if (Rotation.Z == (float)Math.PI / 2) { Dmg.Position.X += 1; }
                    else { Dmg.Position.X -= 1; }

                    Damage.Add(Dmg);
                }
                else if (Acting == 90)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// 9 damage at tick 12, ending at tick 30.
        /// </summary>
        void RapidAbility1(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                GlobalCooldown = 55;
                Acting = 0;
                Action = 11;
                Animate.StartClip(Clips[3]);
            }
            else
            {
                Acting++;
                if (Acting == 12)
                {
                    Dmg.Amount = 9;
                    Dmg.Position = TilePosition;

                    if (Rotation.Z == 00f) { Dmg.Position.Y -= 1; }
                    else if (Rotation.Z == (float)Math.PI) { Dmg.Position.Y += 1; }
                    else if (Rotation.Z == (float)Math.PI / 2) { Dmg.Position.X += 1; }
                    else { Dmg.Position.X -= 1; }

                    Damage.Add(Dmg);
                }
                else if (Acting == 30)
                {
                    // Ending sets fear to 300. Unless PlayerState is 3, the next ticks are
                    // cautious until the count reaches 400 or an idle tick sets it there.
                    Scared = 300;
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// Two sounds lead into the bite: one at tick 45 and a second with 22 damage at tick 55.
        /// The ability ends at tick 150, and the 160-tick cooldown keeps it from repeating at once.
        /// </summary>
        void MandiAbility1(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                GlobalCooldown = 160;
                Acting = 0;
                Action = 11;
                Animate.StartClip(Clips[3]);
            }
            else
            {
                Acting++;
                if (Acting == 45)
                    Sound[4].Play();
                else if (Acting == 55)
                {
                    Sound[5].Play();
                    Dmg.Amount = 22;
                    Dmg.Position = TilePosition;

                    if (Rotation.Z == 00f) { Dmg.Position.Y -= 1; }
                    else if (Rotation.Z == (float)Math.PI) { Dmg.Position.Y += 1; }
                    else if (Rotation.Z == (float)Math.PI / 2) { Dmg.Position.X += 1; }
                    else { Dmg.Position.X -= 1; }

                    Damage.Add(Dmg);
                }
                else if (Acting == 150)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// 7 damage at tick 23, ending at tick 40.
        /// </summary>
        void LeaperAbility1(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                GlobalCooldown = 80;
                Acting = 0;
                Action = 11;
                Animate.StartClip(Clips[3]);
            }
            else
            {
                Acting++;
                if (Acting == 23)
                {
                    Dmg.Amount = 7;
                    Dmg.Position = TilePosition;

                    if (Rotation.Z == 00f) { Dmg.Position.Y -= 1; }
                    else if (Rotation.Z == (float)Math.PI) { Dmg.Position.Y += 1; }
                    else if (Rotation.Z == (float)Math.PI / 2) { Dmg.Position.X += 1; }
                    else { Dmg.Position.X -= 1; }

                    Damage.Add(Dmg);
                }
                else if (Acting == 40)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// The target cell and Amount are fixed at Start, so the repeated hits land on the same
        /// cell whatever happens afterwards.
        /// </summary>
        void LeaperAbility2(List<Damage> Damage, bool Start = false)
        {
            if (Start)
            {
                GlobalCooldown = 80;
                Acting = 0;
                Action = 12;
                Animate.StartClip(Clips[4]);

                Dmg.Position = TilePosition;

                if (Rotation.Z == 00f) { Dmg.Position.Y -= 1; }
                else if (Rotation.Z == (float)Math.PI) { Dmg.Position.Y += 1; }
                else if (Rotation.Z == (float)Math.PI / 2) { Dmg.Position.X += 1; }
                else { Dmg.Position.X -= 1; }

                Dmg.Amount = 4;
            }
            else
            {
                Acting++;
                // Hits on ticks 30, 40 and so on to 130: eleven hits of 4 each with a sound, then
                // the end at tick 140.
                if ((Acting >= 25 && Acting <= 130) && Acting % 10 == 0)
                {
                    Sound[4].Play();
                    Damage.Add(Dmg);
                }
                else if (Acting == 140)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// Hits the two cells below the Digger on the grid, at -1 and -2 in Y, for 34 each. A
        /// cooldown of 0 means the next attack can start as soon as this one ends.
        /// </summary>
        void DiggerAbility1(List<Damage> Damage, bool Start = false, ParticleSystem Smoke = null)
        {
            if (Start)
            {
                GlobalCooldown = 0;
                Acting = 0;
                Action = 11;
                Animate.StartClip(Clips[3]);
            }
            else
            {
                Acting++;
                if (Acting == 50)
                    Sound[4].Play();
                if (Acting == 70)
                {
                    Dmg.Amount = 34;
                    Dmg.Position = TilePosition;
                    Dmg.Position.Y -= 1;
                    // Scales the hit cell by 8 to get world units, the same factor as Tile, so the
                    // smoke bursts on that cell at ground height.
                    SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0), Dmg.Angle);
                    Damage.Add(Dmg);
                    
                    Dmg.Position.Y -= 1;
                    SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0), Dmg.Angle);
                    Damage.Add(Dmg);
                }
                else if (Acting == 130)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// Hits the cell to the +X side and the one below it, at Y-1, for 34 each at tick 70,
        /// ending at tick 130.
        /// </summary>
        void DiggerAbility2(List<Damage> Damage, bool Start = false, ParticleSystem Smoke = null)
        {
            if (Start)
            {
                GlobalCooldown = 80;
                Acting = 0;
                Action = 12;
                Animate.StartClip(Clips[4]);
            }
            else
            {
                Acting++;
                if (Acting == 50)
                    Sound[4].Play();
                if (Acting == 70)
                {
                    Dmg.Amount = 34;
                    Dmg.Position = TilePosition;
                    Dmg.Position.X += 1;
                    SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0), Dmg.Angle);
                    Damage.Add(Dmg);

                    Dmg.Position.Y -= 1;
                    SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0), Dmg.Angle);
                    Damage.Add(Dmg);
                }
                else if (Acting == 130)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// Hits the cell to the -X side and the one below it, for 34 each at tick 70, ending at
        /// tick 130.
        /// </summary>
        void DiggerAbility3(List<Damage> Damage, bool Start = false, ParticleSystem Smoke = null)
        {
            if (Start)
            {
                GlobalCooldown = 80;
                Acting = 0;
                Action = 13;
                Animate.StartClip(Clips[5]);
            }
            else
            {
                Acting++;
                if (Acting == 50)
                    Sound[4].Play();
                if (Acting == 70)
                {
                    Dmg.Amount = 34;
                    Dmg.Position = TilePosition;
                    Dmg.Position.X -= 1;
                    SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0), Dmg.Angle);
                    Damage.Add(Dmg);

                    Dmg.Position.Y -= 1;
                    SmokeCircle(Smoke, new Vector3(Dmg.Position.X * 8, Dmg.Position.Y * 8, 0), Dmg.Angle);
                    Damage.Add(Dmg);
                }
                else if (Acting == 130)
                {
                    Action = 0;
                    Animate.StartClip(Clips[0]);
                }
            }
        }

        /// <summary>
        /// Emits a ring of smoke particles with upward velocity 1. An Angle from 1 to 4 leaves out
        /// the side opposite that facing, for example Angle 1 (+Y) drops every -Y velocity. That
        /// gives 9 particles instead of all 16.
        /// </summary>
        void SmokeCircle(ParticleSystem Smoke, Vector3 SmokePosition, int Angle = 0)
        {
            int amount = 5;
            
            // With a speed of 5 these are about 3.54, 2.5 and 4.33. Each diagonal group mixes them
            // into three slightly different headings.
            float diag45 = (float)(Math.Sin(Math.PI / 4) * amount);
            float diag30 = (float)(Math.Sin(Math.PI / 6) * amount);
            float diag60 = (float)(Math.Sin(Math.PI / 3) * amount);

            // Each axis particle is left out when the facing points the other way: Angle 4 (-X)
            // drops +X, 3 drops +Y, 2 drops -X, and 1 drops -Y.
            if(Angle != 4)
                Smoke.AddParticle(SmokePosition, new Vector3(amount, 0, 1));
            if(Angle != 3)
                Smoke.AddParticle(SmokePosition, new Vector3(0, amount, 1));
            if(Angle != 2)
                Smoke.AddParticle(SmokePosition, new Vector3(-amount, 0, 1));
            if(Angle != 1)
                Smoke.AddParticle(SmokePosition, new Vector3(0, -amount, 1));

            // A diagonal group is left out when either of its two axis directions is the side
            // opposite the facing.
            if (Angle != 4 && Angle != 3)
            {
                Smoke.AddParticle(SmokePosition, new Vector3(diag45, diag45, 1));
                Smoke.AddParticle(SmokePosition, new Vector3(diag60, diag45, 1));
                Smoke.AddParticle(SmokePosition, new Vector3(diag45, diag30, 1));
            }
            if (Angle != 3 && Angle != 2)
            {
                Smoke.AddParticle(SmokePosition, new Vector3(-diag45, diag45, 1));
                Smoke.AddParticle(SmokePosition, new Vector3(-diag60, diag45, 1));
                Smoke.AddParticle(SmokePosition, new Vector3(-diag45, diag30, 1));
            }
            if (Angle != 1 && Angle != 4)
            {
                Smoke.AddParticle(SmokePosition, new Vector3(diag45, -diag45, 1));
                Smoke.AddParticle(SmokePosition, new Vector3(diag60, -diag45, 1));
                Smoke.AddParticle(SmokePosition, new Vector3(diag45, -diag30, 1));
            }
            if (Angle != 1 && Angle != 2)
            {
                Smoke.AddParticle(SmokePosition, new Vector3(-diag45, -diag45, 1));
                Smoke.AddParticle(SmokePosition, new Vector3(-diag60, -diag45, 1));
                Smoke.AddParticle(SmokePosition, new Vector3(-diag45, -diag30, 1));
            }
        }
    }
}
