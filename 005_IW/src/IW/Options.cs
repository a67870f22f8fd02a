/*
 * Holds the game's settings (language, resolution, full screen, music volume and effects volume)
 * and draws the settings menu that edits them. The constructor scans the Language folder, and
 * loadSettings and saveSettings then move the values to and from config.cfg. The change methods
 * step a setting left or right by wrapping or clamping, the select methods and Update move and
 * animate the highlight, and Draw shows each setting's current value beside its item. Item
 * positions 0 to 4 are tied to specific settings.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace IW
{
    class Options
    {
        static int MAX = 20;
        private int menuItemCount = 0;
        private int Width;

        private int curMenuItem;
        private string[] menuItems;
        private string yes, no;

        /// <summary>
        /// This list is supplied by the caller; resolution is an index into it.
        /// </summary>
        public List<Vector2> resolutions;
        public string[] mapNames;
        /// <summary>
        /// languages holds display names and languageFiles the matching file paths at the same
        /// index; language indexes both.
        /// </summary>
        private List<string> languages;
        private List<string> languageFiles;
        private double[] scale;
        private Vector2[] pos;

        private Color unselected;
        private Color selected;
        private SpriteFont font;

        public bool fullScreen = false;
        /// <summary>
        /// The change methods keep both volumes within 0 to 10, and Draw shows them multiplied by
        /// 10.
        /// </summary>
        public int musicVolume = 5;
        public int sfxVolume = 10; 
        public int language = 1;
        public int resolution = 0;

        public Options(Color unselectedColor, Color selectedColor, SpriteFont sp, int width, string ayes, string ano, List<Vector2> res)
        {
            resolutions = res;
            yes = ayes;
            no = ano;
            Width = width;
            pos = new Vector2[MAX];
            font = sp;
            menuItems = new string[MAX];
            mapNames = new string[MAX];
            scale = new double[MAX];
            unselected = unselectedColor;
            selected = selectedColor;
            menuItemCount = 0;
            curMenuItem = 0;
            prepareLanguages();
        }
        public void loadSettings()
        {
            int count = 0;
            int width = 0;
            using (StreamReader sr = new StreamReader("config.cfg"))
            {
                string line = sr.ReadLine();
                while (line != null)
                {
                    switch(count)
                    {
                        case 0:
                            // A language name that matches no file leaves language unchanged.
                            for (int i = 0; i < languageFiles.Count; i++)
                            {
                                // "Language: English" becomes "Language/English.iwl" (with the
                                // system's separator), which must match a path returned by
                                // Directory.GetFiles("Language").
                                if (languageFiles[i].Equals(Path.Combine("Language", line.Remove(0, 10) + ".iwl")))
                                {
                                    language = i;
                                    break;
                                }
                            }
                            break;
                        case 1:
                            // The width is held until the height line is read, because a
                            // resolution is looked up only as a width-height pair.
                            width = int.Parse(line.Remove(0, 7));
                            break;
                        case 2:
                            int height = int.Parse(line.Remove(0, 8));
                            for (int i = 0; i < resolutions.Count; i++)
                            {
                                // A pair that is not in resolutions leaves resolution unchanged.
                                // Example: "Width: 1280" followed by "Height: 720" selects the
                                // index of (1280, 720) if the list contains it.
                                if(new Vector2(width, height).Equals(resolutions[i]))
                                {
                                    resolution = i;
                                    break;
                                }
                            }
                            break;
                        case 3:
                            fullScreen = bool.Parse(line.Remove(0, 12));
                            break;
                        case 4:
                            musicVolume = int.Parse(line.Remove(0, 7));
                            break;
                        case 5:
                            sfxVolume = int.Parse(line.Remove(0, 5));
                            break;
                    }
                    line = sr.ReadLine();
                    count++;
                }
                sr.Close();
            }
        }

        /// <summary>
        /// Writes the same six lines, in the same order, that loadSettings reads back by position.
        /// The language is saved by name rather than by index, and loadSettings matches that name
        /// against the files found at startup.
        /// </summary>
        public void saveSettings()
        {
            TextWriter tw = new StreamWriter("config.cfg");
            // Writes the language file path without its "Language/" prefix (9 characters) and its
            // ".iwl" extension (4 characters). Example: "Language/English.iwl" is written as
            // "English", which is the form loadSettings expects.
            tw.WriteLine("Language: " + languageFiles[language].Remove(languageFiles[language].Length-4).Remove(0,9));
            // The resolution components are floats; whole values such as 1280 print without a
            // decimal part, so int.Parse in loadSettings can read them back.
            tw.WriteLine("Width: " + resolutions[resolution].X);
            tw.WriteLine("Height: " + resolutions[resolution].Y);
            tw.WriteLine("Fullscreen: " + fullScreen.ToString());
            tw.WriteLine("Music: " + musicVolume.ToString());
            tw.WriteLine("SFX: " + sfxVolume.ToString());
            tw.Close();
        }

        /// <summary>
        /// Keeps only files whose names end in "iwl" and uses each file's first line, minus its
        /// first six characters, as the display name. Both lists grow together, so their indices
        /// stay aligned. A missing Language folder throws from Directory.GetFiles, and an empty
        /// language file throws when its null first line is trimmed.
        /// </summary>
        private void prepareLanguages()
        {
            languageFiles = new List<string>();
            languages = new List<string>();
            string[] files = Directory.GetFiles("Language");
            for (int i = 0; i < files.Length; i++)
            {
                if (files[i].EndsWith("iwl"))
                {
                    languageFiles.Add(files[i]);
                    using (StreamReader sr = new StreamReader(files[i]))
                    {
                        string line = sr.ReadLine();
                        languages.Add(line.Remove(0, 6));
                    }
                }
            }
        }

        /// <summary>
        /// Items past the twentieth are silently ignored. Draw attaches values by item index, so
        /// items must be added in the order language, resolution, full screen, music, effects.
        /// </summary>
        public void addMenuItem(string name, Vector2 position)
        {
            if (menuItemCount < MAX)
            {
                pos[menuItemCount] = position;
                menuItems[menuItemCount] = name;
                scale[menuItemCount] = 1;
                menuItemCount++;
            }
        }

        /// <summary>
        /// The wrap compares with Count exactly, so it holds for steps of -1 or +1. Example: with
        /// three resolutions, 2 + 1 = 3 wraps to 0, and 0 - 1 wraps to 2.
        /// </summary>
        public void changeResolution(int p)
        {
            resolution += p;
            if (resolution == resolutions.Count)
                resolution = 0;
            else
                if (resolution < 0)
                    resolution = resolutions.Count - 1;
        }

        /// <summary>
        /// Volumes clamp rather than wrap: 10 + 1 stays 10, and 0 - 1 stays 0.
        /// </summary>
        public void changeMusicVolume(int p)
        {
            musicVolume += p;
            if (musicVolume > 10)
                musicVolume = 10;
            if (musicVolume < 0)
                musicVolume = 0;
        }
        public void changeSFXVolume(int p)
        {
            sfxVolume += p;
            if (sfxVolume > 10)
                sfxVolume = 10;
            if (sfxVolume < 0)
                sfxVolume = 0;
        }

        /// <summary>
        /// Any non-zero step flips the flag, so left and right both toggle it, and 0 leaves it
        /// alone.
        /// </summary>
        public void changeFullScreen(int p)
        {
            if (p != 0)
            {
                if (fullScreen)
                    fullScreen = false;
                else
                    fullScreen = true;
            }
        }

        /// <summary>
        /// Wraps in the same way as changeResolution, over the languages found at construction.
        /// </summary>
        public void changeLanguage(int p)
        {
            language += p;
            if (language == languages.Count)
                language = 0;
            else if (language < 0)
                language = languages.Count - 1;
        }

        /// <summary>
        /// Returns the language's file path, not its display name.
        /// </summary>
        public string getLanguage()
        {
            return languageFiles[language];
        }

        public Vector2 getResolution()
        {
            return resolutions[resolution];
        }

        /// <summary>
        /// Wraps from the last item to the first. With no items, selectNext gives 0 and selectPrev
        /// gives -1.
        /// </summary>
        public void selectNext()
        {
            curMenuItem++;
            if (curMenuItem > menuItemCount - 1)
                curMenuItem = 0;
        }

        public void selectPrev()
        {
            curMenuItem--;
            if (curMenuItem < 0)
                curMenuItem = menuItemCount - 1;
        }

        public int getSelectedNum()
        {
            return curMenuItem;
        }

        public string getSelectedName()
        {
            return menuItems[curMenuItem];
        }

        /// <summary>
        /// Uses the same easing as the main menu. Each frame moves the scale by 0.04 plus ten times
        /// the whole seconds elapsed, growing the selected item until it reaches 1.09 or more and
        /// shrinking the others while they are above 1.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < menuItemCount; i++)
            {
                if (i == curMenuItem)
                {
                    if (scale[i] < 1.09)
                        scale[i] += 0.04 + 10 * gameTime.ElapsedGameTime.Seconds;
                }
                else
                {
                    if (scale[i] > 1 && i != curMenuItem)
                        scale[i] -= 0.04 + 10 * gameTime.ElapsedGameTime.Seconds;
                }
            }
        }

        /// <summary>
        /// Items 0 to 4 are each followed, 250 pixels right of their scaled position, by the
        /// current value in angle brackets: the language name, width x height, the yes or no
        /// string, and the two volumes times 10. Other items show only their label. The selected
        /// and unselected branches differ only in color.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            for (int i = 0; i < menuItemCount; i++)
            {
                if (i == curMenuItem)
                {
                    Vector2 newPosition = pos[i];
                        newPosition.X -= (float)(22.0 * scale[i] / 2);
                        newPosition.Y -= (float)(22.0 * scale[i] / 2);
                    spriteBatch.DrawString(font, menuItems[i], newPosition, selected, 0, new Vector2(0, 0), (float)scale[i], SpriteEffects.None, 0);
                    if(i == 3)
                        spriteBatch.DrawString(font, "< " + (musicVolume*10).ToString() + " >", newPosition+new Vector2 (250.0f, 0), selected);
                    else
                        if (i == 4)
                            spriteBatch.DrawString(font, "< " + (sfxVolume*10).ToString() + " >", newPosition + new Vector2(250.0f, 0), selected);
                        else                    
                            if (i == 0)
                                spriteBatch.DrawString(font, "< " + languages[language] + " >", newPosition + new Vector2(250.0f, 0), selected);
                            else 
                                if(i == 1)
                                    spriteBatch.DrawString(font, "< " + resolutions[resolution].X.ToString() + "x" + resolutions[resolution].Y.ToString() + " >", newPosition + new Vector2(250.0f, 0), selected);
                                else
                                    if(i == 2)
                                    {
                                        // The yes and no strings here are the ones passed to the
                                        // constructor.
                                        string state;
                                        if (fullScreen)
                                            state = yes;
                                        else
                                            state = no;
                                        spriteBatch.DrawString(font, "< " + state + " >", newPosition + new Vector2(250.0f, 0), selected);
                                    }

                }
                else
                {
                    Vector2 newPosition = pos[i];
                    newPosition.X -= (float)(22.0 * scale[i] / 2);
                    newPosition.Y -= (float)(22.0 * scale[i] / 2);
                    spriteBatch.DrawString(font, menuItems[i], newPosition, unselected, 0, new Vector2(0, 0), (float)scale[i], SpriteEffects.None, 0);
                    if (i == 3)
                        spriteBatch.DrawString(font, "< " + (musicVolume * 10).ToString() + " >", newPosition + new Vector2(250.0f, 0), unselected);
                    else
                        if (i == 4)
                            spriteBatch.DrawString(font, "< " + (sfxVolume * 10).ToString() + " >", newPosition + new Vector2(250.0f, 0), unselected);
                        else
                            if (i == 0)
                                spriteBatch.DrawString(font, "< " + languages[language] + " >", newPosition + new Vector2(250.0f, 0), unselected);
                            else
                                if (i == 1)
                                    spriteBatch.DrawString(font, "< " + resolutions[resolution].X.ToString() + "x" + resolutions[resolution].Y.ToString() + " >", newPosition + new Vector2(250.0f, 0), unselected);
                                else
                                    if (i == 2)
                                    {
                                        string state;
                                        if (fullScreen)
                                            state = yes;
                                        else
                                            state = no;
                                        spriteBatch.DrawString(font, "< " + state + " >", newPosition + new Vector2(250.0f, 0), unselected);
                                    }
                }
            }
            spriteBatch.End();
        }
    }
}
