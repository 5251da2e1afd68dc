/*
 * Checks what a program carries from one run to the next and what it starts with. Values and a
 * recent-files list written through PersistentSettings must reach the settings file and be read
 * back by a separate PersistentStorage. Missing, cleared or unparsable settings must give the
 * caller's default. Command-line arguments must come back as options through CommandLine. Each
 * settings test puts a new GUID in its pane name, so its keys cannot meet those of earlier runs in
 * the shared store. The command-line test compiles a small console program at run time, starts it
 * with a fixed argument string and compares the lines it prints.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using Microsoft.CSharp;
using Xunit;

namespace BELRIDOR.Tests
{
    /// <summary>
    /// What a program keeps between runs (PersistentSettings in PersistentStorage: pane settings,
    /// recent files) and what it is started with (CommandLine, as CustomApplication.ParseCommandLine reads it).
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void SettingsAndRecentFilesAreKeptInTheSettingsFileForTheNextRun()
        {
            // RegistryRoot is the first part of the stored key path, so it is given a value only
            // when nothing has set one yet.
            if (GlobalVariables.RegistryRoot == null) GlobalVariables.RegistryRoot = "BELRIDOR.Tests";
            string pane = "HelpBrowserMdiEditor_" + Guid.NewGuid().ToString("N");
            // The raw path the pane's keys are stored under: root, version, "/", the pane name and
            // a trailing "/", with the key name appended on reading.
            string stored = GlobalVariables.RegistryRoot + GlobalVariables.RegistryVersion + "/" + pane + "/";
            IUrl first = new Url("/docs/first.xamlhelp"), second = new Url("/docs/second.mchelp");

            // As an editor keeps them (Pane.Settings, Editor.AddRecentFile), then CustomApplication.OnExit
            var settings = new PersistentSettings(PersistentSettings.Shared, pane);
            settings.Set("Zoom", 1.25);
            // Pushing first again after second still gives the two entries [first, second], so a
            // repeated push moves the entry to the front instead of adding a duplicate.
            new RecentFilesCollection("RecentFiles").Push(first).Push(second).Push(first).Save(settings);
            PersistentStorage.Shared.Save();
            try
            {
                // The next run reads the settings file
                var next = new PersistentStorage(PersistentStorage.Shared.SourceUrl);
                // The double 1.25 is kept as the string "1.25".
                Assert.Equal("1.25", next.GetString(new SyncPath(stored + "Zoom"), null));
                Assert.Equal(new[] { first.ToString(), second.ToString() },
                    IUrlList.FromElement(next.GetString(new SyncPath(stored + "RecentFiles"), null)).Select(u => u.ToString()).ToArray());

                var recent = new RecentFilesCollection("RecentFiles");
                recent.Load(settings);
                Assert.Equal(new[] { first.ToString(), second.ToString() }, recent.Select(u => u.ToString()).ToArray());
            }
            finally
            {
                // Setting both keys to null and saving again in finally keeps this test's keys out
                // of the shared settings file, even when an assertion has failed.
                settings.Set("Zoom", (object)null);
                settings.Set("RecentFiles", (object)null);
                PersistentStorage.Shared.Save();
            }
        }

        [Fact]
        public void AMissingOrRemovedSettingGivesTheDefault()
        {
            var settings = new PersistentSettings(PersistentSettings.Shared, "Pane_" + Guid.NewGuid().ToString("N"));

            Assert.Equal(300, settings.GetInt("Width", 300));
            Assert.Null(settings.GetNullableBool("Visible"));

            settings.Set("Width", 420);
            settings.Set("Visible", (bool?)true);
            Assert.Equal(420, settings.GetInt("Width", 300));
            Assert.True(settings.GetNullableBool("Visible"));

            // A nullable bool set to null reads back as null, the same as a key that was never
            // set.
            settings.Set("Visible", (bool?)null);
            // A value that does not parse as an int makes GetInt return its default of 300 rather
            // than throw.
            settings.Set("Width", "not a number");
            Assert.Null(settings.GetNullableBool("Visible"));
            Assert.Equal(300, settings.GetInt("Width", 300));

            // The sign-in pages read the account from the protected user store before anything is saved there
            if (GlobalVariables.RegistryRoot == null) GlobalVariables.RegistryRoot = "BELRIDOR.Tests";
            string account = "Misc/Account/" + Guid.NewGuid().ToString("N");
            // For a key never saved, the protected user store returns the default it is given, and
            // null when no default is passed.
            Assert.Equal("", PersistentSettings.SharedUserStore.GetString(account, ""));
            Assert.Null(PersistentSettings.SharedUserStore.GetString(account));
        }

        [Fact]
        public void TheCommandLineGivesTheProgramItsOptions()
        {
            // The quoted path keeps its space inside one value, and debug-mode is a bare flag
            // followed by another option.
            string output = RunWithArguments("-file \"/docs/My Help.xamlhelp\" -release-status Beta -debug-mode -quiet no");

            Assert.Equal(new[]
            {
                "file=/docs/My Help.xamlhelp",
                "release-status=Beta",
                "debug-mode=True",          // a flag alone (at the end or before another option) is true
                "quiet=False",              // "no", "false" and "0" turn a flag off
                "launch-debugger=False",    // a missing flag has its default
                "missing=",
            }, output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray());
        }

        /// <summary>Starts a small program that prints what CommandLine reads from its arguments.</summary>
        static string RunWithArguments(string arguments)
        {
            // The probe is written next to the CommandLine assembly and run from that folder, so
            // it can load the assembly it references.
            string folder = Path.GetDirectoryName(typeof(CommandLine).Assembly.Location);
            string exe = Path.Combine(folder, "CommandLineProbe.exe");
            // The probe prints one "name=value" line per option, in the order the expected array
            // checks; an absent option prints just "missing=".
            const string source = @"
using System;
using BELRIDOR.AppLibrary;
static class Probe {
    static void Main() {
        Console.WriteLine(""file="" + CommandLine.GetUrl(""file"").ToFileSystemPath());
        Console.WriteLine(""release-status="" + CommandLine.GetString(""release-status""));
        Console.WriteLine(""debug-mode="" + CommandLine.GetBool(""debug-mode"", false));
        Console.WriteLine(""quiet="" + CommandLine.GetBool(""quiet"", true));
        Console.WriteLine(""launch-debugger="" + CommandLine.GetBool(""launch-debugger"", false));
        Console.WriteLine(""missing="" + CommandLine.GetString(""missing""));
    }
}";
            var options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = exe };
            options.ReferencedAssemblies.Add("System.dll");
            options.ReferencedAssemblies.Add(typeof(CommandLine).Assembly.Location);
            using (var compiler = new CSharpCodeProvider())
            {
                CompilerResults results = compiler.CompileAssemblyFromSource(options, source);
                // The compiler's errors are joined into the assertion message, so a failed build
                // shows why it failed.
                Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            }

            // Under Mono, detected by the Mono.Runtime type, the exe is passed to the mono
            // command, quoted ahead of the arguments because its path may contain spaces.
            bool mono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = folder,
            };
            using (var process = Process.Start(start))
            {
                // All of standard output is read before WaitForExit, so the child cannot block on
                // a full output pipe while the test waits for it.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
