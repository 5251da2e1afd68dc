/*
 * Checks how ConsoleApplication reads command-line arguments: the public Run(string[]) hands them
 * to the overridden protected Run() and returns its result. The override copies what each
 * Get*Argument call gives into public fields, so the test can check them after Run returns. A
 * second subclass shows that a missing required argument makes Run(string[]) return -1 instead of
 * the override's result.
 */
using BELRIDOR.ConsoleLibrary;
using Xunit;

namespace BELRIDOR.Tests
{
    public class ConsoleApplicationTests
    {
        // A console program as Console.WebAnalytics writes one: Run() reads its arguments.
        class ArgumentsApplication : ConsoleApplication
        {
            public string Account, Missing, Trailing;
            public int Index;
            public bool Pause, Flag, Absent;

            /// <summary>
            /// Each call names a switch without its dash and gives the value to use when the switch
            /// is absent or has no value after it.
            /// </summary>
            protected override int Run()
            {
                Account = GetStringArgument("account", "none");
                Index = GetIntArgument("queryindex", -1);
                Pause = GetBoolArgument("pause", true);
                Flag = GetBoolArgument("flag", false);
                Absent = GetBoolArgument("absent", true);
                Missing = GetStringArgument("missing", "default");
                Trailing = GetStringArgument("trailing", "default");
                return 7;
            }
        }

        [Fact]
        public void RunReadsNamedValuesBooleansAndMissingValues()
        {
            var app = new ArgumentsApplication();
            // Traced: -pause takes the word no and reads false; -flag is followed by another
            // switch, so it has no value and reads true; -trailing ends the array, so it has no
            // value.
            int result = app.Run(new[] { "-account", "me@example.com", "-queryindex", "2", "-pause", "no", "-flag", "-verbose", "0", "-trailing" });

            Assert.Equal(7, result);
            Assert.Equal("me@example.com", app.Account);
            Assert.Equal(2, app.Index);
            Assert.False(app.Pause);
            Assert.True(app.Flag);      // a switch followed by another switch is on
            Assert.True(app.Absent);    // not given: the default
            Assert.False(app.Verbose);
            Assert.Equal("default", app.Missing);
            Assert.Equal("default", app.Trailing); // last argument without a value
        }

        class FailingApplication : ConsoleApplication
        {
            protected override int Run()
            {
                CheckStringArgument("query");
                return 0;
            }
        }

        [Fact]
        public void RunReturnsMinusOneWhenARequiredArgumentIsMissing()
        {
            Assert.Equal(-1, new FailingApplication().Run(new[] { "-other", "x" }));
        }
    }
}
