/*
 * Drives the shop buttons and kill commands through Game.Play and checks prices, the money and
 * level labels, and what the look command reports. The optional second argument is a list of
 * name=value lines that sets starting values such as maincode.creds, maincode.followerlevel and
 * maincode.followerevolution. Several tests rely on the order of commands, for example killing the
 * pet before evolving it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Follower.Tests
{
    public class ShopTests
    {
        [Fact]
        public void Kills_pay_by_type_boss_and_class_times_the_difficulty()
        {
            var output = Game.Play("scene Level 0-1\nkill Husk V2 boss\nkill Husk Filth boss\nkill Machine Drone\nkill Demon Schism\nkill Angel Virtue\nkill Other Stray\n"
                + "kill Husk Filth nokill\nkill again\ncheats on\nkill Husk Filth\ncheats off\ndifficulty 3\nkill Husk Filth\nlook\nscene uk_construct\nkill Husk Filth");

            // Each captured number is the running total after a paying kill, not the pay itself,
            // so the steps 10000, 5000, 1500, 2000, 3000, 1000 and 100 are what successive paying
            // kills added. The final 25600 is 3000 more than 22600, matching the 3000 shown in the
            // text line.
            Assert.Equal(new[] { "10000", "15000", "16500", "18500", "21500", "22500", "22600", "25600" }, Regex.Matches(output, @"diff \d creds (\d+)").Select(m => m.Groups[1].Value));
            Assert.Contains("text \"3000<color=yellow>'</color>\"", output);
        }

        [Fact]
        public void Labels_show_the_level_and_the_money()
        {
            Assert.Contains("Follower Level: Level 7\nYour money: 12500<color=yellow>'</color>", Game.Play("menu", "maincode.followerlevel=7\nmaincode.creds=12500"));
        }

        [Fact]
        public void Upgrade_takes_its_price_and_raises_the_level()
        {
            // Starting with 3000, the first upgrade costs 2500 and leaves 500. The second upgrade,
            // at level 2, reports 2000 short, so its price is also 2500.
            var output = Game.Play("scene Level 0-1\npress Upgrade follower\nmenu\npress Upgrade follower", "maincode.creds=3000");

            Assert.Contains("Successfully upgraded Pet for </color>2500", output);
            Assert.Contains("Follower Level: Level 2\nYour money: 500<", output);
            Assert.Contains("You need 2000 more", output);
            Assert.Contains("Pet is at maximum level", Game.Play("press Upgrade follower", "maincode.followerlevel=50\nmaincode.creds=99999"));
            // The price grows with the evolution and every 25 levels.
            Assert.Contains("for </color>10000", Game.Play("press Upgrade follower", "maincode.followerlevel=25\nmaincode.followerevolution=2\nmaincode.creds=10000"));
        }

        [Fact]
        public void Refund_gives_half_the_price_back_and_lowers_the_level_down_to_1()
        {
            // Starting at level 2, the first refund returns half of 2500, which is 1250, and drops
            // the pet to level 1. The second refund at level 1 must not pay again, which
            // Assert.Single checks.
            var output = Game.Play("scene Level 0-1\npress Refund a level\npress Refund a level\nmenu", "maincode.followerlevel=2");

            Assert.Single(Regex.Matches(output, "Successfully refunded an upgrade for </color>1250<"));
            Assert.Contains("Follower Level: Level 1\nYour money: 1250<", output);
        }

        [Fact]
        public void Evolve_needs_level_50_and_the_money_and_gives_the_next_form()
        {
            // The price is 20001, so 20000 is 1 short. The nokill kill adds 100, making 20100, and
            // evolving leaves 99. The pet returns to level 1, so the third press fails the level
            // 50 check.
            var output = Game.Play("scene Level 0-1\npress Evolve follower\nkill Husk Filth nokill\npress Evolve follower\nlook\nmenu\npress Evolve follower", "maincode.followerlevel=50\nmaincode.creds=20000");

            Assert.Contains("You need 1 more", output);
            Assert.Contains("Successfully evolved Pet for </color>20001", output);
            Assert.Contains(Game.Drone, output);
            Assert.Contains("Follower Level: Level 1\nYour money: 99<", output);
            Assert.Contains("Pet needs to be at maximum level", output);
            Assert.Contains("Pet already at maximum evolution", Game.Play("press Evolve follower", "maincode.followerlevel=50\nmaincode.followerevolution=5\nmaincode.creds=999999"));
            // A dead pet stays dead, and comes back in its new form.
            output = Game.Play("scene Level 0-1\nkillpet\npress Evolve follower\nlook\npress Revive follower\nlook", "maincode.followerlevel=50\nmaincode.creds=99999");
            // After killpet, the evolve takes 20001 from 99999, but look shows only the player and
            // the HUD, with no pet.
            Assert.Contains("20001<color=yellow>'</color>\n" + Game.Player + "HUD:", output);
            Assert.EndsWith(Game.Player + Game.Drone + ", health 10\n", output);
        }

        [Fact]
        public void Revive_needs_a_dead_pet_and_the_money_and_brings_it_back()
        {
            // At evolution 2 the revive price is 20000, so 15000 is 5000 short. The Virtue boss
            // kill covers the gap before the third press.
            var output = Game.Play("scene Level 0-1\npress Revive follower\nkillpet\npress Revive follower\nkill Angel Virtue boss\npress Revive follower\nlook", "maincode.followerevolution=2\nmaincode.creds=15000");

            Assert.Contains("Pet is not dead!", output);
            Assert.Contains("You need 5000 more", output);
            Assert.Contains("Successfully Revived Pet for </color>20000", output);
            Assert.Contains(Game.Drone, output);
        }

        [Fact]
        public void Unstuck_puts_the_follower_back_above_the_player_with_its_health()
        {
            var output = Game.Play("scene Level 0-1\npress Unstuck follower\nlook");

            Assert.EndsWith(Game.Player + Game.Pet + ", health 10\n", output);
        }

        [Fact]
        public void Store_takes_the_follower_away_and_brings_it_back()
        {
            // The first press stores the pet, so look shows only the player, and revive refuses
            // because a stored pet is not dead. The second press brings it back with health 10.
            var output = Game.Play("scene Level 0-1\npress Select item to buy\npress Revive follower\nmenu\nlook\npress Select item to buy\nmenu\nlook", "maincode.creds=10000");

            Assert.Contains("Select item to buy: Remove pet from storage\n" + Game.Player + "[Info]", output);
            Assert.Contains("Pet is not dead!", output);
            Assert.EndsWith("Select item to buy: Store pet\n" + Game.Player + Game.Pet + ", health 10\n", output);
        }
    }
}
