using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ModLauncherLibrary
{
    /// <summary>
    /// One section of an INI file: its header line, such as "[Engine.XComModOptions]", and the
    /// lines after it. Lines above the first header sit in a section with an empty name.
    /// </summary>
    public class IniSection
    {
        public string m_name;
        public List<string> m_lines = new List<string>();

        public IniSection(string name)
        {
            m_name = name;
        }
    }

    /// <summary>
    /// A line-based INI file, as the game's config files are: a key may repeat (ActiveMods,
    /// ModRootDirs), so lines are kept as written and sections in their order. The encoding read
    /// (such as UTF-16 in localization files) is the one written back.
    /// </summary>
    public class IniFile
    {
        private readonly List<IniSection> m_sections = new List<IniSection>();
        private Encoding m_encoding = new UTF8Encoding(false);

        public IniFile(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            Read(stream);
        }

        /// <summary>
        /// A missing file reads as empty, so a file the game lacks can be built and written.
        /// </summary>
        public IniFile(string path)
        {
            if (File.Exists(path))
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    Read(stream);
                }
            }
        }

        private void Read(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream, m_encoding, true))
            {
                IniSection section = null;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().StartsWith("["))
                    {
                        section = new IniSection(line.Trim());
                        m_sections.Add(section);
                    }
                    else
                    {
                        if (section == null)
                        {
                            section = new IniSection(string.Empty);
                            m_sections.Add(section);
                        }
                        section.m_lines.Add(line);
                    }
                }
                m_encoding = reader.CurrentEncoding;
            }
        }

        /// <summary>
        /// Finds a section by its header line, ignoring case as the game does; null when missing.
        /// </summary>
        public IniSection FindSection(string name)
        {
            return m_sections.FirstOrDefault(section => string.Equals(section.m_name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Empties the section, adding it at the end when the file lacks it.
        /// </summary>
        public void ClearSection(string name)
        {
            GetOrAddSection(name).m_lines.Clear();
        }

        public void AddLine(string section, string line)
        {
            GetOrAddSection(section).m_lines.Add(line);
        }

        private IniSection GetOrAddSection(string name)
        {
            IniSection section = FindSection(name);
            if (section == null)
            {
                section = new IniSection(name);
                m_sections.Add(section);
            }
            return section;
        }

        /// <summary>
        /// Writes every section back in its order. The game's config files may be marked
        /// read-only, which clearReadOnly lifts first; createDirectory makes the folder of a config
        /// file the game has not written yet.
        /// </summary>
        public void Write(string path, bool clearReadOnly, bool createDirectory)
        {
            if (createDirectory)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            if (clearReadOnly && File.Exists(path))
            {
                File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
            }

            using (StreamWriter writer = new StreamWriter(path, false, m_encoding))
            {
                foreach (IniSection section in m_sections)
                {
                    if (section.m_name.Length > 0)
                    {
                        writer.WriteLine(section.m_name);
                    }
                    foreach (string line in section.m_lines)
                    {
                        writer.WriteLine(line);
                    }
                }
            }
        }
    }
}
