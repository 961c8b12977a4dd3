using System;
using System.IO;
using Elvinor.FrogeSurvivors.Host;
using UnityEngine;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    public class HostTests : GameTest {
        [Fact]
        public void TheStartPlaysARunToTheWinScreenWithoutErrors() {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try {
                Assert.Equal(0, Program.Main(new[] { "1" }));
            } finally {
                Console.SetOut(console);
            }
            string log = output.ToString();

            Assert.Contains("Enemy killed", log);
            Assert.Contains("Night falls on day 1", log);
            Assert.Contains("Level-up reward taken", log);
            Assert.Contains("Harvested", log);
            Assert.Contains("Run won", log);
            NoErrors();
            // Unloading the scene writes the saves into the save folder.
            Engine.Reset();
            Assert.True(File.Exists(Path.Combine(SaveFolder, PersistentUpgrades.SAVE_FILE_NAME)));
        }
    }
}
