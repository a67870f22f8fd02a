/*
 * Holds two parts: a static detour layer over another object's player-graphics handlers, and a
 * blinking bar cursor drawn on the HUD. Hook_UnshackledCoop finds the private
 * PlayerGraphicsOnApplyPalette and PlayerGraphicsOnDrawSprites methods by reflection on the passed
 * instance and wraps each with a MonoMod Hook. For the players this code handles, the game's own
 * method then runs while the wrapped handler is skipped. RemoveHook undoes both detours and must
 * follow HookOn. CustomCursor keeps a tick counter that drives its blink, takes one-shot moves
 * through setPos and reapplies its colour every frame.
 */
using MonoMod.RuntimeDetour;
using System;
using System.Reflection;
using UnityEngine;

namespace IW
{
    public static class Hook_UnshackledCoop
    {
        public static void HookOn(object unshackledCoopInstance)
        {
            Hook_UnshackledCoop.hook = new Hook(unshackledCoopInstance.GetType().GetMethod("PlayerGraphicsOnApplyPalette", BindingFlags.Instance | BindingFlags.NonPublic), typeof(Hook_UnshackledCoop).GetMethod("ApplyPaletteHook", BindingFlags.Static | BindingFlags.Public));
            Hook_UnshackledCoop.hook2 = new Hook(unshackledCoopInstance.GetType().GetMethod("PlayerGraphicsOnDrawSprites", BindingFlags.Instance | BindingFlags.NonPublic), typeof(Hook_UnshackledCoop).GetMethod("DrawSpritesHook", BindingFlags.Static | BindingFlags.Public));
        }

        /// <summary>
        /// orig calls the wrapped handler on self, while origmethod is the game's
        /// PlayerGraphics.ApplyPalette chain handed to that handler. A player who has rope
        /// segments, is not Saint and has an entry in TheDoll.IWGraphics.modules gets origmethod
        /// called directly, so the wrapped handler's palette work does not run for it. Every other
        /// player goes through orig unchanged.
        /// </summary>
        public static void ApplyPaletteHook(Action<object, On.PlayerGraphics.orig_ApplyPalette, PlayerGraphics, RoomCamera.SpriteLeaser, RoomCamera, RoomPalette> orig, object self, On.PlayerGraphics.orig_ApplyPalette origmethod, PlayerGraphics playergraphics, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette roomPalette)
        {
            if (playergraphics.ropeSegments != null && playergraphics.player.SlugCatClass != MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Saint)
            {
                TheDoll.IWGraphicModule iwGraphicModule;
                if (TheDoll.IWGraphics.modules.TryGetValue(playergraphics, out iwGraphicModule))
                {
                    origmethod(playergraphics, sLeaser, rCam, roomPalette);
                    return;
                }
                orig(self, origmethod, playergraphics, sLeaser, rCam, roomPalette);
                return;
            }
            else
            {
                orig(self, origmethod, playergraphics, sLeaser, rCam, roomPalette);
                return;
            }
        }

        /// <summary>
        /// The bypass here depends on the slugcat name alone. A player whose slugcatStats.name
        /// equals Plugin.IWName draws through origmethod without the wrapped handler; all others
        /// draw through orig.
        /// </summary>
        public static void DrawSpritesHook(Action<object, On.PlayerGraphics.orig_DrawSprites, PlayerGraphics, RoomCamera.SpriteLeaser, RoomCamera, float, Vector2> orig, object self, On.PlayerGraphics.orig_DrawSprites origmethod, PlayerGraphics playergraphics, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timestacker, Vector2 camPos)
        {
            if (playergraphics.player.slugcatStats.name == TheDoll.Plugin.IWName)
            {
                origmethod(playergraphics, sLeaser, rCam, timestacker, camPos);
                return;
            }
            orig(self, origmethod, playergraphics, sLeaser, rCam, timestacker, camPos);
            return;
        }

        /// <summary>
        /// Calling this before HookOn, or a second time, throws a NullReferenceException because
        /// the fields are then null.
        /// </summary>
        public static void RemoveHook()
        {
            Hook_UnshackledCoop.hook.Dispose();
            Hook_UnshackledCoop.hook = null;
            Hook_UnshackledCoop.hook2.Dispose();
            Hook_UnshackledCoop.hook2 = null;
        }

        /// <summary>
        /// Both fields stay set from HookOn until RemoveHook. Disposing a Hook removes its detour.
        /// </summary>
        public static Hook hook;
        public static Hook hook2;
    }
    public class CustomCursor : CosmeticSprite
    {
        public Vector2? setPos;
        public Color color;
        /// <summary>
        /// Tick counter for the blink. It advances only while the cursor is in a room and wraps to
        /// 0 on reaching 6280, so it stays bounded.
        /// </summary>
        public int counter = 0;
        /// <summary>
        /// Null or true lets the blink show the bar; false hides it whatever the counter says.
        /// </summary>
        public bool? visible;
        public CustomCursor(Vector2 pos)
        {
            this.pos = pos;
            this.lastPos = pos;
            this.color = Color.white;
        }

        public override void Update(bool eu)
        {
            base.Update(eu);
            if (this.room != null)
            {
                this.counter++;
                if (this.counter == 6280)
                {
                    this.counter = 0;
                }
            }
            if (setPos!=null)
            {
                this.pos = setPos.Value;
                setPos = null;
            }
        }

        public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
        {
            if (newContatiner == null)
            {
                newContatiner = rCam.ReturnFContainer("HUD");
            }
            base.AddToContainer(sLeaser, rCam, newContatiner);
        }

        public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            sLeaser.sprites = new FSprite[1];
            sLeaser.sprites[0] = new FSprite("Futile_White", true);
            sLeaser.sprites[0].color = this.color;
            sLeaser.sprites[0].anchorX = 0;
            sLeaser.sprites[0].anchorY = 0;
            this.AddToContainer(sLeaser, rCam, null);
        }

        public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            Vector2 drawPos = Vector2.Lerp(this.lastPos, this.pos, timeStacker);
            for (int i = 0; i < sLeaser.sprites.Length; i++)
            {
                sLeaser.sprites[i].x = drawPos.x - camPos.x;
                sLeaser.sprites[i].y = drawPos.y - camPos.y;
                // The bar shows while sin(0.5 * counter) is positive, which gives a period of
                // about 12.6 ticks. At counter 1, sin 0.5 ≈ 0.48 and the bar shows; at counter 7,
                // sin 3.5 ≈ -0.35 and it hides.
                sLeaser.sprites[i].isVisible = Mathf.Sin(0.5f * counter) > 0 && visible!=false ? true : false;
                sLeaser.sprites[i].alpha = 1f;
                // Colour is reapplied each frame, so a change to the color field shows on the next
                // draw. The scaleY of 0.2 squashes the sprite to a fifth of its height, giving a
                // flat bar.
                sLeaser.sprites[i].color = color;
                sLeaser.sprites[i].scaleX = 1f;
                sLeaser.sprites[i].scaleY = 0.2f;
            }
            base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
        }

        /// <summary>
        /// Left empty, so the room palette never replaces the colour held in color.
        /// </summary>
        public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
            
        }
    }
}
