/*
 * Keeps up to five separate menus of up to twenty text items each, showing one menu at a time
 * through menuState with one highlighted item through curMenuItem. Items are registered with
 * addMenuItem, after which input code moves the highlight with selectNext and selectPrev. Update
 * eases the highlighted item's scale up and the others back down, and Draw renders the current
 * menu inside its own SpriteBatch Begin/End pair.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace IW
{
    class MenuEngine
    {
        static int MAX = 20;
        static int SubMenus = 5;
        private int[] menuItemCount;

        public int curMenuItem;
        /// <summary>
        /// This is the index of the visible menu, 0 to 4. Changing it does not touch curMenuItem,
        /// so the selection stays at the same index when menus switch.
        /// </summary>
        public int menuState = 0;
        private string[,] menuItems;
        private int[,] Optionable;
        private int[,] Option;
        private string[,] Options;
        private Vector2[,] pos;
        private double[,] scale;

        private Color unselected;
        private Color selected;
        private SpriteFont font;

        public MenuEngine(Color unslectedColor, Color selectedColor, SpriteFont sp)
        {
            menuItemCount = new int[SubMenus];
            menuState = 0;
            font = sp;
            menuItems = new string[SubMenus, MAX];
            pos = new Vector2[SubMenus, MAX];
            scale = new double[SubMenus, MAX];
            Optionable = new int[SubMenus, MAX];
            Options = new string[SubMenus, MAX];
            Option = new int[SubMenus, MAX];
            unselected = unslectedColor;
            selected = selectedColor;
            menuItemCount = new int[SubMenus];
            curMenuItem = 0;
        }

        /// <summary>
        /// Appends to menu n, which must be 0 to 4; items past the twentieth for the same menu are
        /// silently ignored. The post-increment on the last line advances the count only after all
        /// four arrays are written.
        /// </summary>
        public void addMenuItem(string name, Vector2 p, int n, int optionable = 0)
        {
            if (menuItemCount[n] < MAX)
            {
                menuItems[n, menuItemCount[n]] = name;
                scale[n, menuItemCount[n]] = 1;
                Optionable[n, menuItemCount[n]] = optionable;
                pos[n, menuItemCount[n]++] = p;
            }
        }

        /// <summary>
        /// Wraps from the last item to the first. On an empty menu selectNext sets 0 while
        /// selectPrev sets -1, and getSelectedName then throws.
        /// </summary>
        public void selectNext()
        {
            if (curMenuItem < menuItemCount[menuState] - 1)
                curMenuItem++;
            else
                curMenuItem = 0;
        }

        public void selectPrev()
        {
            if (curMenuItem > 0)
                curMenuItem--;
            else
                curMenuItem = menuItemCount[menuState] - 1;
        }

        public int getSelectedNum()
        {
            return curMenuItem;
        }

        public string getSelectedName()
        {
            return menuItems[menuState, curMenuItem];
        }

        /// <summary>
        /// ElapsedGameTime.Seconds is the whole-second part of the frame time, which is 0 for any
        /// frame under a second, so each step is normally 0.04. Example: the selected item goes 1,
        /// 1.04, 1.08, 1.12 and stops once it is no longer below 1.09, while the others shrink back
        /// as long as they are above 1.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < menuItemCount[menuState]; i++)
            {
                if (i == curMenuItem)
                {
                    if (scale[menuState, i] < 1.09)
                        scale[menuState, i] += 0.04 + 10 * gameTime.ElapsedGameTime.Seconds;
                }
                else
                {
                    if (scale[menuState, i] > 1 && i != curMenuItem)
                        scale[menuState, i] -= 0.04 + 10 * gameTime.ElapsedGameTime.Seconds;
                }
            }
        }

        /// <summary>
        /// Each item is shifted up and left by 11 times its scale, so a growing item creeps up and
        /// left. Begin and End are called here, so the caller must not already be inside a Begin.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            for (int i = 0; i < menuItemCount[menuState]; i++)
            {
                if (i == curMenuItem)
                {
                    Vector2 newPosition = pos[menuState, i];
                    newPosition.X -= (float)(22.0 * scale[menuState, i] / 2);
                    newPosition.Y -= (float)(22.0 * scale[menuState, i] / 2);
                    spriteBatch.DrawString(font, menuItems[menuState, i], newPosition, selected, 0, new Vector2(0, 0), (float)scale[menuState, i], SpriteEffects.None, 0);
                }
                else
                {
                    Vector2 newPosition = pos[menuState, i];
                    newPosition.X -= (float)(22.0 * scale[menuState, i] / 2);
                    newPosition.Y -= (float)(22.0 * scale[menuState, i] / 2);
                    spriteBatch.DrawString(font, menuItems[menuState, i], newPosition, unselected, 0, new Vector2(0, 0), (float)scale[menuState, i], SpriteEffects.None, 0);
                }
            }
            spriteBatch.End();
        }
    }
}
