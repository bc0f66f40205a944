/*
 * Implements a cut-style command line filter that reads text lines from the files matched by the
 * leftover arguments, or from standard input, and writes selected character ranges or
 * separator-delimited field ranges to standard output or to an output file. The constructor
 * registers the options, and AdjustCmdLineOptions turns the parsed values into the fields used
 * later. Main picks the writer, and Cut sends every line to CutFields or CutChars. When both -f
 * and -c are given, field mode wins and the character ranges are ignored.
 */
using System;
using System.IO;

using Shell.NET;
using LR.App;
using LR.Text;
using LR.Tools;
using LR.IO;

namespace Shell.NET.Cut
{
    ///<summary>
    /// implementation of the cut program
    ///</summary>
    public class App : CmdLineApp
    {
        ///<exclude/>
        [STAThread]
        static void Main(string[] args)
        {
            CmdLineApp app = new App();
            // The value returned by Enter becomes the process exit code.
            Environment.Exit(app.Enter(args));
        }

        bool m_optCollapse;
        bool m_optNoHeader;
        bool m_optFieldMode;

        char m_optFieldSeparator = '\t';
        string m_sOutput = string.Empty;
        System.Text.Encoding m_dstEncoding = System.Text.Encoding.UTF8;

        Range[] m_optFields;
        Range[] m_optChars;

        bool m_optAppend;

        ///<exclude/>
        protected App()
        {
            AddCmdLineOption("c-ranges",  'c', true,  false, "",    "-c list", 
                "list of character ranges to cut out");
            AddCmdLineOption("field-sep", 'd', true,  false, "TAB", "-d sep", 
                "fields separator character");
            AddCmdLineOption("encoding",  'e', true,  false, "ascii", "-e type", 
                "encoding type of the output.");
            AddCmdLineOption("f-ranges",  'f', true,  false, "",    "-f list", 
                "list of field ranges to cut out");
            AddCmdLineOption("output",    'o', true,  false, "",    "-o file", 
                "output file.");
            AddCmdLineOption("collapse",  'r', false, false, "false", "-r", 
                "treat repeated fields separator as one");
            AddCmdLineOption("no-header", 's', false, false, "false", "-s", 
                "strip out lines without fields separator");
            AddCmdLineOption("overwrite",  'w', false, false, "", "-w", 
                "overwrite output file.");
        }

        ///<exclude/>
        protected override string[] UsageLines
        {
            get {
                return new string[] { 
                                 "usage: Cut [options] filepattern*"
                                 };
            }
        }

        ///<exclude/>
        protected override string[] UsageLinesAfter
        {
            get  {
                return new string[] { 
                                 "Notes:",
                                 "------",
                                 " * stdout is assumed when the -o option is missing.",
                                 "",
                                 " * The output encoding type can be any of the .NET supported encoding,",
                                 "   including default, ascii, utf-7, utf-8, and utf-16."
                                 };
            }
        }
        
        ///<exclude/>
        protected override bool AdjustCmdLineOptions()
        {
            if (!base.AdjustCmdLineOptions())
                return false;

            m_optFieldSeparator = 
                AsciiUtil.ParseCharFromString(GetOption('d'), '\t');

            // Without -w the StreamWriter appends to an existing output file; with -w it
            // overwrites it.
            m_optAppend = !IsOptionSet('w');

            m_sOutput = GetOption('o').Trim();
            
            m_optCollapse = IsOptionSet('r');
            m_optNoHeader = IsOptionSet('s');

            m_optFields = Range.Parse(GetOption('f'));
            m_optChars = Range.Parse(GetOption('c'));
            // Field mode depends only on whether -f parsed to a non-null list, so -f takes
            // precedence over -c.
            m_optFieldMode = m_optFields != null;

            m_dstEncoding = base.GetEncoding('e');

            // Returning false here rejects a run where neither range list was supplied.
            if (m_optFields == null && m_optChars == null)
                return false; // neither options are specified.

            return true;
        }

        ///<exclude/>
        protected override int Main() {
            // An -o value that is empty after trimming sends output to standard output.
            if (m_sOutput == string.Empty)
                Cut(StdOut);
            else {
                using (TextWriter writer = new StreamWriter(m_sOutput, 
                    m_optAppend, m_dstEncoding))
                    Cut(writer);
            }

            return 0;
        }

        void Cut(TextWriter writer) {
            if (m_opttail != null && m_opttail.Length > 0) {
                DirectoryScanner ds = new DirectoryScanner(m_opttail);
                foreach (string file in ds.FileNames) 
                    using (TextReader reader = FileLib.OpenTextFileForRead(file))
                        Cut (reader, writer);
            }
            else 
                Cut(StdIn, writer);
        }

        void Cut(TextReader reader, TextWriter writer) {
            string line;
            while ((line = reader.ReadLine()) != null) {
                if (m_optFieldMode)
                    CutFields (line, writer);
                else
                    CutChars (line, writer);
            }
        }

        void CutChars (string line, TextWriter writer) {
            bool isEmpty = true;
            foreach (Range range in m_optChars) {
                // Ranges are 1-based and inclusive. The start is moved to a 0-based index and the
                // end is clamped to the line length. For example, range 3-5 on "abcdef" gives n=2
                // and m=5 and writes "cde". Ranges are written in the order listed, so overlapping
                // ranges repeat characters.
                int n = Math.Max(range.Lower, 1) - 1;
                int m = Math.Min(line.Length, range.Upper);
                for (int i = n; i < m; i++) {
                    writer.Write ("{0}", line[i]); isEmpty = false;
                }
            }
            // A line is ended only if some character was written, so a line shorter than every
            // range produces no output at all.
            if (!isEmpty)
                writer.WriteLine();
        }

        void CutFields (string line, TextWriter writer) {
            bool isEmpty = true;
            // A line that is blank or has no separator is echoed unchanged, unless -s was given.
            if (!HasField (line)) {
                if (!m_optNoHeader)
                    writer.WriteLine ("{0}", line);
                return;
            }

            foreach (Range range in m_optFields) {
                int n = Math.Max(range.Lower, 1);
                int m = range.Upper;
                for (int i = n; i <= m; i++) {
                    // A null result means the line has no field i. The break ends only the current
                    // range, and later ranges are still tried. Fields are rejoined with the
                    // separator character.
                    string s = GetField (line, i); if (s == null) break;
                    if (!isEmpty)
                        writer.Write ("{0}", m_optFieldSeparator);
                    else
                        isEmpty = false;
                    writer.Write ("{0}", s);
                }
            }
            if (!isEmpty) {
                writer.WriteLine();
            }
        }

        string GetField (string s, int i)
        {
            int idx = 0;
            // Trimming first drops whitespace separators, such as the default tab, at either end
            // of the line before fields are counted.
            s = s.Trim();
            if (s.Equals(""))
                return null;
            // Each pass either returns field i when i is 1, or skips past the next separator and
            // decrements i. For "a\tb\tc" with i=2: n=1, idx=2, i=1; then n=3, and it returns
            // Substring(2,1), which is "b".
            while (true)
            {
                int n = s.IndexOf(m_optFieldSeparator, idx);
                if (i == 1) {
                    if (n == -1) {
                        return s.Substring (idx);
                    }
                    else if (n == idx) {
                        // Without -r, two adjacent separators produce an empty field.
                        return "";
                    }
                    else {
                        return s.Substring (idx, n - idx);
                    }
                }
                else {
                    if (n == -1)
                        return null;
                    // With -r, n moves to the last separator of a run, so the run counts as one.
                    // For "a\t\tb" with i=2: n goes from 1 to 2, idx=3, and the result is "b".
                    if (m_optCollapse) {
                        for (; n < s.Length - 1; n++) {
                            if (s[n+1] != m_optFieldSeparator)
                                break;
                        }
                    }
                }

                idx = n + 1;
                // A separator at the very end yields null, so a trailing empty field is never
                // returned.
                if (idx >= s.Length)
                    return null;

                i--;
            }
        }
        
        /// <summary>
        /// Uses the same trimming as GetField, so a whitespace-only line counts as having no
        /// fields.
        /// </summary>
        bool HasField (string s) {
            s = s.Trim();
            if (s.Equals(""))
                return false;

            return s.IndexOf(m_optFieldSeparator) != -1;
        }
    }
}
