/*
 * Extends a Rain World player's PlayerGraphics with extra sprites: a gown, a grapple rope mesh
 * with a hook, and a halo made of two circle sprites and 100 pixel bits. It also swaps body-part
 * atlas elements to "IW-" prefixed ones and replaces the tail with a textured mesh. InitiatSprites
 * appends the extra sprites to the end of the sprite leaser array and records their indices, then
 * calls AddToContainer to re-parent and layer them. Each tick, RopeUpdate lays the rope segments
 * along the tongue rope, and Update turns the game's threat into a halo tint level. DrawSprites
 * turns the segments into mesh quads, places the hook and tints the halo. The sprite indices and
 * currentThreat are shared state, so InitiatSprites must run before the other sprite methods can
 * touch those indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;
using MoreSlugcats;
using BepInEx.Logging;

namespace TheDoll
{
    public class IWGraphicModule 
    {
        /// <summary>
        /// Keeps both a weak reference and a strong reference to the same PlayerGraphics; every
        /// method here works through the strong one, `self`.
        /// </summary>
        public IWGraphicModule(PlayerGraphics playerGraphics)
        {
            this.graphicRef = new WeakReference<PlayerGraphics>(playerGraphics);
            this.self = playerGraphics;
        }

        public void InitSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {

        }

   

        /// <summary>
        /// Collects the tongue rope's positions from the last index down to 1, then appends the
        /// player's main body chunk, so the list runs from the far end toward the player. Each
        /// point is handed to AlignRope with its cumulative distance as a fraction of the total
        /// path length. Example: points spaced 10 and 30 apart give fractions 0, 0.25 and 1.
        /// </summary>
        public void RopeUpdate()
        {
            this.self.lastStretch = this.self.stretch;
            this.self.stretch = this.self.RopeStretchFac;
            List<Vector2> list = new List<Vector2>();
            for (int i = this.self.player.tongue.rope.TotalPositions - 1; i > 0; i--)
            {
                list.Add(this.self.player.tongue.rope.GetPosition(i));
            }
            list.Add(this.self.player.mainBodyChunk.pos);
            float totalLength = 0f;
            for (int j = 1; j < list.Count; j++)
            {
                totalLength += Vector2.Distance(list[j - 1], list[j]);
            }
            float lengthSoFar = 0f;
            for (int k = 0; k < list.Count; k++)
            {
                if (k > 0)
                {
                    lengthSoFar += Vector2.Distance(list[k - 1], list[k]);
                }
                this.self.AlignRope(lengthSoFar / totalLength, list[k]);
            }
            // The order matters: segments are aligned first, then updated, then each one is
            // connected to its predecessor. Finally the claimedForBend flags are cleared, so the
            // next tick starts fresh.
            for (int l = 0; l < this.self.ropeSegments.Length; l++)
            {
                this.self.ropeSegments[l].Update();
            }
            for (int m = 1; m < this.self.ropeSegments.Length; m++)
            {
                this.self.ConnectRopeSegments(m, m - 1);
            }
            for (int n = 0; n < this.self.ropeSegments.Length; n++)
            {
                this.self.ropeSegments[n].claimedForBend = false;
            }
        }

        /// <summary>
        /// A null container falls back to "Midground". Each extra sprite block is guarded by its
        /// index being above 0 and inside the array. The index fields default to 0, so a block is
        /// skipped until InitiatSprites has assigned its index.
        /// </summary>
        public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
        {
            if (newContatiner == null)
            {
                newContatiner = rCam.ReturnFContainer("Midground");
            }
            bool useGown = this.gownsprite > 0 && this.gownsprite < sLeaser.sprites.Length;
            if (useGown)
            {
                rCam.ReturnFContainer("Foreground").RemoveChild(sLeaser.sprites[this.gownsprite]);
                newContatiner.AddChild(sLeaser.sprites[this.gownsprite]);
                // Layers the gown in front of sprite 1 (hips) and behind sprite 3 (head). Sprite 4
                // (legs) goes behind the body, and both arm sprites, 5 and 6, go behind the gown.
                sLeaser.sprites[this.gownsprite].MoveInFrontOfOtherNode(sLeaser.sprites[1]);
                sLeaser.sprites[this.gownsprite].MoveBehindOtherNode(sLeaser.sprites[3]);
                sLeaser.sprites[4].MoveBehindOtherNode(sLeaser.sprites[0]);
                sLeaser.sprites[5].MoveBehindOtherNode(sLeaser.sprites[this.gownsprite]);
                sLeaser.sprites[6].MoveBehindOtherNode(sLeaser.sprites[this.gownsprite]);
            }

            bool useRope = this.ropesprite > 0 && this.ropesprite < sLeaser.sprites.Length;
            if (useRope)
            {
                rCam.ReturnFContainer("Foreground").RemoveChild(sLeaser.sprites[this.ropesprite]);
                newContatiner.AddChild(sLeaser.sprites[this.ropesprite]);
                sLeaser.sprites[this.ropesprite].MoveBehindOtherNode(sLeaser.sprites[3]);
            }
            bool useHook = this.hooksprite > 0 && this.hooksprite < sLeaser.sprites.Length;
            if (useHook)
            {
                rCam.ReturnFContainer("Foreground").RemoveChild(sLeaser.sprites[this.hooksprite]);
                newContatiner.AddChild(sLeaser.sprites[this.hooksprite]);
                sLeaser.sprites[this.hooksprite].MoveBehindOtherNode(sLeaser.sprites[3]);
            }
            bool useHalo = this.halosprite > 0 && this.halosprite < sLeaser.sprites.Length;
            if (useHalo)
            {
                FContainer haloContainer = rCam.ReturnFContainer("BackgroundShortcuts");
                // Moves all 102 halo sprites (two circles followed by 100 bits) into
                // "BackgroundShortcuts", which keeps them separate from the body layers.
                for (int i = this.halosprite; i < this.halosprite + 102; ++i)
                {
                    rCam.ReturnFContainer("Foreground").RemoveChild(sLeaser.sprites[i]);
                    haloContainer.AddChild(sLeaser.sprites[i]);
                }
            }
        }


        /// <summary>
        /// Grows the sprite array one block at a time, and each new index follows the previous one.
        /// Example: with 12 existing sprites, the gown is 12, the rope 13, the hook 14, and the
        /// halo spans 15 to 116. firstBitSprite is then 17, and the array ends with length 117.
        /// </summary>
        public void InitiatSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            this.customGown = new IWGraphics.CustomGown(this.self.player);
            this.gownsprite = sLeaser.sprites.Length;
            Array.Resize(ref sLeaser.sprites, sLeaser.sprites.Length + 1);
            string gown = Plugin.option.cfggowntype.Value;
            // The configured gown name must be a key in gownType; a missing key makes the
            // dictionary indexer throw KeyNotFoundException.
            sLeaser.sprites[this.gownsprite] = new FSprite(gownType[Plugin.option.cfggowntype.Value], true);


            if (customGown != null)
            {
                customGown.InitiateSprite(this.gownsprite, sLeaser, rCam);
            }

            this.ropesprite = this.gownsprite + 1;
            Array.Resize(ref sLeaser.sprites, this.ropesprite + 1);
            // Builds one segment per pair of neighbouring rope segments. DrawSprites writes four
            // vertices per segment at (j - 1) * 4, so this count must stay tied to
            // ropeSegments.Length.
            sLeaser.sprites[this.ropesprite] = TriangleMesh.MakeLongMesh(this.self.ropeSegments.Length - 1, false, true);

            this.hooksprite = this.ropesprite + 1;
            Array.Resize(ref sLeaser.sprites, this.hooksprite + 1);
            sLeaser.sprites[this.hooksprite] = new FSprite("IW-Hook", true);

            this.customHalo = new IWGraphics.CustomHalo(this.self.player);
            this.halosprite = this.hooksprite + 1;
            Array.Resize(ref sLeaser.sprites, this.halosprite + 102);
            // The pixel bits start two slots after halosprite, just after the two VectorCircle
            // sprites.
            this.firstBitSprite = this.halosprite + 2;
            for (int i = 0; i < 2; ++i)
            {
                sLeaser.sprites[this.halosprite + i] = new FSprite("Futile_White", true);
                sLeaser.sprites[this.halosprite + i].shader = rCam.game.rainWorld.Shaders["VectorCircle"];
                sLeaser.sprites[this.halosprite + i].color = new Color(1f, 1f, 1f);
            }
            for (int i = 0; i < 100; ++i)
            {
                sLeaser.sprites[this.firstBitSprite + i] = new FSprite("pixel", true);
                sLeaser.sprites[this.firstBitSprite + i].scaleX = 4f;
                sLeaser.sprites[this.firstBitSprite + i].color = new Color(1f, 1f, 1f);
            }

            // Thirteen triangles form a strip over vertices 0 to 14, so the "IW-Tail" mesh has 15
            // vertices. It replaces whatever sprite 2 held before.
            TriangleMesh.Triangle[] tris = new TriangleMesh.Triangle[]
                    {
                              new TriangleMesh.Triangle(0, 1, 2),
                              new TriangleMesh.Triangle(1, 2, 3),
                              new TriangleMesh.Triangle(2, 3, 4),
                              new TriangleMesh.Triangle(3, 4, 5),
                              new TriangleMesh.Triangle(4, 5, 6),
                              new TriangleMesh.Triangle(5, 6, 7),
                              new TriangleMesh.Triangle(6, 7, 8),
                              new TriangleMesh.Triangle(7, 8, 9),
                              new TriangleMesh.Triangle(8, 9, 10),
                              new TriangleMesh.Triangle(9, 10, 11),
                              new TriangleMesh.Triangle(10, 11, 12),
                              new TriangleMesh.Triangle(11, 12, 13),
                              new TriangleMesh.Triangle(12, 13, 14),
                    };
            TriangleMesh triangleMesh = new TriangleMesh("IW-Tail", tris, false, true);
            sLeaser.sprites[2] = triangleMesh;

            // Containers are only assigned once every extra sprite exists, because
            // AddToContainer's index guards need the final array length.
            this.AddToContainer(sLeaser, rCam, rCam.ReturnFContainer("Midground"));
        }

        public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            // Walks the ten vanilla body slots and skips body, hips and tail. It also skips any
            // sprite whose element name no longer starts with the plain part name, so a name that
            // already has the "IW-" prefix is left alone. Example: "HeadA0" becomes "IW-HeadA0".
            for(int i = 0; i < 10; ++i)
            {
                if (!sLeaser.sprites[i].element.name.StartsWith(this.bodyPartName[i]) || i == 2 || i == 0 || i == 1)
                {
                    continue;
                }
                if (i != 9 && !sLeaser.sprites[i].element.name.StartsWith("IW-" + this.bodyPartName[i]))
                {
                    sLeaser.sprites[i].element = Futile.atlasManager.GetElementWithName("IW-" + sLeaser.sprites[i].element.name);
                }
                // The face slot, 9, gets the "IW-" prefix unless cfgslugface is on; in that case
                // it gets "Default" instead, so "FaceA0" becomes "DefaultFaceA0".
                if (i == 9)
                {
                    if (!Plugin.option.cfgslugface.Value)
                    {
                        if (!sLeaser.sprites[i].element.name.StartsWith("IW-" + this.bodyPartName[i]))
                        {
                            sLeaser.sprites[i].element = Futile.atlasManager.GetElementWithName("IW-" + sLeaser.sprites[i].element.name);
                        }
                    }
                    else
                    {
                        if (!sLeaser.sprites[i].element.name.StartsWith("Default" + this.bodyPartName[i]))
                        {
                            sLeaser.sprites[i].element = Futile.atlasManager.GetElementWithName("Default" + sLeaser.sprites[i].element.name);
                        }
                    }
                }
            }

            if (customGown != null)
            {
                customGown.DrawSprite(this.gownsprite, sLeaser, rCam, timeStacker, camPos);
                // The gown takes the head sprite's colour after the custom gown has drawn, so it
                // follows the player's tint.
                sLeaser.sprites[this.gownsprite].color = sLeaser.sprites[3].color;
            }
            sLeaser.sprites[0].isVisible = false;
            sLeaser.sprites[1].isVisible = false;
            for (int i = 0; i < 2; i++)
            {
                // An arm is shown unless its hand is retracted, or it has snapped onto a beam or
                // pole during ClimbOnBeam or ZeroGPoleGrab. The OnTop sprites, 7 and 8, are shown
                // only while a snapped hand is in one of the four beam or pole animations.
                sLeaser.sprites[5 + i].isVisible = (this.self.hands[i].mode != Limb.Mode.Retracted && ((this.self.player.animation != Player.AnimationIndex.ClimbOnBeam && this.self.player.animation != Player.AnimationIndex.ZeroGPoleGrab) || !this.self.hands[i].reachedSnapPosition));
                if ((this.self.player.animation == Player.AnimationIndex.ClimbOnBeam || this.self.player.animation == Player.AnimationIndex.HangFromBeam || this.self.player.animation == Player.AnimationIndex.GetUpOnBeam || this.self.player.animation == Player.AnimationIndex.ZeroGPoleGrab) && this.self.hands[i].reachedSnapPosition)
                {
                    sLeaser.sprites[7 + i].isVisible = true;
                }
                else
                {
                    sLeaser.sprites[7 + i].isVisible = false;
                }
            }
            sLeaser.sprites[this.ropesprite].color = new Color(0.1f, 0.1f, 0.15f);
            sLeaser.sprites[this.hooksprite].color = Color.white;
            // Every position is interpolated between the last and current tick with timeStacker,
            // for smooth drawing between physics steps.
            float stretchFac = Mathf.Lerp(this.self.lastStretch, this.self.stretch, timeStacker);
            Vector2 prevPoint = Vector2.Lerp(this.self.ropeSegments[0].lastPos, this.self.ropeSegments[0].pos, timeStacker);
            // The rope's start is pushed 1 unit away from segment 1, along the line joining the
            // two segments.
            prevPoint += Custom.DirVec(Vector2.Lerp(this.self.ropeSegments[1].lastPos, this.self.ropeSegments[1].pos, timeStacker), prevPoint) * 1f;
            float totalDiagonal = 0f;
            for (int j = 1; j < this.self.ropeSegments.Length; j++)
            {
                float alongRope = (float)j / (float)(this.self.ropeSegments.Length - 1);
                Vector2 point;
                // The last two segments are pinned to the face sprite's screen position, with
                // camPos added back to return to world space. Example: with 20 segments, j = 18
                // and j = 19 both use the face position.
                if (j < this.self.ropeSegments.Length - 2)
                {
                    point = Vector2.Lerp(this.self.ropeSegments[j].lastPos, this.self.ropeSegments[j].pos, timeStacker);
                }
                else
                {
                    point = new Vector2(sLeaser.sprites[9].x + camPos.x, sLeaser.sprites[9].y + camPos.y);
                }
                // The perpendicular of each segment direction offsets the quad's corners on both
                // sides, which gives the rope its width.
                Vector2 normalized = Custom.PerpendicularVector((prevPoint - point).normalized);
                // Rope half-width ranges from 0.2 to 1.8. In the middle of the rope (sin peak),
                // the stretch factor has the most weight. At the ends, sin is 0 and the width
                // is 0.2+1.6=1.8 regardless of stretch.
                float d = 0.2f + 1.6f * Mathf.Lerp(1f, stretchFac, Mathf.Pow(Mathf.Sin(alongRope * 3.1415927f), 0.7f));
                Vector2 corner0 = prevPoint - normalized * d;
                Vector2 corner3 = point + normalized * d;
                float diagonal = Mathf.Sqrt(Mathf.Pow(corner0.x - corner3.x, 2f) + Mathf.Pow(corner0.y - corner3.y, 2f));
                if (!float.IsNaN(diagonal))
                {
                    totalDiagonal += diagonal;
                }
                (sLeaser.sprites[this.ropesprite] as TriangleMesh).MoveVertice((j - 1) * 4, corner0 - camPos);
                (sLeaser.sprites[this.ropesprite] as TriangleMesh).MoveVertice((j - 1) * 4 + 1, prevPoint + normalized * d - camPos);
                (sLeaser.sprites[this.ropesprite] as TriangleMesh).MoveVertice((j - 1) * 4 + 2, point - normalized * d - camPos);
                (sLeaser.sprites[this.ropesprite] as TriangleMesh).MoveVertice((j - 1) * 4 + 3, corner3 - camPos);
                // Carrying the current point forward makes each quad start where the previous one
                // ended.
                prevPoint = point;
            }
            // The rope is shown only while the tongue is Free or Attached.
            if (this.self.player.tongue.Free || this.self.player.tongue.Attached)
            {
                sLeaser.sprites[this.ropesprite].isVisible = true;
            }
            else
            {
                sLeaser.sprites[this.ropesprite].isVisible = false;
            }
            int vertexCount = (sLeaser.sprites[this.ropesprite] as TriangleMesh).vertices.Length;
            bool retracted = this.self.player.tongue.mode == Player.Tongue.Mode.Retracted;
            sLeaser.sprites[this.hooksprite].scaleX = 0.4f;
            sLeaser.sprites[this.hooksprite].scaleY = 0.3f;
            // The mesh vertices already have camPos subtracted, so the hook can be placed directly
            // at vertex 0, the rope's starting end. It is turned to point along vertex 0 minus
            // vertex 3, which is the first segment's direction away from the rope.
            sLeaser.sprites[this.hooksprite].SetPosition((sLeaser.sprites[this.ropesprite] as TriangleMesh).vertices[0]);
            sLeaser.sprites[this.hooksprite].rotation = RWCustom.Custom.VecToDeg(((sLeaser.sprites[this.ropesprite] as TriangleMesh).vertices[0] - (sLeaser.sprites[this.ropesprite] as TriangleMesh).vertices[3]).normalized);
            if (retracted)
            {
                sLeaser.sprites[this.hooksprite].isVisible = false;
            }
            else
            {
                sLeaser.sprites[this.hooksprite].isVisible = true;
            }


            if (customHalo != null)
            {
                if (Plugin.option.cfghalodisplay.Value)
                {
                    customHalo.DrawSprites(this.halosprite, sLeaser, rCam, timeStacker, camPos);
                    // currentThreat comes from the previous Update, and at the top level it blends
                    // the halo from white toward pure red.
                    customHalo.setColor = Color.Lerp(Color.white, Color.red, currentThreat);
                }
            }
        }

        public void Update()
        {
            if (customGown != null)
            {
                customGown.Update();
            }
            if (customHalo != null)
            {
                if (Plugin.option.cfghalodisplay.Value)
                {
                    customHalo.Update();
                    // Quantises threat into fifths. Example: a threat of 0.55 gives InverseLerp
                    // 0.5, times 5 is 2.5, truncated to 2, plus 1 is 3, times 0.2 is 0.6. A threat
                    // of 0 gives 0.2, and anything from 1.1 up is capped at 1.0, so the value
                    // never drops to 0.
                    currentThreat = 0.2f * Math.Min(5f, (float)((int)(Mathf.InverseLerp(0f, 1.1f, Threat)*5)+1));
                }
            }
        }


        /// <summary>
        /// Walks a null-checked chain from the player to the game. It returns 0 during game over or
        /// when any link is missing. Otherwise it prefers the music player's threat tracker.
        /// Failing that, it lazily creates a fallback ThreatDetermination on the process manager
        /// and reads its threat.
        /// </summary>
        private float Threat
        {
            get
            {
                if (this.self != null && this.self.player != null && this.self.player.abstractCreature != null && this.self.player.abstractCreature.world != null && this.self.player.abstractCreature.world.game != null)
                {
                    if (this.self.player.abstractCreature.world.game.GameOverModeActive)
                    {
                        return 0f;
                    }
                    else if (this.self.player.abstractCreature.world.game.manager != null && this.self.player.abstractCreature.world.game.manager.musicPlayer != null && this.self.player.abstractCreature.world.game.manager.musicPlayer.threatTracker != null)
                    {
                        return this.self.player.abstractCreature.world.game.manager.musicPlayer.threatTracker.currentMusicAgnosticThreat;
                    }
                    else
                    {
                        if (this.self.player.abstractCreature.world.game.manager != null && this.self.player.abstractCreature.world.game.manager.fallbackThreatDetermination == null)
                        {
                            this.self.player.abstractCreature.world.game.manager.fallbackThreatDetermination = new ThreatDetermination(0);
                        }
                        if (this.self.player.abstractCreature.world.game.manager != null && this.self.player.abstractCreature.world.game.manager.fallbackThreatDetermination != null)
                        {
                            return this.self.player.abstractCreature.world.game.manager.fallbackThreatDetermination.currentMusicAgnosticThreat;
                        }
                        return 0f;
                    }
                }
                else
                {
                    return 0f;
                }
            }
        }


        /// <summary>
        /// Maps the gown names offered by the config option to the atlas element names used for the
        /// gown sprite.
        /// </summary>
        public static Dictionary<string, string> gownType = new Dictionary<string, string>
        {
        { "Default robe", "IW-Gown" },
        { "Five Pebbles robe", "illustrations/PebblesGown" },
        { "Past Moon robe", "illustrations/DoomGown" },
        { "Shattered Moon cloak", "MoonCloakTex" },
        { "NSH robe", "illustrations/NSHGown" },
        { "SRS robe", "illustrations/SRSGown" },
        { "SOS robe", "illustrations/SOSGown" },
        };




        private WeakReference<PlayerGraphics> graphicRef;
        public FAtlas atlas;
        public string atlasPath;
        public string atlasTopName;
        public int index;
        public bool Init;

        /// <summary>
        /// Indices into sLeaser.sprites, set by InitiatSprites. A value of 0 means "not yet
        /// assigned" to the AddToContainer guards.
        /// </summary>
        public int gownsprite;
        public int ropesprite;
        public int hooksprite;
        public int halosprite;

        public Color color;

        public IWGraphics.CustomGown customGown;
        public IWGraphics.CustomHalo customHalo;

        /// <summary>
        /// Element-name prefixes that DrawSprites expects in the first ten vanilla sprite slots;
        /// the two arm slots and the two OnTop slots share a name.
        /// </summary>
        public Dictionary<int, string> bodyPartName = new Dictionary<int, string>()
        {
            { 0, "Body" },
            { 1, "Hips" },
            { 2, "Tail" },
            { 3, "Head" },
            { 4, "Legs" },
            { 5, "PlayerArm" },
            { 6, "PlayerArm" },
            { 7, "OnTop" },
            { 8, "OnTop" },
            { 9, "Face" }
        };

        /// <summary>
        /// Index of the first of the 100 pixel sprites that follow the two halo circles.
        /// </summary>
        public int firstBitSprite;
        /// <summary>
        /// Threat level in steps of 0.2, written by Update and read by DrawSprites for the halo
        /// colour.
        /// </summary>
        public float currentThreat;
        public PlayerGraphics self;
    }
}
