using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace Lanlavik.IO
{
    /// <summary>
    /// A line of an ini section: "key=value", or a comment (";" or "#") with neither name nor value.
    /// </summary>
    public class IniItem
    {
        public IniItem(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; set; }

        public string Comment { get; set; }
    }

    /// <summary>
    /// A "[name]" section of an ini document and its items, in file order.
    /// </summary>
    public class IniSection
    {
        private readonly List<IniItem> _items = new List<IniItem>();

        public IniSection(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public int ItemCount
        {
            get { return _items.Count; }
        }

        public IniItem GetItem(int index)
        {
            return _items[index];
        }

        /// <summary>
        /// The value of the first item of that key (case ignored); null when there is none.
        /// </summary>
        public string GetValue(string key)
        {
            return Find(key)?.Value;
        }

        /// <summary>
        /// Sets the value of the key, adding the item when there is none.
        /// </summary>
        public void Set(string key, string value)
        {
            Requires.NotNullOrEmpty(key, nameof(key));
            IniItem item = Find(key);
            if (item == null)
            {
                _items.Add(new IniItem(key, value));
            }
            else
            {
                item.Value = value;
            }
        }

        internal void Add(IniItem item)
        {
            _items.Add(item);
        }

        private IniItem Find(string key)
        {
            return _items.Find(item => item.Name != null && string.Equals(item.Name, key, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// The sections of an ini document, by position or by name (case ignored; null when missing).
    /// </summary>
    public class IniSectionCollection : Collection<IniSection>
    {
        public IniSection this[string name]
        {
            get
            {
                foreach (IniSection section in this)
                {
                    if (string.Equals(section.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return section;
                    }
                }

                return null;
            }
        }
    }

    /// <summary>
    /// An ini file: "[section]" lines, then "key=value" lines; ";" and "#" start comments.
    /// </summary>
    public class IniDocument
    {
        public IniDocument()
        {
            Sections = new IniSectionCollection();
        }

        public IniDocument(string filePath)
            : this()
        {
            using (var reader = new StreamReader(filePath, Encoding.Default, true))
            {
                Load(reader);
            }
        }

        public IniDocument(Stream stream)
            : this()
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            {
                Load(reader);
            }
        }

        public IniSectionCollection Sections { get; private set; }

        private void Load(TextReader reader)
        {
            IniSection current = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string text = line.Trim();
                if (text.Length == 0)
                {
                    continue;
                }

                if (text.StartsWith("[", StringComparison.Ordinal) && text.EndsWith("]", StringComparison.Ordinal))
                {
                    current = new IniSection(text.Substring(1, text.Length - 2).Trim());
                    Sections.Add(current);
                    continue;
                }

                if (current == null)
                {
                    current = new IniSection(string.Empty);
                    Sections.Add(current);
                }

                if (text[0] == ';' || text[0] == '#')
                {
                    current.Add(new IniItem(null, null) { Comment = text.Substring(1) });
                    continue;
                }

                int equal = text.IndexOf('=');
                current.Add(equal < 0 ? new IniItem(text, null) : new IniItem(text.Substring(0, equal).Trim(), text.Substring(equal + 1).Trim()));
            }
        }

        public void Save(string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                Save(stream);
            }
        }

        /// <summary>
        /// Writes the document (UTF-8); the stream is left open.
        /// </summary>
        public void Save(Stream stream)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true))
            {
                foreach (IniSection section in Sections)
                {
                    writer.WriteLine("[" + section.Name + "]");
                    for (int index = 0; index < section.ItemCount; index++)
                    {
                        IniItem item = section.GetItem(index);
                        writer.WriteLine(item.Name == null ? ";" + item.Comment : item.Value == null ? item.Name : item.Name + "=" + item.Value);
                    }
                }
            }
        }
    }
}
