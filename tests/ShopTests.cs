using Xunit;

namespace Follower.Tests
{
    public class ShopTests
    {
        [Fact]
        public void Upgrade_takes_its_price_and_raises_the_level()
        {
            var output = Game.Play("scene Level 0-1\npress Upgrade follower\nmenu", "maincode.creds=3000");

            Assert.Contains("Successfully upgraded Pet for </color>2500", output);
            Assert.Contains("Follower Level: Level 2\nYour money: 500<", output);
        }
    }
}
