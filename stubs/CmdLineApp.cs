// Stand-in for the maker's helper library (LR.*), which can't be had: a small
// working replacement with only the members that src/App.cs calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LR.App
{
    ///<summary>
    /// base of a command-line program: its options, usage and run
    ///</summary>
    public abstract class CmdLineApp
    {
        class Option
        {
            public string Name, Default, Syntax, Description, Value;
            public bool HasValue, Required;
        }

        Dictionary<char, Option> m_options = new Dictionary<char, Option>();

        ///<summary>the arguments that are not options, in order</summary>
        protected string[] m_opttail = new string[0];

        ///<summary>the console's output</summary>
        protected TextWriter StdOut { get { return Console.Out; } }

        ///<summary>the console's input</summary>
        protected TextReader StdIn { get { return Console.In; } }

        ///<summary>first lines of the usage</summary>
        protected virtual string[] UsageLines { get { return new string[0]; } }

        ///<summary>lines of the usage after the options</summary>
        protected virtual string[] UsageLinesAfter { get { return new string[0]; } }

        ///<summary>the program's work, once the options are read</summary>
        protected abstract int Main();

        ///<summary>
        /// runs the program; prints the usage or an error and returns 1 on a mistake
        ///</summary>
        public int Enter(string[] args)
        {
            try {
                if (ParseArgs(args) && AdjustCmdLineOptions())
                    return Main();

                foreach (string line in UsageLines)
                    Console.Error.WriteLine(line);
                foreach (Option o in m_options.Values)
                    Console.Error.WriteLine("  {0,-10} {1}{2}", o.Syntax, o.Description,
                        o.Default.Length == 0 ? "" : " (default: " + o.Default + ")");
                foreach (string line in UsageLinesAfter)
                    Console.Error.WriteLine(line);
            }
            catch (Exception e) {
                Console.Error.WriteLine(e.Message);
            }
            return 1;
        }

        ///<summary>registers an option, given as -letter or --name</summary>
        protected void AddCmdLineOption(string name, char letter, bool hasValue,
            bool required, string defaultValue, string syntax, string description)
        {
            m_options[letter] = new Option { Name = name, HasValue = hasValue,
                Required = required, Default = defaultValue, Syntax = syntax,
                Description = description };
        }

        ///<summary>the value given, else the default</summary>
        protected string GetOption(char letter)
        {
            return m_options[letter].Value ?? m_options[letter].Default;
        }

        ///<summary>whether the option was given</summary>
        protected bool IsOptionSet(char letter)
        {
            return m_options[letter].Value != null;
        }

        ///<summary>the option's value as an encoding</summary>
        protected Encoding GetEncoding(char letter)
        {
            string name = GetOption(letter);
            return name == "default" ? Encoding.Default : Encoding.GetEncoding(name);
        }

        ///<summary>false when a required option is missing</summary>
        protected virtual bool AdjustCmdLineOptions()
        {
            foreach (Option o in m_options.Values) {
                if (o.Required && o.Value == null)
                    return false;
            }
            return true;
        }

        bool ParseArgs(string[] args)
        {
            List<string> tail = new List<string>();
            for (int i = 0; i < args.Length; i++) {
                if (args[i].Length < 2 || args[i][0] != '-') {
                    tail.Add(args[i]);
                    continue;
                }
                Option option = null;
                foreach (KeyValuePair<char, Option> kv in m_options) {
                    if (args[i] == "-" + kv.Key || args[i] == "--" + kv.Value.Name)
                        option = kv.Value;
                }
                if (option == null)
                    return false;
                if (!option.HasValue)
                    option.Value = "true";
                else if (++i < args.Length)
                    option.Value = args[i];
                else
                    return false;
            }
            m_opttail = tail.ToArray();
            return true;
        }
    }
}
