/*
 * Draws one icon on the room camera's HUD layer, chosen by the index spriteNum. The constructor
 * fixes the index and start position. InitiateSprites builds the single sprite from the
 * SelectEmoji name and the SelectColor tint. DrawSprites then places it each frame and applies
 * visibility, scale and rotation by index. Moves and scale changes are posted through the nullable
 * setPos and setScale fields, applied once on the next Update and then cleared.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IW
{
    public class CustomEmoji : CosmeticSprite
    {
        public Vector2? setPos;
        public float? setScale;
        public string spriteName;

        /// <summary>
        /// Maps an index to a sprite name. InitiateSprites looks spriteNum up here, so an index
        /// without a key throws KeyNotFoundException. Indices 0 and 3 share a sprite, as do 1 and
        /// 4; DrawSprites tells each pair apart by scale and rotation.
        /// </summary>
        public Dictionary<int, string> SelectEmoji = new Dictionary<int, string>()
        {
            {0, "Menu_Symbol_Arrow"},
            {1, "Multiplayer_Arrow"},
            {2, "Futile_White"},
            {3, "Menu_Symbol_Arrow"},
            {4, "Multiplayer_Arrow"},
            {5, "Menu_Symbol_CheckBox"},
            {6, "Menu_Symbol_Clear_All"},
            {7, "ShelterMarker"},
            {8, "GuidanceSlugcat"},
            {9, "Symbol_DangleFruit"},
            {10, "Symbol_Spear"},
            {11, "Symbol_Rock"}
        };
        /// <summary>
        /// Optional tint per index. Any index missing here is drawn white, so only index 9 gets a
        /// tint, which is pure blue.
        /// </summary>
        public Dictionary<int, Color> SelectColor = new Dictionary<int, Color>()
        {
            {9, new Color(0,0,1f)}
        };
        public int spriteNum = 0;
        public float scale = 1f, lastScale = 1f;

        /// <summary>
        /// The position is also copied to lastPos, so the first interpolated draw starts at rest
        /// and does not slide in from the origin.
        /// </summary>
        public CustomEmoji(Vector2 pos, int sprite)
        {
            this.pos = pos;
            this.lastPos = pos;
            this.spriteNum = sprite;
        }

        public override void Update(bool eu)
        {
            base.Update(eu);
            // The request is applied after base.Update, so a posted position wins over whatever
            // pos holds for this tick. Clearing it makes the request one-shot.
            if (this.setPos != null)
            {
                this.pos = setPos.Value;
                setPos = null;
            }
            // lastScale is taken before a new scale is applied, so it keeps the previous tick's
            // value.
            this.lastScale = this.scale;

            if (this.setScale != null)
            {
                this.scale = setScale.Value;
                setScale = null;
            }
        }

        /// <summary>
        /// The argument is overwritten by spriteNum, which picks a name for indices 0 to 3. Any
        /// other index leaves spriteName as it was, which may still be null.
        /// </summary>
        public string ChooseSprite(int sprite)
        {
            sprite = this.spriteNum;
            switch (sprite)
            {
                case 0:
                    
                    if (sprite == 0)
                    {
                        spriteName = "Menu_Symbol_Arrow";
                    }
                    break;
                case 1:
                    
                    if (sprite == 1)
                    {
                        spriteName = "Menu_Symbol_Show_List";
                    }
                    break;
                case 2:
                    if (sprite == 2)
                    {
                        spriteName = "Futile_White";
                    }
                    break;
                case 3:
                    if (sprite == 3)
                    {
                        spriteName = "Multiplayer_Arrow";
                    }
                    break;
            }
            return spriteName;
        }

        public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam,FContainer newContatiner)
        {
            // A null container selects the default HUD layer. InitiateSprites always passes null,
            // so the icon starts on that layer.
            if (newContatiner == null)
            {
                newContatiner = rCam.ReturnFContainer("HUD");
            }
            base.AddToContainer(sLeaser, rCam, newContatiner);
        }

        public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            sLeaser.sprites = new FSprite[1];
            sLeaser.sprites[0] = new FSprite(SelectEmoji[spriteNum], true);
           
                if (SelectColor.ContainsKey(spriteNum))
            {
                sLeaser.sprites[0].color = SelectColor[spriteNum];
            }
                else
            {
                sLeaser.sprites[0].color = Color.white;
            }
            // The lower-left anchor makes pos the sprite's bottom-left corner rather than its
            // centre.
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
                // Index 2, the plain white sprite, is kept hidden. Every other index is shown at
                // full alpha.
                if (spriteNum == 2)
                {
                    sLeaser.sprites[i].isVisible = false;
                }
                else
                {
                    sLeaser.sprites[i].isVisible = true;
                }
                sLeaser.sprites[i].alpha = 1f;
                if (spriteNum == 1 || spriteNum == 4)
                {
                    sLeaser.sprites[i].scaleX = 0.8f;
                    sLeaser.sprites[i].scaleY = 0.8f;
                }
                else
                {
                    sLeaser.sprites[i].scaleX = 1f;
                    sLeaser.sprites[i].scaleY = 1f;
                }
                // Example: index 4 draws Multiplayer_Arrow at 0.8 scale, turned 90 degrees with
                // anchorX 1.2. Index 3 draws Menu_Symbol_Arrow at full size, turned with anchorX
                // 1. Other indices keep the anchorX of 0 from InitiateSprites and get no rotation
                // here.
                if (spriteNum == 3 || spriteNum == 4)
                {
                    sLeaser.sprites[i].rotation = 90f;
                    if (spriteNum == 4)
                    {
                        sLeaser.sprites[i].anchorX = 1.2f;
                    }
                    else
                        sLeaser.sprites[i].anchorX = 1f;
                }
            }
            base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
        }

        /// <summary>
        /// Does not call the base and changes nothing, so the tint from InitiateSprites stays as
        /// set when the room palette changes.
        /// </summary>
        public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {

        }
    }
}
