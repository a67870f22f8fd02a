using System.Collections.Generic;
using System.IO;

namespace IW
{
    /// <summary>
    /// A language file (.iwl): one UI string a line. Line 0 names the language ("Name: English",
    /// as Options reads it), so LUI[n] is line n.
    /// </summary>
    class Language
    {
        public List<string> LUI;
        public string Path;

        public Language(string path)
        {
            Path = path;
            LUI = new List<string>();
            using (StreamReader sr = new StreamReader(path))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                    LUI.Add(line);
            }
        }
    }
}
