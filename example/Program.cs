// The start: does the host's part (the plugin loader, the engine's frames and scenes, and what the player
// does in the game), reading one command a line from standard input.
using System;
using System.Linq;
using BepInEx.Bootstrap;
using Configgy;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

// Sets up a kept object with prefs, cheats, HUD and console components, hooks player creation to
// scene changes, loads the plugins and runs a first frame before the main menu. Each input line
// then splits into a first word, which picks the action, and the rest, its argument. The rest is
// also matched against the display names of all built settings pages. One engine frame runs after
// every command.
var game = new GameObject("Game");
Object.DontDestroyOnLoad(game);
var prefs = game.AddComponent<PrefsManager>();
var cheats = game.AddComponent<CheatsController>();
game.AddComponent<HudMessageReceiver>();
var console = game.AddComponent<GameConsole.Console>();
// The player is in every scene but the main menu.
SceneManager.activeSceneChanged += (before, after) => AddPlayer(after);
// The handler only sees later changes, so the scene active at start gets its player here; it is
// not kept, so the main-menu load below removes it again.
AddPlayer(SceneManager.GetActiveScene());
Chainloader.LoadPlugins(AppContext.BaseDirectory);
Engine.Frame();
SceneManager.LoadScene("Main Menu");

EnemyIdentifier last = null;
string line;
while ((line = Console.ReadLine()) != null && line != "quit")
{
    var words = line.Split(' ');
    var rest = line.Substring(words[0].Length).Trim();
    // A setting matches when the rest equals its display name or starts with that name plus a
    // space, so "set Follower Name Rex" finds "Follower Name"; the first match in page order wins.
    var setting = ConfigBuilder.Built.SelectMany(b => b.Page).FirstOrDefault(e => rest == e.Descriptor.DisplayName || rest.StartsWith(e.Descriptor.DisplayName + " "));
    switch (words[0])
    {
        case "scene":
            SceneManager.LoadScene(rest);
            break;
        // Without an earlier kill, "kill again" matches no kill case and is reported as Unknown.
        case "kill" when rest == "again" && last != null:
            last.Death(false);
            break;
        // For example, "kill Husk V2 boss nokill" makes an object named V2 and kills it at once;
        // the two flags are looked for anywhere in the line.
        case "kill" when words.Length > 2 && Enum.TryParse(words[1], out EnemyClass enemyClass) && Enum.TryParse(words[2], out EnemyType enemyType):
            last = new GameObject(words[2]).AddComponent<EnemyIdentifier>();
            last.enemyClass = enemyClass;
            last.enemyType = enemyType;
            last.isBoss = words.Contains("boss");
            last.dontCountAsKills = words.Contains("nokill");
            last.Death(false);
            break;
        // Only the first enemy named PlayerDrone dies; with none, the command is reported as
        // Unknown.
        case "killpet" when Object.FindObjectsOfType<EnemyIdentifier>().FirstOrDefault(e => e.overrideFullName == "PlayerDrone") is EnemyIdentifier pet:
            pet.Death(false);
            break;
        case "difficulty":
            prefs.SetInt("difficulty", int.Parse(rest));
            break;
        case "cheats":
            cheats.cheatsEnabled = rest == "on";
            break;
        case "menu":
            foreach (var e in ConfigBuilder.Built.SelectMany(b => b.Page))
            {
                Console.WriteLine(e.Descriptor.DisplayName + ": " + e.Shown);
            }
            break;
        case "press" when setting is ConfigButton button:
            button.Press();
            break;
        case "set" when setting != null && setting.Text != null:
            // The value is what follows the name ("Rex" in the example above), and it is assigned
            // through the element's Text setter.
            setting.Text = rest.Substring(setting.Descriptor.DisplayName.Length).Trim();
            break;
        case "console":
            console.ProcessInput(rest);
            break;
        case "submit":
            LeaderboardController.SubmitCyberGrindScore();
            LeaderboardController.SubmitLevelScore();
            break;
        case "look":
            // Only roots not kept between scenes are listed, in the format the tests compare
            // against.
            foreach (var g in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                var enemy = g.GetComponent<EnemyIdentifier>();
                Console.WriteLine(g.name + " at " + g.transform.position + " scale " + g.transform.localScale
                    + (enemy ? ", enemy " + (enemy.overrideFullName ?? enemy.enemyType.ToString()) + ", health " + enemy.health : "")
                    + string.Concat(g.GetComponentsInChildren<TextMeshProUGUI>().Select(t => ", text \"" + t.text + "\"")));
            }
            break;
        default:
            Console.WriteLine("Unknown: " + line);
            break;
    }
    Engine.Frame();
}

static void AddPlayer(Scene scene)
{
    if (scene.name != "Main Menu")
    {
        new GameObject("Player").AddComponent<NewMovement>().transform.position = new Vector3(2, 0, 5);
    }
}
