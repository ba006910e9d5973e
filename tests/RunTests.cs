using CalveDex.Managers;
using Xunit;

namespace Tests
{
    /// <summary>A run in the stage scene: the player's HP, damage, death and the coffin.</summary>
    public class RunTests
    {
        /// <summary>From the title to the first stage with Renfield, as the player gets there.</summary>
        static void StartRun(string save = null)
        {
            if (save != null)
            {
                TestGame.WriteSave(save);
            }
            TestGame.Start(keepSave: save != null);
            TestGame.ToTitle();
            TestGame.Run("click NewGame", "wait 3", "press Submit", "press Submit", "frames 5");
        }

        [Fact]
        public void HitsLowerTheHpExceptDuringIFramesAndInvincibility()
        {
            StartRun();
            var player = CharacterController.Services;
            var gameplay = GameplayManager.Services;

            Assert.Equal(30f, player.TakeDamage(null, 30f), 3);
            Assert.Equal(70f, gameplay.CurrentHP, 3);
            Assert.Equal(0f, player.TakeDamage(null, 30f));

            TestGame.Run("wait 0.6");
            gameplay.IncrementInvincibilityCounter();
            Assert.Equal(0f, player.TakeDamage(null, 30f));
            gameplay.DecrementInvincibilityCounter();
            Assert.Equal(30f, player.TakeDamage(null, 30f), 3);
            Assert.Contains("[bar HP = 40%]", TestGame.Run("wait 1", "screen"));
        }

        [Fact]
        public void ALethalHitEndsTheRunUnlessACoffinRevivesThePlayerOnce()
        {
            StartRun(@"{ ""coffinsTotal"": 1 }");
            var player = CharacterController.Services;
            var gameplay = GameplayManager.Services;
            Assert.Equal(1, gameplay.CoffinCount);

            player.TakeDamage(null, 500f);
            Assert.True(gameplay.IsAlive);
            Assert.Equal(50f, gameplay.CurrentHP, 3);
            Assert.Equal(0, gameplay.CoffinCount);

            TestGame.Run("wait 1");
            player.TakeDamage(null, 500f);
            Assert.False(gameplay.IsAlive);
            Assert.Equal(GameplayManager.GameplayState.GameOver, gameplay.GameState);
        }
    }
}
