/*
 * Keeps a fixed list of up to 20 level entries, each a display name paired with a map name, and
 * draws them as a vertical, scrolling menu centred on the current selection. Callers add items,
 * move the selection with selectNext and selectPrev, call Update each frame to animate scale, then
 * Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace ZALNETRO
{
    internal class LevelSelection
    {
        //fields
        private static int MAX = 20;
        private int Width;
        private int Height;
        private int curMenuItem; 
        public int menuState = 0;
        public int menuItemCount = 0;
        public string[] menuItems;
        public string[] mapNames;
        /// <summary>
        /// Per-item text scale; items start at 1 and the selected one grows while the others shrink
        /// back toward 1.
        /// </summary>
        private double[] scale; 
        private Color unselected;
        private Color selected;
        private SpriteFont font;
        //constructors
        public LevelSelection(Color unslectedColor, Color selectedColor, SpriteFont sp, int width, int height)
        {
            Height = height;
            Width = width;
            font = sp;
            menuItems = new string[MAX];
            mapNames = new string[MAX];
            scale = new double[MAX]; 
            unselected = unslectedColor;
            selected = selectedColor;
            menuItemCount = 0;
            curMenuItem = 0;
        }

        //methods
        public void addMenuItem(string name, string mapname)
        {
            // Items past the 20th are silently dropped, so menuItemCount never exceeds MAX.
            if (menuItemCount < MAX)
            {
                mapNames[menuItemCount] = mapname;
                menuItems[menuItemCount] = name;
                scale[menuItemCount] = 1;
                menuItemCount++;
            }
        }

        public void selectNext()
        {
            curMenuItem++;
            // Clamps at the last item; with no items the index goes to 1 and straight back to 0.
            if (curMenuItem > menuItemCount - 1) curMenuItem--;
        }

        public void selectPrev()
        {
            curMenuItem--;
            if (curMenuItem < 0) curMenuItem++;
        }
        public int getSelectedNum()
        {
            return curMenuItem;
        }
        public string getSelectedName()
        {
            // With no items added this returns the unset first slot, which is null.
            return menuItems[curMenuItem];
        }

        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < menuItemCount; i++)
            {
                if (i == curMenuItem)
                {
                    // Growth stops once scale reaches 1.09, so it overshoots that mark by at most
                    // one step.
                    if (scale[i] < 1.09f) scale[i] += 0.04 + 10*(gameTime.ElapsedGameTime.Seconds);
                }
                else
                    if (scale[i] > 1 && i != curMenuItem) scale[i] -= 0.04 + 10 * (gameTime.ElapsedGameTime.Seconds); 
            }
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            Color ctd;
            // Draws a window from two items above the selection to four below, skipping indices
            // outside 0..menuItemCount-1.
            for (int i = -2; i < 5; i++)
            {
                if (i == 0) ctd = selected;
                else ctd = unselected;
                if (i + curMenuItem > -1 && i + curMenuItem < menuItemCount)
                {
                    // Rows are 50 px apart; opacity factor is (4-|i|)/5+0.2, so i=0 gives 1.0,
                    // i=±2 gives 0.6 and i=4 gives 0.2.
                    spriteBatch.DrawString(font, menuItems[curMenuItem + i], new Vector2(Width / 2-50, Height / 2+i*50),ctd * ((4-Math.Abs(i))/ 5f + 0.2f),0,new Vector2(0,0),(float)scale[curMenuItem + i],0,0);
                }
            }
            spriteBatch.End();
        }
    }
}
