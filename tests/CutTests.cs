/*
 * Runs the built cut program as a separate dotnet process and checks its exit code, standard
 * output and standard error, and also calls Range.Parse directly. Each test gets a fresh temporary
 * folder from the field initializer, which Dispose deletes recursively when xUnit finishes that
 * test. Run makes that folder the working directory, so relative file names that Write creates
 * there are the ones the program sees.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Shell.NET.Cut.Tests
{
    public class CutTests : IDisposable
    {
        string m_dir = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        /// runs Cut.dll in m_dir as a user does; gives exit code, output and error
        (int, string, string) Run(string input, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet") {
                WorkingDirectory = m_dir, RedirectStandardInput = true,
                RedirectStandardOutput = true, RedirectStandardError = true };
            // The first argument is App's assembly file, so dotnet starts the program as a user
            // would launch it.
            info.ArgumentList.Add(typeof(App).Assembly.Location);
            foreach (string arg in args)
                info.ArgumentList.Add(arg);
            using (Process p = Process.Start(info)) {
                p.StandardInput.Write(input);
                // Closing input marks its end, so a program reading standard input can finish.
                p.StandardInput.Close();
                // Error is read asynchronously while output is read to the end; reading them one
                // after the other could block if the child fills the error pipe first.
                var error = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output, error.Result);
            }
        }

        void Write(string name, string text)
        {
            // Creates parent folders such as "folder" for nested names.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(m_dir, name)));
            File.WriteAllText(Path.Combine(m_dir, name), text);
        }

        [Fact]
        public void CutsCharacterRanges()
        {
            Assert.Equal((0, "bcdfgh\ny\n", ""), Run("abcdefgh\nxy\n", "-c", "2-4,6-"));
        }

        [Fact]
        public void CutsFields()
        {
            string input = "a,b,c\nnosep\n1,,,4\n";
            // "nosep" has no separator and is printed whole, while field 2 of "1,,,4" is empty.
            Assert.Equal((0, "b\nnosep\n\n", ""), Run(input, "-f", "2", "-d", ","));
            Assert.Equal((0, "b\n\n", ""), Run(input, "-f", "2", "-d", ",", "-s"));
            // With -r, runs of separators count as one, so field 2 of "1,,,4" is "4".
            Assert.Equal((0, "b\nnosep\n4\n", ""), Run(input, "-f", "2", "-d", ",", "-r"));
        }

        [Fact]
        public void WritesOutputFile()
        {
            string path = Path.Combine(m_dir, "out.txt");
            Write("in.txt", "a\tb\n");
            Run("", "-f", "1", "-o", "out.txt", "in.txt");
            Assert.Equal((0, "", ""), Run("", "-f", "2", "--output", "out.txt", "in.txt"));
            // The second run's line follows the first run's, so the file was appended to, not
            // replaced.
            Assert.Equal("a\nb\n", File.ReadAllText(path));
            Run("", "-w", "-e", "utf-16", "-f", "2", "-o", "out.txt", "in.txt");
            // With -w the file holds only the new line: the FF FE mark, then 'b' and '\n' as
            // little-endian UTF-16.
            Assert.Equal(new byte[] { 0xFF, 0xFE, (byte)'b', 0, (byte)'\n', 0 },
                File.ReadAllBytes(path));
        }

        [Fact]
        public void ReadsFilesThatPatternsMatch()
        {
            Write("folder/a1.txt", "x1\ty\n");
            Write("folder/a2.txt", "x2\ty\n");
            Write("folder/b.txt", "b\ty\n");
            // Only a1 and a2 match the pattern, and they come out in name order.
            Assert.Equal((0, "x1\nx2\n", ""), Run("", "-f", "1", "folder/a*.txt"));
        }

        [Fact]
        public void ReportsMistakes()
        {
            var (code, output, error) = Run("a\tb\n");
            Assert.NotEqual(0, code);
            Assert.StartsWith("usage: Cut", error);

            (code, output, error) = Run("", "-f", "1", "nosuch.txt");
            Assert.NotEqual(0, code);
            Assert.Contains("nosuch.txt", error);
            // A missing file gives one line of error, not the usage.
            Assert.Single(error.TrimEnd().Split('\n'));
        }

        [Fact]
        public void RangeParseForms()
        {
            // "3" gives 3..3, "5-" runs to int.MaxValue and "-2" starts at 1.
            Assert.Equal(new[] { 3, 3, 2, 4, 5, int.MaxValue, 1, 2 },
                Range.Parse("3,2-4,5-,-2").SelectMany(r => new[] { r.Lower, r.Upper }));
            Assert.Null(Range.Parse(""));
            // A lone dash leaves both bounds empty.
            Assert.Throws<FormatException>(() => Range.Parse("-"));
            Assert.Throws<FormatException>(() => Range.Parse("2-x"));
        }

        [Fact]
        public void FieldEdgeCases()
        {
            // an empty field, then a trailing separator ends the range
            Assert.Equal((0, ",c\n", ""), Run("a,,c,\n", "-f", "2-5", "-d", ","));
            // -r skips a run inside the line and one at its end
            Assert.Equal((0, "c\n", ""), Run("a,,c,,\n", "-f", "2-3", "-d", ",", "-r"));
            // TAB separators at the ends are trimmed
            Assert.Equal((0, "a\n", ""), Run("\ta\tb\t\n", "-f", "1"));
        }
    }
}
