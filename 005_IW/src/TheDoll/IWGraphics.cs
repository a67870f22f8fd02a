/*
 * Adds custom visuals to one slugcat by hooking the game's PlayerGraphics lifecycle and forwarding
 * each call to an IWGraphicModule. That module is kept per PlayerGraphics in a weak table and is
 * created only when the player's slugcat name equals Plugin.IWName. The same hooks give that
 * slugcat a 20-segment rope and collapse the rope onto the body on Reset. CustomGown is a small
 * cloth simulation: Update steps an 11×11 grid of points toward a shape hung from the body, and
 * DrawSprite copies the interpolated points into a grid mesh. CustomHalo animates a ring display
 * around the head, made of two circles and three rings of dashes. Its Update drives the rotations,
 * fill levels and size targets that DrawSprites then reads.
 */
using CustomSaveTx;
using IW;
using RWCustom;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using static IW.ReadingIcon;
using static TheDoll.IWGraphics.CustomHalo;

namespace TheDoll
{
    public class IWGraphics
    {
        public class CustomGown
        {
            private readonly Player self;

            /// <summary>
            /// Indexed [x, y, k], where k = 0 is the current position, k = 1 the position at the
            /// previous tick (used for draw interpolation) and k = 2 the velocity.
            /// </summary>
            public Vector2[,,] clothPoints;

            /// <summary>
            /// Points per side of the grid; the mesh is built with divs - 1 as its subdivision
            /// count, so its vertex count matches divs × divs.
            /// </summary>
            private int divs = 11;

            public CustomGown(Player player)
            {
                self = player;
                // The array starts all zero, so on the first ticks every point is pulled in from
                // the world origin toward the body.
                clothPoints = new Vector2[divs, divs, 3];
            }

            private Vector2 IdealPosForPoint(int x, int y, Vector2 bodyPos, Vector2 dir, Vector2 perp, float l)
            {
                // t runs 0..1 across the gown (column) and t2 runs 0..1 down it (row).
                float t = Mathf.InverseLerp(0f, (float)(divs - 1), (float)x);
                float t2 = Mathf.InverseLerp(0f, (float)(divs - 1), (float)y);
                // Sideways offset goes from -1 to +1 times a width that grows from 5 at the top
                // row to 13 at the hem. The length term is scaled by a sine bulge that shortens
                // the middle of the top row and lengthens the middle of the hem. Example with l =
                // 25: at x = 5, y = 10 (t = 0.5, t2 = 1) the offset is 0 sideways and 25 × 1.35 =
                // 33.75 along dir. At x = 0 the sine is 0, so the hem corner sits 13 to one side
                // and exactly 25 along dir.
                return bodyPos + Mathf.Lerp(-1f, 1f, t) * perp * Mathf.Lerp(5f, 13f, t2) + dir * Mathf.Lerp(5f, l, t2) * (1f + Mathf.Sin(3.1415927f * t) * 0.35f * Mathf.Lerp(-1f, 1f, t2));
            }

            /// <summary>
            /// One tick of the cloth. Each point keeps half its velocity and is pulled toward its rest
            /// position below the chest, along the line to the hips: the top row firmly, the hem
            /// loosely and with a little weight, so the gown trails the body.
            /// </summary>
            public void Update()
            {
                // Chunk 0 anchors the gown, and dir points from it toward chunk 1.
                Vector2 bodyPos = self.bodyChunks[0].pos;
                Vector2 dir = (self.bodyChunks[1].pos - bodyPos).normalized;
                // When the two chunks coincide, normalized gives a zero vector; falling back to
                // straight down keeps perp and the shape defined.
                if (dir.magnitude == 0f) dir = new Vector2(0f, -1f);
                Vector2 perp = Custom.PerpendicularVector(dir);
                for (int x = 0; x < divs; x++)
                {
                    for (int y = 0; y < divs; y++)
                    {
                        float t2 = (float)y / (float)(divs - 1);
                        // The old position must be saved before the move so DrawSprite can
                        // interpolate between ticks.
                        clothPoints[x, y, 1] = clothPoints[x, y, 0];
                        Vector2 ideal = IdealPosForPoint(x, y, bodyPos, dir, perp, 25f);
                        // Pull strength falls from 0.9 on the top row to 0.3 on the hem, and the
                        // downward term grows with the row. Example: at row 5 (t2 = 0.5) the pull
                        // factor is 0.6 and 0.25 is subtracted from y each tick.
                        clothPoints[x, y, 2] = clothPoints[x, y, 2] * 0.5f + (ideal - clothPoints[x, y, 0]) * Mathf.Lerp(0.9f, 0.3f, t2) + new Vector2(0f, -0.5f * t2);
                        clothPoints[x, y, 0] += clothPoints[x, y, 2];
                    }
                }
            }

            public void InitiateSprite(int sprite, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
            {
                // The mesh type is picked from IWGraphicModule.gownType by the configured option
                // value.
                sLeaser.sprites[sprite] = TriangleMesh.MakeGridMesh(IWGraphicModule.gownType[Plugin.option.cfggowntype.Value], divs - 1);
                // Every vertex gets the same dark grey, so the order in which this loop walks the
                // indices does not change the result.
                for (int i = 0; i < divs; i++)
                {
                    for (int j = 0; j < divs; j++)
                    {
                        (sLeaser.sprites[sprite] as TriangleMesh).verticeColors[j * divs + i] = new Color(0.1f, 0.1f, 0.1f);
                    }
                }
            }

            /// <summary>
            /// Each vertex i * divs + j is placed at the tick-interpolated point, shifted into
            /// screen space by camPos.
            /// </summary>
            public void DrawSprite(int sprite, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
            {
                for (int i = 0; i < divs; i++)
                {
                    for (int j = 0; j < divs; j++)
                    {
                        (sLeaser.sprites[sprite] as TriangleMesh).MoveVertice(i * divs + j, Vector2.Lerp(clothPoints[i, j, 1], clothPoints[i, j, 0], timeStacker) - camPos);
                    }
                }
            }
        }

        /// <summary>
        /// Occupies 102 sprites from firstSprite on: two circle sprites, then one dash sprite for
        /// each of the 10 + 30 + 60 memory bits.
        /// </summary>
        public class CustomHalo
        {
            public Player self;

            /// <summary>
            /// Set again on every DrawSprites call, so it always follows the start index the caller
            /// passes in.
            /// </summary>
            public int firstSprite;

            public int totalSprites;

            private int firstBitSprite;

            public float connectionsFireChance;

            public MemoryBit[][] bits;

            /// <summary>
            /// Each row is a ring: [ring, 0] is the current angle, 1 the previous tick's angle, 2
            /// the angle where the current turn started, 3 the target angle and 4 the turn's
            /// progress from 0 to 1. Only rows 0–2 are read by Rotation, since bits has three
            /// rings.
            /// </summary>
            public float[,] ringRotations;

            /// <summary>
            /// expand, push and white each come as a triple: the current value, the previous tick's
            /// value for interpolation, and the getTo target that Update eases toward.
            /// </summary>
            public float expand;

            public float lastExpand;

            public float getToExpand;

            public float push;

            public float lastPush;

            public float getToPush;

            public float white;

            public float lastWhite;

            public float getToWhite;

            /// <summary>
            /// When null, Update resets color to white on every tick.
            /// </summary>
            public Color? setColor;

            public Color color;

            public CustomHalo(Player player)
            {
                self = player;
                // The two circle sprites.
                totalSprites = 2;
                bits = new MemoryBit[3][];
                bits[0] = new MemoryBit[10];
                bits[1] = new MemoryBit[30];
                bits[2] = new MemoryBit[60];
                for (int i = 0; i < bits.Length; i++)
                {
                    for (int j = 0; j < bits[i].Length; j++)
                    {
                        bits[i][j] = new MemoryBit(this, new IntVector2(i, j));
                    }
                }
                // Adds one sprite for each of the 100 bits; this total must stay equal to the sum
                // of the bits array lengths.
                totalSprites += 100;
                ringRotations = new float[10, 5];
                expand = 0.6f;
                getToExpand = 0.6f;
            }

            /// <summary>
            /// Casts graphicsModule to PlayerGraphics, so the player must already have its
            /// PlayerGraphics when this runs.
            /// </summary>
            public Vector2 Center(float timeStacker)
            {
                Vector2 p = Vector2.Lerp(((PlayerGraphics)(self.graphicsModule)).head.lastPos, ((PlayerGraphics)(self.graphicsModule)).head.pos, timeStacker);
                return p;
            }

            public void ChangeAllRadi()
            {
                // Pow(value, 1.5) skews the expand target toward 0.6.
                getToExpand = Mathf.Lerp(0.6f, 0.9f, Mathf.Pow(UnityEngine.Random.value, 1.5f));
                // The int Range upper bound is exclusive: the inner call gives 1–5 and the outer
                // call 0 to one less than that, so the push target is an integer from -1 to 3,
                // weighted toward -1.
                getToPush = -1 + UnityEngine.Random.Range(0, UnityEngine.Random.Range(1, 6 ));

            }

            /// <summary>
            /// Example: with ring 0, push 0 and expand 0.6 the result is (3 + 0 + 0) × 0.6 × 10 =
            /// 18; ring 1 gives 24.
            /// </summary>
            private float Radius(float ring, float timeStacker)
            {
                return (3f + ring + Mathf.Lerp(lastPush, push, timeStacker)) * Mathf.Lerp(lastExpand, expand, timeStacker) * 10f;
            }

            /// <summary>
            /// Interpolates in degrees between last tick's angle and the current one.
            /// </summary>
            private float Rotation(int ring, float timeStacker)
            {
                return Mathf.Lerp(ringRotations[ring, 1], ringRotations[ring, 0], timeStacker);
            }

            /// <summary>
            /// sLeaser.sprites must already have room for 102 entries starting at startsprite.
            /// </summary>
            public void InitiateSprites(int startsprite, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
            {
                firstSprite = startsprite;
                firstBitSprite = firstSprite + 2;
                for (int i = 0; i < 2; i++)
                {
                    sLeaser.sprites[firstSprite + i] = new FSprite("Futile_White", true);
                    sLeaser.sprites[firstSprite + i].shader = rCam.game.rainWorld.Shaders["VectorCircle"];
                    sLeaser.sprites[firstSprite + i].color = color;
                }
                for (int j = 0; j < 100; j++)
                {
                    sLeaser.sprites[firstBitSprite + j] = new FSprite("pixel", true);
                    sLeaser.sprites[firstBitSprite + j].scaleX = 4f;
                    sLeaser.sprites[firstBitSprite + j].color = color;
                }
            }

            public void DrawSprites(int startsprite, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
            {
                firstSprite = startsprite;
                firstBitSprite = firstSprite + 2;
                // Visibility is updated only when the circle's visibility differs from
                // conscious state. The circles and the bits are toggled together.
                if (sLeaser.sprites[firstSprite].isVisible != self.Consious)
                {
                    for (int k = 0; k < totalSprites; k++)
                    {
                        sLeaser.sprites[firstSprite + k].isVisible = self.Consious;
                    }
                }
                Vector2 center = Center(timeStacker);
                for (int l = 0; l < 2; l++)
                {
                    sLeaser.sprites[firstSprite + l].x = center.x - camPos.x;
                    sLeaser.sprites[firstSprite + l].y = center.y - camPos.y;
                    // Example: a radius of 18 gives a circle scale of 2.25.
                    sLeaser.sprites[firstSprite + l].scale = Radius((float)l, timeStacker) / 8f;
                    sLeaser.sprites[firstSprite + l].color = color;
                }
                // Goes from 3 / radius up to 1 as white rises. Example: a radius of 18 with white
                // at 0 gives about 0.167.
                sLeaser.sprites[firstSprite].alpha = 1f * Mathf.Lerp(3f / Radius(0f, timeStacker), 1f, Mathf.Lerp(lastWhite, white, timeStacker));
                // Example: with ring 1 at radius 24 this is 0.05.
                sLeaser.sprites[firstSprite + 1].alpha = 1.2f / Radius(1f, timeStacker);
                int spriteIndex = firstBitSprite;
                for (int m = 0; m < bits.Length; m++)
                {
                    for (int n = 0; n < bits[m].Length; n++)
                    {
                        // Spaces bits evenly around their ring, 36° apart on ring 0, 12° on ring 1
                        // and 6° on ring 2, and offsets them by the ring's rotation.
                        float bitAngle = (float)n / (float)bits[m].Length * 360f + Rotation(m, timeStacker);
                        // Dash length is a constant 6 × 0.6 = 3.6 on ring 0, 6 × fill on ring 1
                        // and 8 × 2 × fill = 16 × fill on ring 2.
                        sLeaser.sprites[spriteIndex].scaleY = (float)((m <= 1) ? 6 : 8) * (float)((m == 0) ? 0.6 : ((double)m)) * ((m == 0) ? 1f : bits[m][n].Fill(timeStacker));
                        // Overrides the scaleX of 4 set in InitiateSprites.
                        sLeaser.sprites[spriteIndex].scaleX = (float)((m == 0) ? 3 : 2);
                        float halfDash = 0.5f * sLeaser.sprites[spriteIndex].scaleY;
                        // The radius argument is 0.1 for ring 0, 2 for ring 1 and 4.6 for ring 2.
                        // Adding half the dash length moves the centred sprite outward, so its
                        // inner end sits on that radius.
                        Vector2 bitPos = center + Custom.DegToVec(bitAngle) * (Radius((float)((m <= 1) ? m : (1.8f * m)) + ((m == 0) ? 0.1f : 1f), timeStacker) + halfDash);
                        sLeaser.sprites[spriteIndex].x = bitPos.x - camPos.x;
                        sLeaser.sprites[spriteIndex].y = bitPos.y - camPos.y;
                        // Uses the same angle as DegToVec, so each dash lies along its radial
                        // line.
                        sLeaser.sprites[spriteIndex].rotation = bitAngle;
                        sLeaser.sprites[spriteIndex].color = color;
                        spriteIndex++;
                    }
                }
            }

            public void Update()
            {
                if (setColor.HasValue)
                {
                    color = setColor.Value;
                }
                else color = Color.white;

                // Loops over all 10 rotation rows, including those DrawSprites never reads.
                for (int i = 0; i < ringRotations.GetLength(0); i++)
                {
                    //旋转速度生成
                    ringRotations[i, 1] = ringRotations[i, 0];
                    // While a turn is in progress, it advances and eases through an S-curve from
                    // the start angle to the target.
                    if (ringRotations[i, 0] != ringRotations[i, 3])
                    {
                        // Progress per tick is 1 / lerp(20, turn size, 0.5). Example: a 100° turn
                        // advances by 1/60, so it lasts about 60 ticks.
                        ringRotations[i, 4] += 1f / Mathf.Lerp(20f, Mathf.Abs(ringRotations[i, 2] - ringRotations[i, 3]), 0.5f);
                        ringRotations[i, 0] = Mathf.Lerp(ringRotations[i, 2], ringRotations[i, 3], Custom.SCurve(ringRotations[i, 4], 0.5f));                      
                        // On completion the start and current angles are snapped to the target,
                        // which makes them equal again and lets a new turn be chosen.
                        if (ringRotations[i, 4] > 1f)
                        {
                            ringRotations[i, 4] = 0f;
                            ringRotations[i, 2] = ringRotations[i, 3];
                            ringRotations[i, 0] = ringRotations[i, 3];
                        }
                    }
                    else if (UnityEngine.Random.value < 0.033333335f)
                    {
                        // About once every 30 idle ticks, picks a new target 15–150° away in
                        // either direction.
                        ringRotations[i, 3] = ringRotations[i, 0] + ((UnityEngine.Random.value < 0.5f) ? -1f : 1f) * Mathf.Lerp(15f, 150f, UnityEngine.Random.value);
                    }
                }
                for (int n = 0; n < bits.Length; n++)
                {
                    for (int bitIndex = 0; bitIndex < bits[n].Length; bitIndex++)
                    {
                        bits[n][bitIndex].Update();
                    }
                }
                // About once every 60 ticks, every bit on one randomly chosen ring is flashed to
                // full.
                if (UnityEngine.Random.value < 0.016666668f && bits.Length != 0)
                {
                    for (int l = UnityEngine.Random.Range(0, bits.Length), bitIndex = 0; bitIndex < bits[l].Length; bitIndex++)
                    {
                        bits[l][bitIndex].SetToMax();
                    }
                }
                // Stores the previous values before stepping them, for draw interpolation.
                lastExpand = expand;
                lastPush = push;
                lastWhite = white;
                // LerpAndTick moves each value toward its target by a fraction of the gap plus a
                // fixed step.
                expand = Custom.LerpAndTick(expand, getToExpand, 0.05f, 0.0125f);
                push = Custom.LerpAndTick(push, getToPush, 0.02f, 0.02f * 1.25f);               
                white = Custom.LerpAndTick(white, getToWhite, 0.07f, 0.022727273f);
            
                bool turnedWhite = false;
                // Fires with a chance of 0.00625 per tick. In one case out of eight it sets the
                // white target to 1, and otherwise to 0.
                if (UnityEngine.Random.value < 0.025f * 0.25f)
                {
                    if (UnityEngine.Random.value < 0.125f)
                    {
                        // Becomes true only on an actual change to white, and that forces the next
                        // two blocks to pick new expand and push targets in the same tick.
                        turnedWhite = getToWhite < 1f;
                        getToWhite = 1f;
                    }
                    else
                    {
                        getToWhite = 0f;
                    }
                }
                if (UnityEngine.Random.value < 0.025f * 0.25f || turnedWhite)
                {
                    // Half the time, and never when just turned white, the target goes back to
                    // 0.6. Otherwise it is drawn from 0.6–1.2 and skewed low.
                    getToExpand = (((UnityEngine.Random.value < 0.5f) && !turnedWhite) ? 0.6f : Mathf.Lerp(0.6f, 1.2f, Mathf.Pow(UnityEngine.Random.value, 1.5f)));
                }
                if (UnityEngine.Random.value < 0.025f * 0.25f || turnedWhite)
                {
                    // Otherwise the target is -1 or 0: the inner Range gives 1 or 2, and the outer
                    // gives 0 or 0–1.
                    getToPush = (((UnityEngine.Random.value < 0.5f) && !turnedWhite) ? 0f : (-1 + UnityEngine.Random.Range(0, UnityEngine.Random.Range(1, 3 ))));
                }
            }

            /// <summary>
            /// Holds one dash's fill level (0..1), which DrawSprites uses to scale the dash length
            /// on rings 1 and 2.
            /// </summary>
            public class MemoryBit
            {
                public CustomHalo halo;

                public IntVector2 position;

                private float filled;

                private float lastFilled;

                private float getToFilled;

                private float fillSpeed;

                public int blinkCounter;

                public MemoryBit(CustomHalo halo, IntVector2 position)
                {
                    this.halo = halo;
                    this.position = position;
                    // Starts each bit at a random fill so the rings do not begin uniform.
                    filled = UnityEngine.Random.value;
                    lastFilled = filled;
                    getToFilled = filled;
                    fillSpeed = 0f;
                }

                public float Fill(float timeStacker)
                {
                    // While a blink is running and the fill has reached its target, returns 0
                    // whenever blinkCounter % 4 is 2 or 3. This hides the dash for two ticks out
                    // of every four.
                    if (blinkCounter % 4 > 1 && filled == getToFilled)
                    {
                        return 0f;
                    }
                    return Mathf.Lerp(lastFilled, filled, timeStacker);
                }

                public void SetToMax()
                {
                    getToFilled = 1f;
                    // Moves the speed a quarter of the way toward 0.25. The 20-tick blink only
                    // starts counting once the fill reaches 1.
                    fillSpeed = Mathf.Lerp(fillSpeed, 0.25f, 0.25f);
                    blinkCounter = 20;
                }

                public void Update()
                {
                    lastFilled = filled;
                    // Three states: moving toward the target, counting down a blink after arrival,
                    // or idle.
                    if (filled != getToFilled)
                    {
                        filled = Custom.LerpAndTick(filled, getToFilled, 0.03f, fillSpeed);
                    }
                    else if (blinkCounter > 0)
                    {
                        blinkCounter--;
                    }
                    else if (UnityEngine.Random.value < 0.016666668f)
                    {
                        getToFilled = UnityEngine.Random.value;
                        // The fixed step per tick ranges from 1/2 to 1/80.
                        fillSpeed = 1f / Mathf.Lerp(2f, 80f, UnityEngine.Random.value);
                    }
                }
            }

            public class Connection
            {
                public CustomHalo halo;

                public Vector2 stuckAt;

                public Vector2 handle;

                public float lightUp;

                public float lastLightUp;
            }
        }

        public FAtlas atlas;

        public string atlasPath;

        public string atlasTopName;

        public int index;

        public int gownsprite;

        public Color color;

        public CustomGown customGown;

        public bool Init;

        /// <summary>
        /// Maps each PlayerGraphics to its module without keeping the PlayerGraphics alive; it is
        /// created in Hook before any handler is registered.
        /// </summary>
        public static ConditionalWeakTable<PlayerGraphics, IWGraphicModule> modules;

        public IWGraphics()
        {

        }

        public void Hook()
        {
            // Init makes repeat calls on the same instance do nothing, so handlers are not
            // registered twice.
            if (!Init)
            {
                Init = true;
                modules = new ConditionalWeakTable<PlayerGraphics, IWGraphicModule>();
                On.RainWorld.OnModsInit += Karma_OnModsInit;
                On.PlayerGraphics.ctor += PlayerGraphics_ctor;
                On.PlayerGraphics.InitiateSprites += PlayerGraphics_InitiateSprites;
                On.PlayerGraphics.DrawSprites += PlayerGraphics_DrawSprites;
                On.PlayerGraphics.AddToContainer += PlayerGraphics_AddToContainer;
                On.PlayerGraphics.Update += PlayerGraphics_Update;
                On.PlayerGraphics.MSCUpdate += PlayerGraphics_MSCUpdate;
                On.PlayerGraphics.Reset +=PlayerGraphics_Reset;
            }
        }

        static void PlayerGraphics_ctor(On.PlayerGraphics.orig_ctor orig, PlayerGraphics self, PhysicalObject ow)
        {
            orig.Invoke(self, ow);
            // The module is added at most once per PlayerGraphics and only for the IW slugcat,
            // whether or not the player is in a room yet.
            if (!modules.TryGetValue(self, out var _) && self.player.slugcatStats.name == Plugin.IWName)
            {
                modules.Add(self, new IWGraphicModule(self));
            }
            if (self.player.room != null && self.player.slugcatStats.name == Plugin.IWName)
            {
                // Replaces the rope segment array that orig built with one of 20 segments, and
                // only when the player is already in a room.
                self.ropeSegments = new PlayerGraphics.RopeSegment[20];
                for (int i = 0; i < self.ropeSegments.Length; i++)
                {
                    self.ropeSegments[i] = new PlayerGraphics.RopeSegment(i, self);
                }
            }
        }

        private void PlayerGraphics_MSCUpdate(On.PlayerGraphics.orig_MSCUpdate orig, PlayerGraphics self)
        {
            orig.Invoke(self);
            if (modules.TryGetValue(self, out var iw))
            {
                // Runs after orig, so the module's rope step follows the base MSC update.
                iw.RopeUpdate();
            }
        }

        private void PlayerGraphics_Reset(On.PlayerGraphics.orig_Reset orig, PlayerGraphics self)
        {
            orig.Invoke(self);
            if (self.player.room != null && self.player.slugcatStats.name == Plugin.IWName)
            {
                // Moves every rope segment onto the main body chunk with zero velocity, so the
                // rope starts collapsed at the body.
                for (int i = 0; i < self.ropeSegments.Length; i++)
                {
                    self.ropeSegments[i].pos = self.player.mainBodyChunk.pos;
                    self.ropeSegments[i].lastPos = self.player.mainBodyChunk.pos;
                    self.ropeSegments[i].vel *= 0f;
                }
            }
        }

        private void PlayerGraphics_AddToContainer(On.PlayerGraphics.orig_AddToContainer orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
        {
            orig.Invoke(self, sLeaser, rCam, newContatiner);
            if (modules.TryGetValue(self, out var iw))
            {
                // Always places the module's sprites in the "Midground" container, whatever
                // container the caller passed.
                iw.AddToContainer(sLeaser, rCam, rCam.ReturnFContainer("Midground"));
            }
        }

        private void PlayerGraphics_ApplyPalette(On.PlayerGraphics.orig_ApplyPalette orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
            orig.Invoke(self, sLeaser, rCam, palette);
            if (modules.TryGetValue(self, out var iw))
            {

            }
        }

        private void PlayerGraphics_InitiateSprites(On.PlayerGraphics.orig_InitiateSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            // orig runs first, so the base sprites exist before the module creates its own.
            orig.Invoke(self, sLeaser, rCam);
            if (modules.TryGetValue(self, out var iw))
            {
                iw.InitiatSprites(sLeaser, rCam);
            }
        }
        private void PlayerGraphics_Update(On.PlayerGraphics.orig_Update orig, PlayerGraphics self)
        {
            orig.Invoke(self);
            if (modules.TryGetValue(self, out var iw))
            {
                iw.Update();
            }
        }
        public void Karma_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            orig.Invoke(self);
            // The prefix is set only once mods have initialised.
            atlasTopName = "IW-";
        }

        private void PlayerGraphics_DrawSprites(On.PlayerGraphics.orig_DrawSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            // Base drawing runs first, and the module then positions its own sprites for the same
            // frame.
            orig.Invoke(self,sLeaser,rCam,timeStacker,camPos);
            if (modules.TryGetValue(self, out var iw))
            {
                iw.DrawSprites(sLeaser, rCam, timeStacker, camPos);
            }
        }
    }
}
