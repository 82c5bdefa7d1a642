/*
 * Runs the game through Game.Play with a newline-separated command script and checks its text
 * output for the bundle load log, the settings page, the once-per-session main menu notice, the
 * console command and blocked score submission. Game.Run is given a folder copied from Game.Built,
 * which lets one test load without the bundle.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Follower.Tests
{
    public class LoadingTests
    {
        [Fact]
        public void Loading_logs_the_bundle_builds_the_settings_page_and_patches_the_game()
        {
            var output = Game.Play("menu\nscene Level 0-1\nkill Husk Filth");

            Assert.Contains("[Info] assets/formods/petfollower/gotcredits.prefab", output);
            Assert.Contains("Follower Name: Pet", output);
            Assert.Contains("Select item to buy: Store Pet", output);
            Assert.Contains("class Husk type Filth boss False diff 1 creds 1000", output);
        }

        [Fact]
        public void Main_menu_notice_is_shown_once_a_session()
        {
            var output = Game.Play("look\nscene Level 0-1\nscene Main Menu\nlook");
            // Two visits to the main menu (the first look and the return from Level 0-1) must
            // still produce only one notice.
            Assert.Single(Regex.Matches(output, @"modloaded\(Clone\)"));

            // Copies every built file except followermod into a fresh folder, so the mod starts
            // without its bundle. The failure message must appear once over two scenes, and
            // maincode.Awake must never be logged.
            var noBundle = Game.Folder();
            foreach (var file in Directory.GetFiles(Game.Built))
            {
                if (Path.GetFileName(file) != "followermod") File.Copy(file, Path.Combine(noBundle, Path.GetFileName(file)));
            }
            output = Game.Run(noBundle, "scene Level 0-1\nscene Main Menu", noBundle);
            // The folder is deleted before the asserts so a failing assert does not leave it
            // behind.
            Directory.Delete(noBundle, true);
            Assert.Single(Regex.Matches(output, "HUD: Follower mod failed to load"));
            Assert.DoesNotContain("maincode.Awake", output);
        }

        [Fact]
        public void Console_command_logs_its_line()
        {
            Assert.Contains("[Info] how did you even find this?", Game.Play("console follower-debug"));
        }

        [Fact]
        public void Scores_are_never_submitted()
        {
            Assert.DoesNotContain("submitted", Game.Play("scene Level 0-1\nsubmit"));
        }
    }
}
