/*
 * Runs the console host end to end with Console.Out captured, then reads the printed log with
 * regular expressions. The test starts twice on one save folder and resets only the game's statics
 * in between. The second summary must therefore add its gems to the first total and must announce
 * no achievement a second time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Elvinor.FrogeSurvivors.Host;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    public class HostTests : GameTest {
        [Fact]
        public void TheStartPlaysARunToTheWinScreenWithoutErrorsAndKeepsItsSaves() {
            string log = Start();
            Assert.Contains("Enemy killed", log);
            Assert.Contains("Night falls on day 1", log);
            Assert.Contains("Level-up reward taken", log);
            Assert.Contains("Harvested", log);
            Assert.Contains("Run won", log);
            NoErrors();
            Assert.True(File.Exists(Path.Combine(SaveFolder, PersistentUpgrades.SAVE_FILE_NAME)));

            // A second start on the same save folder carries the gems over and earns no achievement twice.
            ResetStatics();
            string second = Start();
            // The second total must equal the first run's total plus the gems earned in this run,
            // which shows the save carried the gems over.
            Assert.Equal(Gems(log) + Gems(second, 2), Gems(second));
            Assert.Empty(Achievements(log).Intersect(Achievements(second)));
            NoErrors();
        }

        private static string Start() {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try {
                // Requires exit code 0. The finally block puts the real console back even when
                // this assertion fails.
                Assert.Equal(0, Program.Main(new[] { "1" }));
            } finally {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>The summary's gems: the total (group 1) or those of this run (group 2).</summary>
        private static int Gems(string a_log, int a_group = 1) {
            // With no match the group value is empty and int.Parse throws, so a missing summary
            // line fails the test.
            return int.Parse(Regex.Match(a_log, @"gems (\d+) \((\d+) this run\)").Groups[a_group].Value);
        }

        private static string[] Achievements(string a_log) {
            return Regex.Matches(a_log, @"Achievement: (\w+)").Select(m => m.Groups[1].Value).ToArray();
        }
    }
}
