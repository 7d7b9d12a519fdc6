/*
 * Exercises the Support library: startup through Program.Setup, the Configuration key-value store
 * and its file format, and the buffered Log. It also covers the value, string, dictionary and enum
 * helpers, and executable inspection. Tests that write files work in a fresh folder from
 * TestFiles.NewFolder. The Setup tests read back the file of a default Log to see how far startup
 * got. The nested enums give the Enums helpers values of different types, a negative value and a
 * ulong maximum to compare and measure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Support;
using Xunit;

namespace Tests
{
    public class SupportTests
    {
        /// <summary>
        /// It is public and nested, so its full name and declaring type can be checked. Green
        /// carries a Description and Red has none, which makes GetDescription fall back to the
        /// member name.
        /// </summary>
        public enum Color
        {
            Red = 1,
            [Description("Bright green")]
            Green = 20,
        }

        /// <summary>
        /// Same member name and value as Color.Red but a different type, for the Enums.Equals check
        /// that expects false.
        /// </summary>
        private enum Other
        {
            Red = 1,
        }

        private enum Sign
        {
            Minus = -1,
            Plus = 1,
        }

        /// <summary>
        /// Backed by ulong, so Max lies beyond the range of long.
        /// </summary>
        private enum Large : ulong
        {
            Max = ulong.MaxValue,
        }

        /// <summary>
        /// Program.Setup reads its own file version through a Windows path, which resolves under
        /// Mono only with MONO_IOMAP=all and the current directory at /.
        /// </summary>
        private static Configuration Setup(string folder, params string[] args)
        {
            // Stays null when Setup hands over to another program without calling back with its
            // settings.
            Configuration settings = null;
            string current = Environment.CurrentDirectory;
            try
            {
                // The working directory is shared by the whole process, so the finally block
                // restores it even if Setup throws, and later tests still resolve relative paths
                // as before.
                Environment.CurrentDirectory = "/";
                // The dictionary supplies default settings, and Project is expected to come back
                // as device.xml.
                Support.Program.Setup(s => settings = s, args, new Dictionary<string, string> { { "Project", "device.xml" } }, null);
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
            return settings;
        }

        [Fact]
        public void SetupRunsWithTheStartupSettingsAndWritesTheLog()
        {
            string folder = TestFiles.NewFolder();
            string startup = Path.Combine(folder, "Begin.txt");
            // The startup file names a program that does not exist, so Setup is expected to carry
            // on and call back rather than hand over.
            File.WriteAllText(startup, Path.Combine(folder, "no-program.exe") + "\n");

            Configuration settings = Setup(folder, "/StartupFolder=" + folder, "/StartupFile=Begin.txt");

            Assert.Equal(startup, settings.StartupFile);
            Assert.Equal("device.xml", settings.Get("Project"));
            string log = File.ReadAllText(new Log().FileName);
            Assert.Contains("   Startup : " + startup, log);
            Assert.Contains("   Library : Support.dll", log);
            Assert.Contains("Finished startup, now running program.", log);
        }

        [Fact]
        public void SetupHandsOverToTheProgramOfTheStartupFile()
        {
            string folder = TestFiles.NewFolder();
            string program = Path.Combine(folder, "other.exe");
            // Writes an existing other.exe. The test then expects Setup to return without calling
            // back and without logging the finish line.
            File.WriteAllText(program, "MZ");
            File.WriteAllText(Path.Combine(folder, "Startup.txt"), program + "\n");

            Assert.Null(Setup(folder, "/StartupFolder=" + folder));
            string log = File.ReadAllText(new Log().FileName);
            Assert.Contains("Reading startup file...", log);
            Assert.DoesNotContain("Finished startup", log);
        }

        [Fact]
        public void SettingsAreSavedAndLoadedBack()
        {
            string folder = TestFiles.NewFolder();
            Configuration settings = new Configuration(new[] { "Password" }, folder, "settings.txt");
            // The CR LF pair is expected in the file as the escaped text \r\n, so the value stays
            // on one line.
            settings["Text"] = "two\r\nlines";
            settings["Count"] = 12;
            settings["Password"] = "secret";
            settings["Folder"] = @"C:\new\records";
            Assert.True(settings.SaveToFile());

            string file = File.ReadAllText(Path.Combine(folder, "settings.txt"));
            Assert.Contains(@"Text = two\r\nlines", file);
            // Password was listed as a key kept out of the file, and the startup folder key is not
            // written either.
            Assert.DoesNotContain("secret", file);
            Assert.DoesNotContain(Configuration.StartupFolderKey, file);

            Assert.Equal(Path.Combine(folder, "settings.txt"), settings.FullName);

            Configuration loaded = new Configuration(null, folder, "settings.txt");
            // Set before loading to show that LoadFromFile merges the file into existing values
            // instead of clearing them.
            loaded["Default"] = "kept";
            Assert.True(loaded.LoadFromFile());
            Assert.Equal("two\r\nlines", loaded.Get("Text"));
            Assert.Equal(@"C:\new\records", loaded.Get("Folder"));
            Assert.Equal(12, loaded.GetInteger("Count"));
            // GetInteger gives 0 for a non-numeric value. A missing key reads as empty through Get
            // but as null through the indexer.
            Assert.Equal(0, loaded.GetInteger("Text"));
            Assert.Equal("", loaded.Get("Password"));
            Assert.Null(loaded["Password"]);
            Assert.Equal("kept", loaded.Get("Default"));
            Assert.EndsWith("Startup.txt", loaded.StartupFile);

            // A missing file returns false and leaves every value loaded earlier in place.
            Assert.False(loaded.LoadFromFile(folder, "missing.txt"));
            Assert.Equal("kept", loaded.Get("Default"));
            Assert.Equal(12, loaded.GetInteger("Count"));
        }

        [Fact]
        public void SettingsWithoutFolderAreSavedBesideTheProgram()
        {
            string name = "tests-" + Guid.NewGuid().ToString("N") + ".txt";
            // With a null folder, FullName resolves beside the running executable. The GUID name
            // keeps runs apart, and the finally block deletes the file.
            Configuration settings = new Configuration(null, null, name);
            settings["A"] = "1";
            try
            {
                Assert.True(settings.SaveToFile());
                Assert.Equal(Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), name), settings.FullName);
                Assert.True(File.Exists(settings.FullName));
                Configuration loaded = new Configuration(null, null, name);
                Assert.True(loaded.LoadFromFile());
                Assert.Equal("1", loaded.Get("A"));
            }
            finally
            {
                File.Delete(settings.FullName);
            }
        }

        [Fact]
        public void LogWritesOnlyOnFlushAndClearFileDeletes()
        {
            string file = Path.Combine(TestFiles.NewFolder(), "log.txt");
            Log log = new Log(file);
            // Record returns its text and only buffers it, so nothing is on disk until Flush. A
            // second Flush appends rather than replacing.
            Assert.Equal("first", log.Record("first"));
            Assert.False(File.Exists(file));
            Assert.True(log.Flush());
            log.Record("second");
            Assert.True(log.Flush());
            Assert.Equal(new[] { "first", "second" }, File.ReadAllLines(file));
            log.ClearFile();
            Assert.False(File.Exists(file));
            Assert.Equal("text", Log.Write("text"));

            // The folder would lie beneath an existing file, so the path cannot be created and
            // Flush reports false.
            Assert.False(new Log(Path.Combine(file, "no", "folder.txt")).Flush());
        }

        [Fact]
        public void ValueHelpersConvertOrFallBack()
        {
            Assert.Equal(5L, Instance.Value<long>(5));
            // Value does not parse strings or narrow numbers: "5" yields the default 0, and a
            // boxed long read as int yields the given fallback -1, while an int widens to long.
            Assert.Equal(0, Instance.Value<int>("5"));
            Assert.Equal(-1, Instance.Value<int>(5L, -1));
            Assert.Equal("2.50", Strings.Text<double>(2.5, "{0:0.00}"));
            Assert.Equal("7", Strings.Text<long>(7));
            Assert.Equal("", Strings.Text<int>(DBNull.Value));
            // Serialize turns NUL, CR and LF into backslash escapes, and Deserialize reverses
            // them.
            Assert.Equal(@"a\0b\r\n", Strings.Serialize("a\0b\r\n"));
            Assert.Equal("a\0b\r\n", Strings.Deserialize(@"a\0b\r\n"));

            Dictionary<string, string> original = new Dictionary<string, string> { { "a", "x" } };
            // Copy gives an independent dictionary, so writing to it leaves the original's value
            // unchanged.
            Dictionary<string, string> copy = Instance.Copy(original);
            copy["a"] = "y";
            Assert.Equal("x", original["a"]);
        }

        [Fact]
        public void DictionaryHelpersFindAndDump()
        {
            Dictionary<int, string> numbers = new Dictionary<int, string> { { 1, "one" }, { 2, "two" } };
            Assert.Equal(2, Dictionaries.FirstKey("two", numbers, -1));
            Assert.Equal(-1, Dictionaries.FirstKey("three", numbers, -1));
            Assert.Equal(-1, Dictionaries.FirstKey("one", (Dictionary<int, string>)null, -1));
            // Keys are right-aligned to the longest one: longer has six characters, so a gets five
            // spaces of padding.
            Assert.Equal(new List<string> { "     a = 1", "longer = 2" }, Dictionaries.Dump(new Dictionary<string, string> { { "a", "1" }, { "longer", "2" } }));
            Assert.Null(Dictionaries.Dump((List<KeyValuePair<string, string>>)null));
        }

        [Fact]
        public void EnumHelpersNameAndCompare()
        {
            Assert.True(Enums.Equals(Color.Red, Color.Red));
            Assert.False(Enums.Equals(Color.Red, Other.Red));
            Assert.False(Enums.Equals(Color.Red, null));
            Assert.Equal("Tests.SupportTests.Color.Green", Enums.GetFullName(Color.Green));
            Assert.Equal("Tests.SupportTests", Enums.GetItemDeclaration(Color.Green));
            Assert.Equal("Bright green", Enums.GetDescription(Color.Green));
            Assert.Equal("Red", Enums.GetDescription(Color.Red));
            // CountDigits counts decimal digits without the sign: 20 has 2, 100987 has 6,
            // 4294967295 has 10 and -100 has 3, while 0 and a null enum count as 1.
            Assert.Equal(2, Enums.CountDigits(Color.Green));
            Assert.Equal(1, Integers.CountDigits(0));
            Assert.Equal(6, Integers.CountDigits(100987));
            Assert.Equal(10, Integers.CountDigits(uint.MaxValue));
            Assert.Equal(3, Integers.CountDigits(-100));
            Assert.Equal(1, Enums.CountDigits(null));
            Assert.True(Enums.Equals(Sign.Minus, Sign.Minus));
            Assert.False(Enums.Equals(Sign.Minus, Sign.Plus));
            Assert.True(Enums.Equals(Large.Max, Large.Max));
        }

        [Fact]
        public void ExecutableInformation()
        {
            string support = typeof(Log).Assembly.Location;
            Assert.True(Executable.IsExecutable(support));
            string text = Path.Combine(TestFiles.NewFolder(), "text.txt");
            File.WriteAllText(text, "plain");
            Assert.False(Executable.IsExecutable(text));
            Assert.False(Executable.IsExecutable(text + ".missing"));

            DateTime built = Executable.LinkerTimestamp(support);
            // The linker timestamp is expected no earlier than a day before the file's last write
            // and no later than a minute from now. A missing file yields the Unix epoch in UTC.
            Assert.InRange(built, File.GetLastWriteTime(support).AddDays(-1), DateTime.Now.AddMinutes(1));
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc), Executable.LinkerTimestamp(text + ".missing"));

            // A file URI becomes an upper-case path without the scheme and the trailing slash.
            // Text that is not a path gives an empty string.
            Assert.Equal("/TMP/SOME/FOLDER", Executable.NormalizePath("file:///tmp/some/folder/"));
            Assert.Equal("", Executable.NormalizePath("not a path"));
            // Starting the running executable itself is expected to return false.
            Assert.False(Executable.Start(System.Windows.Forms.Application.ExecutablePath));

            Assert.Equal("Support " + typeof(Log).Assembly.GetName().Version, Instance.GetTypeInformationAssembly(typeof(Log)));
            Assert.Equal("Support.Log", Instance.GetTypeInformationName(typeof(Log)));
            Assert.Equal("Tests.SupportTests : static ExecutableInformation()", Instance.CurrentLocation());
        }
    }
}
