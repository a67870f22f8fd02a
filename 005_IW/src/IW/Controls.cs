/*
 * Edits and stores keyboard bindings through an on-screen list of up to 20 labels. The caller adds
 * labels with addMenuItem and moves the highlight with selectNext and selectPrev. To rebind, the
 * caller puts the pressed key in keys[0] and calls scan, which binds it to the highlighted slot
 * and clears scanning. Update animates each label's scale toward its highlight state, and Draw
 * renders every label with its bound key beside it. The constructor loads saved bindings, and
 * saveSettings writes them back.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Microsoft.Xna.Framework.Audio;

namespace IW
{
    /// <summary>
    /// Key-binding menu. Menu item i edits controls[i + 1]; slot 0 is never loaded or saved.
    /// </summary>
    class Controls
    {
        /// <summary>
        /// Index of the highlighted label; scan binds slot curMenuItem + 1 and Draw colours this
        /// label.
        /// </summary>
        private int curMenuItem;
        private string[] menuItems;
        /// <summary>
        /// Per-label draw scale, 1 at rest and raised by Update while the label is highlighted.
        /// </summary>
        double[] scale;

        Vector2[] pos;

        Color unselected;
        /// <summary>
        /// Only keys[0] is read, by scan, so the array must be assigned before scan runs.
        /// </summary>
        public Keys[] keys;
        Color selected;
        Color scaning;
        public bool scanning;
        SpriteFont font;
        private int menuItemCount = 0;
        public bool fullScreen = false;
        
        /// <summary>
        /// Capacity of pos, menuItems and scale; addMenuItem ignores labels past this count.
        /// </summary>
        static int MAX = 20;

        public List<Keys> controls = new List<Keys>();
      
       
        public Controls(Color unselectedColor,Color selectedColor,Color scaningColor,SpriteFont sp)
        {

            // The list needs all eleven entries before loadSettings runs, because it assigns by
            // index instead of adding; the defaults for slots 1 to 10 are replaced by whatever it
            // reads.
            controls.Add(Keys.Back);
            controls.Add(Keys.Up);
            controls.Add(Keys.Right);
            controls.Add(Keys.Down);
            controls.Add(Keys.Left);
            controls.Add(Keys.Q);
            controls.Add(Keys.W);
            controls.Add(Keys.E);
            controls.Add(Keys.R);
            controls.Add(Keys.I);
            controls.Add(Keys.K);

            pos = new Vector2[MAX];
            font = sp;
            menuItems = new string[MAX];
            scale = new double[MAX];
            scaning = scaningColor;
            unselected = unselectedColor;
            selected = selectedColor;
            menuItemCount = 0;
            curMenuItem = 0;


           loadSettings();

            

        }
        public void loadSettings()
        {
            string str;
            str = "X";
            // controls.cfg must exist with ten Keys names (slots 1 to 10); a missing file, short
            // file or unknown name throws, and the constructor calls this.
            using (StreamReader sr = new StreamReader("controls.cfg"))
            {

                // Exactly ten lines are read; anything after the tenth is ignored.
                for (int i = 0; i < 10; i++)
                {
                   
                   str= sr.ReadLine();
                   controls[i + 1] = (Keys)Enum.Parse(typeof(Keys), str);
                }
                sr.Close();
            }
        }
        public void saveSettings()
        {
            // Writes slots 1 to 10 in the order loadSettings reads them; unbound slots are written
            // as None, which parses back.
            TextWriter tw = new StreamWriter("controls.cfg");
            
            for (int i = 1; i < 11; i++)
            {
                
                tw.WriteLine(controls[i]);
                
            }
            tw.Close();
            
        }
       public void addMenuItem(string name,Vector2 position)
        {
            if (menuItemCount < MAX)
            {
                pos[menuItemCount] = position;
                menuItems[menuItemCount] = name;
                scale[menuItemCount] = 1;
                menuItemCount++;
            }


        }

       public void selectNext()
       {
           curMenuItem++;
           // Wraps past the end, e.g. with 4 labels index 3 goes back to 0.
           if (curMenuItem > menuItemCount-1) curMenuItem = 0;
           
       }
       public void selectPrev()
       {

           curMenuItem--;
           // From index 0 this jumps to the last label, e.g. 3 with 4 labels.
           if (curMenuItem <0) curMenuItem = menuItemCount-1;
           
       }
       public void scan()
       {
           
           // Escape ends scanning with no change; Enter neither binds nor ends scanning.
           if (keys[0] == Keys.Escape) scanning = false;
           else if (keys[0] == Keys.Enter);
           else
           {
               // Clears every slot already holding the new key, so each key is bound at most once;
               // e.g. binding Down to slot 1 while slot 3 holds Down leaves slot 3 as None, drawn
               // as -.
               for (int i = 1; i < 11; i++)
               {

                   if (controls[i] == keys[0]) controls[i] = Keys.None;
                  
               }
               controls[curMenuItem+1] = keys[0];
               
               scanning = false;
           }
           

       }
       public int getSelectedNum()
       {
           return curMenuItem;
       }
       public void Update(GameTime gameTime)
       {
           for (int i = 0; i < menuItemCount; i++)
           {
               
               if (i == curMenuItem)
               {

                   // ElapsedGameTime.Seconds is the whole-seconds part, so with frames under one
                   // second the step is 0.04: 1, 1.04, 1.08, 1.12, then growth stops because 1.12
                   // is not below 1.09.
                   if (scale[i] < 1.09f) scale[i] += 0.04 + 10 * gameTime.ElapsedGameTime.Seconds;

               }
               else if (scale[i] > 1 && i != curMenuItem) scale[i] -= 0.04 + 10 * gameTime.ElapsedGameTime.Seconds;
           }

       }

       public void Draw(SpriteBatch spriteBatch)
       {

           // Begins and ends its own batch, so the caller must not have one open.
           spriteBatch.Begin();

           for (int i = 0; i < menuItemCount; i++)
           {
               Vector2 position = pos[i];


               Color selColor;
              
               if (i == curMenuItem)
               {
                   if (scanning) selColor = scaning; else selColor = selected;
                   
                   // Shifts the label up and left by 11 × scale pixels, e.g. 11 at scale 1 and
                   // about 12.3 at 1.12.
                   position.X -= (float)(22 * scale[i] / 2);
                   position.Y -= (float)(22 * scale[i] / 2);
                   spriteBatch.DrawString(font, menuItems[i], position,
                       selColor, 0,
                       new Vector2(0, 0), (float)scale[i],
                       SpriteEffects.None, 0);
               }
               else

               {
                   selColor = unselected;
                   position.X -= (float)(22 * scale[i] / 2);
                   position.Y -= (float)(22 * scale[i] / 2);
                   spriteBatch.DrawString(font, menuItems[i], position,
                       unselected, 0,
                       new Vector2(0, 0), (float)scale[i],SpriteEffects.None, 0);
               }
             // The key name is drawn 250 pixels right of the shifted label position, in the
             // label's colour but at scale 1.
             string s =  controls[1+i].ToString();
             if (s == "None") s = "-";
             spriteBatch.DrawString(font, s,position+new Vector2(250,0),
                         selColor);
           }
         
           spriteBatch.End();
       }
    }
}
