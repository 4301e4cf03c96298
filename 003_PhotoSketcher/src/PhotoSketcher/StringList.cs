using System.Collections.Generic;
using System.IO;

namespace PhotoSketcher
{
    /// <summary>
    /// Texts by key, read from a file of "key=text" lines; "\n" in a text is a line break. A key
    /// that the file lacks, or that no file gave, reads as the key itself.
    /// </summary>
    public class StringList
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public void LoadFromFile(string FileName)
        {
            if (!File.Exists(FileName))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(FileName))
            {
                int separator = line.IndexOf('=');
                if (separator > 0 && !line.StartsWith("#"))
                {
                    texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Replace("\\n", "\n");
                }
            }
        }

        public string this[string key]
        {
            get
            {
                string text;
                return texts.TryGetValue(key, out text) ? text : key;
            }
        }
    }
}
