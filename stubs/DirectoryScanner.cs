// Stand-in for the maker's helper library (LR.*), which can't be had.
using System;
using System.Collections.Generic;
using System.IO;

namespace LR.Tools
{
    ///<summary>
    /// the files that patterns with * and ? in their file name match
    ///</summary>
    public class DirectoryScanner
    {
        List<string> m_files = new List<string>();

        ///<summary>matches each pattern in turn</summary>
        public DirectoryScanner(string[] patterns)
        {
            foreach (string pattern in patterns) {
                string name = Path.GetFileName(pattern);
                if (name.IndexOfAny(new char[] { '*', '?' }) < 0) {
                    m_files.Add(pattern);
                    continue;
                }
                string dir = Path.GetDirectoryName(pattern);
                string[] found = Directory.GetFiles(dir.Length == 0 ? "." : dir, name);
                Array.Sort(found, StringComparer.Ordinal);
                m_files.AddRange(found);
            }
        }

        ///<summary>the matched files, each pattern's sorted by name</summary>
        public List<string> FileNames { get { return m_files; } }
    }
}
