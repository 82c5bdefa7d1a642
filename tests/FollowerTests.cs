/*
 * Each test starts the built example in a fresh temporary folder, optionally seeded with saved
 * settings, and feeds it command lines. It then checks the printed text for the pet in each scene,
 * its form for each evolution, its death message and name, and what a second run reads back.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Follower.Tests
{
    public class FollowerTests
    {
        [Fact]
        public void Follower_appears_in_each_level_and_not_in_the_main_menu()
        {
            var output = Game.Play("look\nscene Level 0-1\nlook\nscene Level 0-2\nlook");

            // The main menu holds the notice alone; the level's first look starts with the player.
            Assert.Contains("modloaded(Clone) at (0, 0, 0) scale (1, 1, 1)\n" + Game.Player, output);
            // Two matches of the player followed directly by the pet mean the pet appears in both
            // levels, listed right after the player each time.
            Assert.Equal(2, Regex.Matches(output, Regex.Escape(Game.Player + Game.Pet)).Count);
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
        public void Follower_dies_with_a_message_unless_stored_and_stays_gone()
        {
            var output = Game.Play("scene Level 0-1\npress Select item to buy\nkillpet\npress Select item to buy\nkillpet\nlook\nlook");

            Assert.Single(Regex.Matches(output, "has died"));
            // The only death message comes just before the two looks, so it comes from the second
            // killpet, and each look then lists only the player.
            Assert.EndsWith("HUD: <color=red>Pet has died...</color>\n" + Game.Player + Game.Player, output);
        }

        [Fact]
        public void Messages_use_the_typed_name()
        {
            Assert.Contains("HUD: <color=red>Rex has died...</color>", Game.Play("scene Level 0-1\nset Follower Name Rex\nkillpet"));
        }

        [Fact]
        public void Level_evolution_money_and_name_are_kept_between_runs()
        {
            var folder = Game.Folder("maincode.followerlevel=50\nmaincode.creds=20001");
            Game.Run(folder, "press Evolve follower\nscene Level 0-1\nkill Husk V2\npress Upgrade follower\nset Follower Name Rex");
            // The second run starts from the settings the first run saved into the same folder.
            var output = Game.Run(folder, "scene Level 0-1\nlook\nmenu");

            Assert.Contains(Game.Drone, output);
            Assert.Contains("Follower Name: Rex\nFollower Level: Level 2\nYour money: 5000<", output);
        }
    }
}
