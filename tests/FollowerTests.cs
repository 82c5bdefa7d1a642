using System.Text.RegularExpressions;
using Xunit;

namespace Follower.Tests
{
    public class FollowerTests
    {
        const string Pet = "dronefleshsnakeeye(Clone) at (2, 3, 5) scale (1, 1, 1), enemy PlayerDrone";

        [Fact]
        public void Follower_appears_in_a_level_and_again_after_a_revive()
        {
            var output = Game.Play("look\nscene Level 0-1\nlook\nkillpet\nlook\npress Revive follower\nlook", "maincode.creds=10000");

            // The main menu holds the notice alone; the level's first look starts with the player.
            Assert.Contains("modloaded(Clone) at (0, 0, 0) scale (1, 1, 1)\nPlayer at (2, 0, 5)", output);
            Assert.Equal(2, Regex.Matches(output, Regex.Escape(Pet)).Count);
        }

        [Theory]
        [InlineData("maincode.followerevolution=4", "Virtue(Clone) at (2, 3, 5) scale (0.5, 0.5, 0.5)")]
        [InlineData("maincode.followerevolution=5\nmaincode.followerlevel=50", "mindflayer(Clone) at (2, 3, 5) scale (1, 1, 1)")]
        [InlineData("maincode.followerevolution=7", "Gabriel 2nd Variant(Clone) at (2, 0, 5) scale (0.5, 0.5, 0.5)")]
        public void Each_evolution_takes_its_form(string settings, string pet)
        {
            Assert.Contains(pet + ", enemy PlayerDrone", Game.Play("scene Level 0-1\nlook", settings));
        }

        [Fact]
        public void Labels_show_the_level_and_the_money()
        {
            var output = Game.Play("menu", "maincode.followerlevel=7\nmaincode.creds=12500");

            Assert.Contains("Follower Level: Level 7\nYour money: 12500<color=yellow>'</color>", output);
        }

        [Fact]
        public void Console_command_logs_its_line()
        {
            Assert.Contains("[Info] how did you even find this?", Game.Play("console follower-debug"));
        }
    }
}
