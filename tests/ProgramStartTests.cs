using System.IO;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>The program's start: the host boots the player, runs typed commands and stops on quit.</summary>
    public class ProgramStartTests
    {
        [Fact]
        public void BootsSceneZeroRunsFramesAndQuits()
        {
            TestGame.Start();
            var output = new StringWriter();

            // Commands.Run returns true to go on and false on quit.
            Assert.True(Commands.Run("frames 10", output));
            Assert.True(Commands.Run("screen", output));
            Assert.False(Commands.Run("quit", output));

            // Only the ten commanded frames have run.
            Assert.Equal(10, UnityEngine.Time.frameCount);
            Assert.Contains("== scene " + Scenes.MenuScene, output.ToString());
        }
    }
}
