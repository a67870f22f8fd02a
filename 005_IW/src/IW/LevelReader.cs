/*
 * Reads a level file line by line and turns it into public fields: a start position, a soundtrack
 * and texture name, lists of enemy, object and text entries, and an integer grid. The constructor
 * first buffers every line, then walks them once with a mode value. A header line starting with
 * '#' picks a section, lines inside a section fill a single reused record for that kind, and
 * '#End' appends that record to its list and returns to mode 0. Map lines are collected during the
 * walk and become the grid only after every line is read, with rows flipped so the file's last map
 * row becomes y = 0.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Intelligent_Arena;

namespace IW
{
    class LevelReader
    {
        private List<string> Lines;
        private string Path;

        /// <summary>
        /// Set by a '#Position' line; it stays (1, 1) when the file has none.
        /// </summary>
        public Vector2 Position = new Vector2(1, 1);
        public List<EnemyInfo> EnemyInfos;
        public List<ObjectInfo> ObjectInfos;
        public List<TextInfo> TextInfos;
        /// <summary>
        /// Keeps "#nosong" when the file has no '#Soundtrack' line.
        /// </summary>
        public string Song = "#nosong";
        /// <summary>
        /// Stays null when the file has no '#Texture' line.
        /// </summary>
        public string Texture;
        /// <summary>
        /// Indexed [x, y], with x running along a map row and y counted upward from the last map
        /// line of the file; filled at the end of the constructor.
        /// </summary>
        public int[,] Map;
        public int red = 0;

        public LevelReader(string Name)
        {
            // Name is a bare level name: "level1" opens Maps/level1.iwm relative to the working
            // directory. A missing file throws from the StreamReader.
            Path = System.IO.Path.Combine("Maps", Name + ".iwm");
            Lines = new List<string>();
            using (StreamReader sr = new StreamReader(Path))
            {
                String line;
                while ((line = sr.ReadLine()) != null)
                {
                    Lines.Add(line);
                }
            }
            // mode is 0 outside any section, 1 for '#Map', 2 for '#Enemy', 3 for '#Object' and 4
            // for '#Text'. maxlines counts the map rows stored in outlines.
            int mode = 0;
            int maxlines = 0;
            // One record per section kind is reused for every block of that kind, so fields a
            // block does not set keep what the previous block left. Enemy fields are never reset,
            // object blocks reset only Target, Label, Solid, Rotation and Movable, and text blocks
            // only Offset, Speed, Duration and Direction.
            EnemyInfo EnemyInfo = new EnemyInfo();
            EnemyInfos = new List<EnemyInfo>();
            ObjectInfo ObjectInfo = new ObjectInfo();
            ObjectInfos = new List<ObjectInfo>();
            TextInfo TextInfo = new TextInfo();
            TextInfos = new List<TextInfo>();
            // Map rows are buffered because the grid's size is known only after the whole file is
            // read; a 2001st map line throws IndexOutOfRangeException.
            string[] outlines = new string[2000];

            // Each line is first handled by the current section and then checked against the
            // header prefixes below. A header therefore switches mode even inside an unfinished
            // section, and that unfinished block is dropped, since records are added only at
            // '#End'.
            foreach (string line in Lines)
            {
                if (mode > 0)
                {
                    // '#End' is checked before the section handlers and sets mode to 0, so the
                    // '#End' line itself is neither parsed as content nor stored as a map row.
                    if (line.StartsWith ("#End"))
                    {
                        if(mode == 2)
                            EnemyInfos.Add(EnemyInfo);
                        if (mode == 3)
                        {
                            // An object of type "End" is made non-solid when its block closes,
                            // overriding any 'Solid' line in the block.
                            if (ObjectInfo.Type == "End")
                                ObjectInfo.Solid = false;
                            // The stored rotation is 360 minus the file value: 90 becomes 270, and
                            // 0 becomes 360.
                            ObjectInfo.Rotation = 360 - ObjectInfo.Rotation;
                            ObjectInfos.Add(ObjectInfo);
                        }
                        if(mode == 4)
                            TextInfos.Add(TextInfo);
                        mode = 0;
                    }
                    if (mode == 1)
                    {
                        // Rows are copied verbatim. Rows from several '#Map' sections are appended
                        // to one another, because maxlines is never reset.
                        outlines[maxlines] = line;
                        maxlines++;
                    }
                    if (mode == 2)
                    {
                        if (line.StartsWith("Type: "))
                        {
                            EnemyInfo.Type = line.Remove(0, 6);
                        }
                        if (line.StartsWith("Position: "))
                        {
                            // Position lines have the form "Position: X Y". X is read digit by
                            // digit from index 10 (each char minus 48, the code of '0'), and the
                            // branch is chosen by where the space after X falls, so X may have one
                            // to four digits. Y is the rest of the line, and float.Parse accepts
                            // its leading space. Example: in "Position: 12 5", index 11 holds '2'
                            // and index 12 a space, so X = 1*10 + 2 = 12 and Y = 5. A five-digit X
                            // matches no branch and leaves the position unchanged.
                            if (line[11] == ' ')
                            {
                                EnemyInfo.Position.X = line[10] - 48;
                                EnemyInfo.Position.Y = float.Parse(line.Remove(0, 11));
                            }
                            else
                                if (line.Length >= 13 && line[12] == ' ')
                                {
                                    EnemyInfo.Position.X = (line[10] - 48) * 10 + line[11] - 48;
                                    EnemyInfo.Position.Y = float.Parse(line.Remove(0, 12));
                                }
                                else
                                    if (line.Length >= 14 && line[13] == ' ')
                                    {
                                        EnemyInfo.Position.X = (line[10] - 48) * 100 + (line[11] - 48) * 10 + line[12] - 48;
                                        EnemyInfo.Position.Y = float.Parse(line.Remove(0, 13));
                                    }
                                    else
                                        if (line.Length >= 15 && line[14] == ' ')
                                        {
                                            EnemyInfo.Position.X = (line[10] - 48) * 1000 + (line[11] - 48) * 100 + (line[12] - 48) * 10 + line[13] - 48;
                                            EnemyInfo.Position.Y = float.Parse(line.Remove(0, 14));
                                        }
                        }
                        // This matches any line that starts with "Aggro". Removing six characters
                        // from "Aggro: 5" leaves " 5", which int.Parse accepts with its leading
                        // space.
                        if (line.StartsWith("Aggro"))
                        {
                            EnemyInfo.Aggro = int.Parse(line.Remove(0, 6));
                        }

                    } 
                    // Unlike the enemy and text sections, object fields are tested as one else-if
                    // chain, so each line sets at most one field.
                    if (mode == 3)
                    {
                        if (line.StartsWith("Type: "))
                        {
                            ObjectInfo.Type = line.Remove(0, 6);
                            // Type defaults are applied when the Type line is read. A later
                            // 'Solid' or 'Movable' line overrides them, and an earlier one is
                            // overridden by them.
                            switch (ObjectInfo.Type)
                            {
                                case "Button":
                                    ObjectInfo.Solid = false;
                                    break;
                                case "Door":
                                    ObjectInfo.Solid = false;
                                    break;
                                case "Reset":
                                    ObjectInfo.Solid = false;
                                    break;
                                case "Ball":
                                    ObjectInfo.Movable = true;
                                    break;
                            }
                        }
                        else
                            if (line.StartsWith("Position: "))
                            {
                                // This uses the same "Position: X Y" layout and digit decoding as
                                // the enemy section.
                                if (line[11] == ' ')
                                {
                                    ObjectInfo.Position.X = line[10] - 48;
                                    ObjectInfo.Position.Y = float.Parse(line.Remove(0, 11));
                                }
                                else
                                    if (line.Length >= 13 && line[12] == ' ')
                                    {
                                        ObjectInfo.Position.X = (line[10] - 48) * 10 + line[11] - 48;
                                        ObjectInfo.Position.Y = float.Parse(line.Remove(0, 12));
                                    }
                                    else
                                        if (line.Length >= 14 && line[13] == ' ')
                                        {
                                            ObjectInfo.Position.X = (line[10] - 48) * 100 + (line[11] - 48) * 10 + line[12] - 48;
                                            ObjectInfo.Position.Y = float.Parse(line.Remove(0, 13));
                                        }
                                        else
                                            if (line.Length >= 15 && line[14] == ' ')
                                            {
                                                ObjectInfo.Position.X = (line[10] - 48) * 1000 + (line[11] - 48) * 100 + (line[12] - 48) * 10 + line[13] - 48;
                                                ObjectInfo.Position.Y = float.Parse(line.Remove(0, 14));
                                            }
                            }
                        else if (line.StartsWith("Movable"))
                        {
                            // Removing eight characters from "Movable: true" leaves " true", which
                            // bool.Parse accepts.
                            ObjectInfo.Movable = bool.Parse(line.Remove(0, 8));
                        }
                        else if (line.StartsWith("Solid"))
                        {
                            ObjectInfo.Solid = bool.Parse(line.Remove(0, 6));
                        }
                        else if (line.StartsWith("Rotation"))
                        {
                            // Removing nine characters from "Rotation: 90" leaves " 90", which
                            // int.Parse accepts.
                            ObjectInfo.Rotation = int.Parse(line.Remove(0, 9));
                        }
                        else if (line.StartsWith("Label"))
                        {
                            ObjectInfo.Label = line.Remove(0, 7);
                        }
                        else if (line.StartsWith("Target"))
                        {
                            ObjectInfo.Target = line.Remove(0, 8);
                        }
                    }
                    if (mode == 4)
                    {
                        if (line.StartsWith("Label: "))
                        {
                            // Here the label is parsed as an integer, unlike the object label,
                            // which is kept as text.
                            TextInfo.Label = int.Parse(line.Remove(0, 7));
                        }
                        if (line.StartsWith("Position: "))
                        {
                            // This uses the same "Position: X Y" layout and digit decoding as the
                            // enemy section.
                            if (line[11] == ' ')
                            {
                                TextInfo.Position.X = line[10] - 48;
                                TextInfo.Position.Y = float.Parse(line.Remove(0, 11));
                            }
                            else
                                if (line.Length >= 13 && line[12] == ' ')
                                {
                                    TextInfo.Position.X = (line[10] - 48) * 10 + line[11] - 48;
                                    TextInfo.Position.Y = float.Parse(line.Remove(0, 12));
                                }
                                else
                                    if (line.Length >= 14 && line[13] == ' ')
                                    {
                                        TextInfo.Position.X = (line[10] - 48) * 100 + (line[11] - 48) * 10 + line[12] - 48;
                                        TextInfo.Position.Y = float.Parse(line.Remove(0, 13));
                                    }
                                    else
                                        if (line.Length >= 15 && line[14] == ' ')
                                        {
                                            TextInfo.Position.X = (line[10] - 48) * 1000 + (line[11] - 48) * 100 + (line[12] - 48) * 10 + line[13] - 48;
                                            TextInfo.Position.Y = float.Parse(line.Remove(0, 14));
                                        }
                        }
                        if (line.StartsWith("Offset: "))
                        {
                            // Offset uses the Position digit decoding shifted two places left,
                            // because "Offset: " is eight characters and X starts at index 8.
                            // Example: in "Offset: 5 3", index 9 is a space, so X = 5 and Y =
                            // float.Parse(" 3") = 3.
                            if (line[9] == ' ')
                            {
                                TextInfo.Offset.X = line[8] - 48;
                                TextInfo.Offset.Y = float.Parse(line.Remove(0, 9));
                            }
                            else
                                if (line.Length >= 11 && line[10] == ' ')
                                {
                                    TextInfo.Offset.X = (line[8] - 48) * 10 + line[9] - 48;
                                    TextInfo.Offset.Y = float.Parse(line.Remove(0, 10));
                                }
                                else
                                    if (line.Length >= 12 && line[11] == ' ')
                                    {
                                        TextInfo.Offset.X = (line[8] - 48) * 100 + (line[9] - 48) * 10 + line[10] - 48;
                                        TextInfo.Offset.Y = float.Parse(line.Remove(0, 11));
                                    }
                                    else
                                        if (line.Length >= 13 && line[12] == ' ')
                                        {
                                            TextInfo.Offset.X = (line[8] - 48) * 1000 + (line[9] - 48) * 100 + (line[10] - 48) * 10 + line[11] - 48;
                                            TextInfo.Offset.Y = float.Parse(line.Remove(0, 13));
                                        }
                        }
                        // This matches any line that starts with "Speed"; seven characters are
                        // removed, so "Speed: 4" yields "4".
                        if (line.StartsWith("Speed"))
                        {
                            TextInfo.Speed = int.Parse(line.Remove(0, 7));
                        }
                        if (line.StartsWith("Direction: "))
                        {
                            TextInfo.Direction = int.Parse(line.Remove(0, 11));
                        }

                        if (line.StartsWith("Duration: "))
                        {
                            TextInfo.Duration = int.Parse(line.Remove(0, 10));
                        }
                    }

                }    
                // Header checks run on every line in every mode. '#Texture' is tested before
                // '#Text' because it also starts with "#Text"; in the other order, every texture
                // line would open a text block.
                if (line.StartsWith("#Map"))
                {
                    // Map mode takes effect from the next line, so the '#Map' line itself is not
                    // stored as a row.
                    mode = 1;
                }
                else if (line.StartsWith("#Enemy"))
                {
                    mode = 2;
                }
                else if (line.StartsWith("#Object"))
                {
                    // This resets part of the reused object record. Type and Position carry over
                    // from the previous object when a block omits them.
                    mode = 3;
                    ObjectInfo.Target = "#notarget";
                    ObjectInfo.Label = "#nolabel";
                    ObjectInfo.Solid = true;
                    ObjectInfo.Rotation = 0;
                    ObjectInfo.Movable = false;
                }
                else if (line.StartsWith("#Soundtrack"))
                {
                    // Removes "#Soundtrack " (twelve characters) and keeps the rest as the song
                    // name.
                    Song = line.Remove(0, 12);
                }
                else if (line.StartsWith("#Texture"))
                {
                    Texture = line.Remove(0, 9);
                }
                else if (line.StartsWith("#Position"))
                {
                    // "#Position " is also ten characters, so X starts at index 10 and the same
                    // one-to-four-digit decoding as 'Position:' applies.
                    if (line[11] == ' ')
                    {
                        Position.X = line[10] - 48;
                        Position.Y = float.Parse(line.Remove(0, 11));
                    }
                    else
                        if (line.Length >= 13 && line[12] == ' ')
                        {
                            Position.X = (line[10] - 48) * 10 + line[11] - 48;
                            Position.Y = float.Parse(line.Remove(0, 12));
                        }
                        else
                            if (line.Length >= 14 && line[13] == ' ')
                            {
                                Position.X = (line[10] - 48) * 100 + (line[11] - 48) * 10 + line[12] - 48;
                                Position.Y = float.Parse(line.Remove(0, 13));
                            }
                            else
                                if (line.Length >= 15 && line[14] == ' ')
                                {
                                    Position.X = (line[10] - 48) * 1000 + (line[11] - 48) * 100 + (line[12] - 48) * 10 + line[13] - 48;
                                    Position.Y = float.Parse(line.Remove(0, 14));
                                }
                }
                else if(line.StartsWith("#Text"))
                {
                    // Every new text block starts with a zero offset, zero speed and direction,
                    // and a duration of 60; Label and Position are not reset.
                    mode = 4;
                    TextInfo.Offset = new Vector2(0, 0);
                    TextInfo.Speed = 0;
                    TextInfo.Duration = 60;
                    TextInfo.Direction = 0;
                }

            }
            
            // The width comes from the first map row and the height from the row count. With no
            // '#Map' section, outlines[0] is null and this line throws, and a row shorter than the
            // first throws inside the loop.
            Map = new int[outlines[0].Length, maxlines];
            for (int x = 0; x < outlines[0].Length; x++)
            {
                for (int y = maxlines - 1; y >= 0; y--)
                {
                    // File row y goes to grid row maxlines - y - 1, so with 3 map lines the first
                    // fills y = 2 and the last fills y = 0. 'o' stores 0, 'x' stores -3 and 'y'
                    // stores -2; any other character leaves the default 0.
                    if (outlines[y][x] == 'o')
                        Map[x, maxlines - y - 1] = 0;
                    else
                        if (outlines[y][x] == 'x')
                            Map[x, maxlines - y - 1] = -3;
                        else
                            if (outlines[y][x] == 'y')
                                Map[x, maxlines - y - 1] = -2;
                }
            }
        }
    }
}
