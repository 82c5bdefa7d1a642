// Stand-in for the game's own classes that the plugin and the example use: enemies, the player, the HUD,
// prefs, cheats, the leaderboards and the console. The methods that Harmony patches are kept from inlining,
// so that no caller bypasses a patch.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;

/// <summary>
/// Each MonoSingleton subclass stores its most recently constructed instance as its static
/// instance. The enemy and other game components only hold fields, and Death only sets dead. Prefs
/// keep ints in memory, and the HUD, leaderboards and console print to standard output. The console
/// runs the registered command whose Command equals the line's first word.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    public static T instance { get; private set; }
    public static T Instance => instance;

    protected MonoSingleton() => instance = (T)this;
}

public enum EnemyClass { Husk, Machine, Demon, Angel, Other }

public enum EnemyType { Filth, Stray, Schism, Drone, Cerberus, Virtue, Mindflayer, Gabriel, V2, V2Second }

public class EnemyIdentifier : MonoBehaviour
{
    public EnemyClass enemyClass;
    public EnemyType enemyType;
    public bool isBoss, dontCountAsKills, dead;
    public float health = 10;
    public string overrideFullName;
    public bool attackEnemies, ignorePlayer, healthBuff, damageBuff, speedBuff, ignoredByEnemies;
    public int difficultyOverride = -1;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Death(bool fromExplosion) => dead = true;
}

public class Drone : MonoBehaviour
{
    public float health;
    public AssetReference explosion;
}

public class Machine : MonoBehaviour
{
    public float health;
}

public class NewMovement : MonoSingleton<NewMovement> { }

public class Follow : MonoBehaviour
{
    public bool followX, followY, followZ;
}

public class AlwaysLookAtCamera : MonoBehaviour
{
    public float speed;
    public bool dontRotateIfBlind;
}

public class BeamgunBeam : MonoBehaviour { }

public class CheatsController : MonoSingleton<CheatsController>
{
    public bool cheatsEnabled;
}

public class PrefsManager : MonoSingleton<PrefsManager>
{
    readonly Dictionary<string, int> ints = new Dictionary<string, int>();

    public int GetInt(string key, int fallback = 0) => ints.TryGetValue(key, out var value) ? value : fallback;

    public void SetInt(string key, int value) => ints[key] = value;
}

public static class SceneHelper
{
    public static string CurrentScene => SceneManager.GetActiveScene().name;
}

public class HudMessageReceiver : MonoSingleton<HudMessageReceiver>
{
    public void SendHudMessage(string newmessage, string newinput = "", string newmessage2 = "", int delay = 0, bool silent = false) => Console.WriteLine("HUD: " + newmessage);
}

public static class LeaderboardController
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SubmitCyberGrindScore() => Console.WriteLine("Cyber grind score submitted");

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SubmitLevelScore() => Console.WriteLine("Level score submitted");
}

namespace GameConsole
{
    public interface ICommand
    {
        string Name { get; }
        string Description { get; }
        string Command { get; }
        void Execute(Console con, string[] args);
    }

    public class Console : MonoSingleton<Console>
    {
        readonly List<ICommand> commands = new List<ICommand>();

        public void RegisterCommand(ICommand command) => commands.Add(command);

        /// <summary>
        /// A typed line runs the command named by its first word, with the rest as its args.
        /// </summary>
        public void ProcessInput(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var command = commands.FirstOrDefault(c => c.Command == words.FirstOrDefault());
            if (command == null)
            {
                System.Console.WriteLine("Unknown command: " + line);
                return;
            }
            command.Execute(this, words.Skip(1).ToArray());
        }
    }
}
