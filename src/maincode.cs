/*
 * Runs a companion pet as a BepInEx plugin with settings and buttons in a Configgy menu. Awake
 * builds the menu, hooks scene changes and loads an asset bundle from the plugin's folder. The
 * Harmony patches in Patches watch every enemy death: a death of the pet marks it dead, and any
 * other kill earns credits through GiveCreditsBasedOnEnemyClass. Credits, level and evolution live
 * in shared static persistent values, which the menu buttons spend or change to upgrade, refund,
 * evolve, revive, store or respawn the pet. Update recomputes the upgrade price and respawns the
 * pet through MakeFollower whenever it is missing, alive and in a level.
 */
using BepInEx;
using Configgy;
using HarmonyLib;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Linq;
using UnityEngine.AddressableAssets;
using System.Reflection;


namespace Follower
{
    /// <summary>
    /// Registers the class with BepInEx. The hard dependency makes sure Configgy is present,
    /// because Awake builds a ConfigBuilder and every menu entry below relies on it.
    /// </summary>
    [BepInPlugin("examplemods.follower", "Follower", "1.1.6")]
    [BepInDependency("Hydraxous.ULTRAKILL.Configgy", BepInDependency.DependencyFlags.HardDependency)]
    public class maincode : BaseUnityPlugin
    {
        /// <summary>
        /// The name is shown in every HUD message about the pet and has no other use in the shown
        /// code.
        /// </summary>
        [Configgy.Configgable("", "Follower Name", 0, "Your follower's name")]
        static ConfigInputField<string> followername = new ConfigInputField<string>("Pet");

        /// <summary>
        /// Created with empty text, because Update overwrites the label with the current level on
        /// every frame.
        /// </summary>
        [Configgy.Configgable("", "Follower Level", 0, "Your follower's level. Purely decorative")]
        static ConfigLabel followerlevelpublic = new ConfigLabel("",50);


        /// <summary>
        /// Update rewrites this label every frame from creds, followed by a yellow apostrophe used
        /// as the currency sign.
        /// </summary>
        [Configgy.Configgable("", "Your money", 0, "Your money. Purely decorative")]
        static ConfigLabel plymoney = new ConfigLabel("", 50);

        private bool candoshit = false;

        /// <summary>
        /// Limits the main-menu load message, or the missing-bundle warning, to the first main-menu
        /// scene change after start-up.
        /// </summary>
        private bool cansendhudmsg = true;

        /// <summary>
        /// Kept between 1 and 50 by the buttons: UpgradeCompanion stops at 50, RefundUpgrade stops
        /// at 1, and AdvanceEvolution resets it to 1.
        /// </summary>
        private static ConfiggyPersistent<int> followerlevel = new(1);

        /// <summary>
        /// Chooses the prefab in MakeFollower and multiplies the upgrade, revive and evolve prices.
        /// It starts at 1.
        /// </summary>
        private static ConfiggyPersistent<int> followerevolution = new(1);

        /// <summary>
        /// The currency. Kills add to it, and each purchase subtracts from it only after checking
        /// the balance, so no purchase can make it negative.
        /// </summary>
        private static ConfiggyPersistent<int> creds = new(0);

        /// <summary>
        /// Only Update writes this. The upgrade and refund buttons read the value from the latest
        /// frame.
        /// </summary>
        private static int upgprice;

        /// <summary>
        /// The live pet instance, or null while it is dead, stored or outside a level. Update
        /// refills it when it is null and the pet is not dead.
        /// </summary>
        private static GameObject follower;

        private static GameObject menufollower;

        private static AssetBundle bundle;

        public static GameObject gotcreds;
        public static GameObject followerhealth;
        public static GameObject followertargeting;
        /// <summary>
        /// True while the pet sits in storage. Storage also sets petdead, so this flag is what
        /// tells a stored pet apart from a killed one.
        /// </summary>
        private static bool companionstored = false;
        /// <summary>
        /// The health of the most recently spawned pet, read straight after spawning with its buffs
        /// applied.
        /// </summary>
        public static float maxhp;
        public static GameObject beam;
        public static BeamgunBeam bgbeam;


        /// <summary>
        /// Configgy calls the given static method when this button is pressed, so each handler
        /// below runs from the menu and not from game code.
        /// </summary>
        [Configgable("", "Evolve follower", 0, "Evolve companion")]
        static ConfigButton evolvecompanionbutton = new ConfigButton(EvolveCompanion, "Evolve");


        [Configgable("", "Upgrade follower", 0, "upgrade companion")]
        static ConfigButton upgcompanionbutton = new ConfigButton(UpgradeCompanion, "Upgrade");


        [Configgable("", "Refund a level", 0, "refund a level")]
        static ConfigButton refundbutton = new ConfigButton(RefundUpgrade, "Refund upgrade");


        [Configgable("", "Revive follower", 0, "revive companion")]
        static ConfigButton revivecompanionbutton = new ConfigButton(ReviveCompanion, "Revive");


        [Configgable("", "Unstuck follower", 0, "revive companion")]
        static ConfigButton unstuckcompanionbutton = new ConfigButton(UnstuckCompanion, "Unstuck");
        
        /// <summary>
        /// A header label that separates the storage button from the pet controls above it.
        /// </summary>
        [Configgy.Configgable("", "Shop", 0, "The shop.")]
        private static readonly ConfigLabel shoptext = new ConfigLabel("-- STORAGE --", 60);

        [Configgable("", "Select item to buy", 0, "Self explanatory.")]
        static ConfigButton storebutton = new ConfigButton(StoreCompanion, "Store Pet");



        /// <summary>
        /// The base price for one level. Upgrade, refund and evolve prices all scale from it.
        /// </summary>
        private static int defaultupgprice = 2500;

        /// <summary>
        /// Set both by a real death and by storing the pet. While it is true, Update does not
        /// respawn the pet and the upgrade buttons do not rebuild it.
        /// </summary>
        public static bool petdead = false;

        /// <summary>
        /// Picks the branch the next storage press takes: true stores the pet and false takes it
        /// back out. StoreCompanion flips it.
        /// </summary>
        private static bool storeonnextpress = true;

        public static ConfigBuilder ConfigBuilder { get; private set; }
        /// <summary>
        /// Blocks until the Addressables load is done, so callers get the asset back on the same
        /// frame.
        /// </summary>
        public static T Fetch<T>(string name)
        {
            return Addressables.LoadAssetAsync<T>(name).WaitForCompletion();
        }

        public enum ItemsToBuy
        {
            BigFollower = 1
        }


        /// <summary>
        /// With autofill the key is given the bundle's pet folder as a prefix. Every shown caller
        /// passes the full path and leaves autofill off.
        /// </summary>
        public static T FetchFromBundle<T>(string key, bool autofill = false) where T : UnityEngine.Object
        {
            return bundle.LoadAsset<T>(autofill ? "assets/formods/petfollower/" + key : key);
        }


        /// <summary>
        /// Passes empty strings for the two middle arguments, so only the text, delay and silent
        /// flag vary.
        /// </summary>
        public static void SendHudMessage(string msg, int delay, bool silent)
        {
            HudMessageReceiver.Instance.SendHudMessage(msg, "", "", delay, silent);
        }

        /// <summary>
        /// Types 1, 2 and 3 send the text to the log, the warning stream and the error stream in
        /// that order. Any other value writes nothing.
        /// </summary>
        public static void Log(string msg, int type = 1)
        {
            switch (type)
            {
                case 1:
                    Debug.Log(msg);
                    break;
                case 2:
                    Debug.LogWarning(msg);
                    break;
                case 3:
                    Debug.LogError(msg);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs once on load. The menu must be built before any Configgable field shows up, and the
        /// bundle is loaded only if no earlier Awake has already loaded it.
        /// </summary>
        public void Awake()
        {
            ConfigBuilder = new ConfigBuilder("examplemods.follower", "Follower");
            ConfigBuilder.Build();
            SceneManager.activeSceneChanged += OnSceneChange;
            MonoSingleton<GameConsole.Console>.Instance.RegisterCommand(new DebugSpawnScraphead());
            if (bundle == null)
            {
                // The bundle file "followermod" must sit in the same folder as the plugin's
                // assembly.
                var bundlepath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                bundle = UnityEngine.AssetBundle.LoadFromFile(Path.Combine(bundlepath, "followermod"));
                Log("Got bundle " + bundle?.ToString());

                // Lists every asset name in the bundle to the log. The null check in the loop
                // condition skips the listing when the file failed to load.
                for (int i = 0; bundle != null && i < bundle.GetAllAssetNames().Length; ++i)
                {
                    Log(bundle.GetAllAssetNames()[i]);
                }
            }
        }

        /// <summary>
        /// Only the main menu matters here. The first branch turns cansendhudmsg off, so at most
        /// one of the two branches runs per session.
        /// </summary>
        void OnSceneChange(Scene before, Scene after)
        {
            if(SceneHelper.CurrentScene == "Main Menu" && cansendhudmsg && bundle == null)
            {
                SendHudMessage("Follower mod failed to load.\r\n<color=green>The asset bundle (followermod) is missing or in the wrong place. please place it where the mod's .dll is located.</color>", 0, false);
                cansendhudmsg = false;
            }
            if (SceneHelper.CurrentScene == "Main Menu" && cansendhudmsg && bundle != null)
            {
                // The full bundle path is passed without autofill. A bundle that loaded but lacks
                // this asset fails here.
                Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/modloaded.prefab"));
                cansendhudmsg= false;
            }
        }

        public void Start()
        {
            // Applies every [HarmonyPatch] class in the assembly, which here is Patches, under the
            // plugin's ID.
            Harmony harmony = new Harmony("examplemods.follower");
            harmony.PatchAll();
        }

        public void Update()
        {
            // Example: at evolution 2 and level 30, the integer division 30/25 gives 1, so the
            // price is 2500*2*(1+1) = 10000. At levels 25 to 49 the multiplier is 2, and at level
            // 50 it is 3.
            upgprice = defaultupgprice * followerevolution.Value * (followerlevel.Value / 25 + 1);
            followerlevelpublic.SetLabelText("Level " + followerlevel.Value);
            plymoney.SetLabelText(creds.Value + "<color=yellow>'</color>");
            // The pet is made again on entering a level, after a revive and when taken out of storage.
            if (!petdead && SceneHelper.CurrentScene != "Main Menu" && follower == null)
            {
                follower = MakeFollower();
            }
        }

        [HarmonyPatch]
        public static class Patches
        {
            /// <summary>
            /// A Harmony prefix, so it runs before the game's Death(bool) and sees the enemy's
            /// state as it was before the original marks it.
            /// </summary>
            [HarmonyPrefix]
            [HarmonyPatch(typeof(EnemyIdentifier), "Death", new Type[] { typeof(bool) })]
            public static void CheckForDeath(EnemyIdentifier __instance)
            {
                // The pet is recognised by the name that MakeFollower writes into
                // overrideFullName, so this string and that one must stay the same.
                if (__instance.overrideFullName == "PlayerDrone")
                {
                    if (!companionstored)
                    {
                        SendHudMessage("<color=red>" + followername.Value + " has died...</color>", 0, false);
                    }
                    // The form-2 pet uses the stock Drone prefab, so its death explosion is
                    // swapped for a metal-break particle effect before the original Death spawns
                    // it.
                    if (followerevolution.Value == 2 && __instance.GetComponent<Drone>())
                    {
                        __instance.GetComponent<Drone>().explosion = new AssetReference("Assets/Particles/Breaks/BreakParticleMetal.prefab");

                    }
                    petdead = true;
                    Destroy(followerhealth);
                    Destroy(follower);
                }
                else
                {
                    // No credits in the scene named uk_construct or while cheats are on. The pet's
                    // own death never reaches this branch.
                    if (SceneHelper.CurrentScene != "uk_construct" && MonoSingleton<CheatsController>.instance.cheatsEnabled == false)
                    {
                        // Checking dead before the original runs means an enemy already marked
                        // dead pays nothing when Death is called on it again.
                        if (__instance.dead == false)
                        {
                            GiveCreditsBasedOnEnemyClass(__instance.enemyClass, __instance.enemyType, __instance.isBoss, !__instance.dontCountAsKills);
                        }
                    }
                }
            }

            /// <summary>
            /// A Harmony prefix that returns false makes Harmony skip the original method, so no
            /// Cyber Grind score is sent while the plugin is loaded.
            /// </summary>
            [HarmonyPatch(typeof(LeaderboardController), "SubmitCyberGrindScore")]
            [HarmonyPrefix]
            public static bool OnSubmitCyberGrindScore()
            {
                return false;
            }


            [HarmonyPatch(typeof(LeaderboardController), "SubmitLevelScore")]
            [HarmonyPrefix]
            public static bool OnSubmitLevelScore()
            {
                // Skips level score submission in the same way.
                return false;
            }
        }

        /// <summary>
        /// Spawns the pet for the current evolution near the player. Forms 1 to 5 appear 3 units
        /// above the player and forms 6 and 7 appear at the player's position. Any evolution
        /// outside 1 to 7 leaves o null, which logs an error and returns null.
        /// </summary>
        public static GameObject MakeFollower()
        {
            var player = MonoSingleton<NewMovement>.instance;
            GameObject o = null;
            // Forms 1 and 5 come from the plugin's bundle. The other forms are game prefabs loaded
            // through Addressables.
            if (followerevolution.Value == 1)
            {
                o = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/dronefleshsnakeeye.prefab"), player.transform.position + Vector3.up * 3, player.transform.rotation);
            }
            else if (followerevolution.Value == 2)
            {
                o = Instantiate(Fetch<GameObject>("Assets/Prefabs/Enemies/Drone.prefab"), player.transform.position + Vector3.up * 3, player.transform.rotation);
            }
            else if (followerevolution.Value == 3)
            {
                o = Instantiate(Fetch<GameObject>("Assets/Prefabs/Enemies/DroneSkull Variant.prefab"), player.transform.position + Vector3.up * 3, player.transform.rotation);
            }
            else if (followerevolution.Value == 4)
            {
                o = Instantiate(Fetch<GameObject>("Assets/Prefabs/Enemies/Virtue.prefab"), player.transform.position + Vector3.up * 3, player.transform.rotation);
                // Below level 50, forms 4 to 7 spawn at half scale. Levelling to 50 and then
                // rebuilding the pet gives the full size.
                if (followerlevel.Value < 50)
                {
                    o.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                }
            }
            else if (followerevolution.Value == 5)
            {
                o = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/mindflayer.prefab"), player.transform.position + Vector3.up * 3, player.transform.rotation);
                if (followerlevel.Value < 50)
                {
                    o.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                }
            }
            else if (followerevolution.Value == 6)
            {
                o = Instantiate(Fetch<GameObject>("Assets/Prefabs/Enemies/Gabriel.prefab"), player.transform.position, player.transform.rotation);
                if (followerlevel.Value < 50)
                {
                    o.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                }
                // The Gabriel forms get their AudioSource muted. The call assumes the prefab has
                // that component on its root.
                o.GetComponent<AudioSource>().volume = 0f;
            }
            else if (followerevolution.Value == 7)
            {
                o = Instantiate(Fetch<GameObject>("Assets/Prefabs/Enemies/Gabriel 2nd Variant.prefab"), player.transform.position, player.transform.rotation);
                if (followerlevel.Value < 50)
                {
                    o.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                }
                o.GetComponent<AudioSource>().volume = 0f;
            }
            
            // Turns the spawned enemy into an ally: it fights enemies, ignores the player, gets
            // all three buffs, and enemies ignore it.
            if (o != null)
            {
                
                var id = o.transform.GetComponent<EnemyIdentifier>();
                id.attackEnemies = true;
                id.ignorePlayer = true;
                id.healthBuff = true;
                id.damageBuff = true;
                id.speedBuff = true;
                o.AddComponent<Follow>();
                o.GetComponent<Follow>().followX = true;
                o.GetComponent<Follow>().followY = true;
                o.GetComponent<Follow>().followZ = true;
                o.GetComponent<Follow>().enabled = false;
                o.AddComponent<AlwaysLookAtCamera>();
                o.GetComponent<AlwaysLookAtCamera>().speed = 100;
                o.GetComponent<AlwaysLookAtCamera>().dontRotateIfBlind = true;
                o.GetComponent<AlwaysLookAtCamera>().enabled = false;
                o.transform.tag = "Untagged";
                // CheckForDeath matches this exact name to tell the pet's death from an ordinary
                // kill.
                id.overrideFullName = "PlayerDrone";
                id.difficultyOverride = 3;
                id.ignoredByEnemies = true;
                // Recorded after the buffs are set, so it holds whatever health the identifier
                // reports straight after spawning.
                maxhp = id.health;




                return o;
            }
            else
            {
                Log("Failed to create follower", 3);
                return null;
            }
        }

        


        /// <summary>
        /// The two blocks are independent. At level 50 with enough money only the max-level message
        /// appears, because the inner level check blocks the purchase. Below 50 without enough
        /// money only the shortfall is shown.
        /// </summary>
        public static void UpgradeCompanion()
        {
            if (followerlevel.Value >= 50)
            {
                SendHudMessage("<color=red>" + followername.Value + " is at maximum level (</color><color=green>50</color><color=red>)!</color>", 0, false);
            }
            else if (creds.Value < upgprice)
            {
                SendHudMessage("<color=red> Not enough money.\n You need " + (upgprice - creds.Value) + " more </color>",0,false);
            }

            // Example: level 10 at evolution 1 costs 2500. The level then becomes 11 and the
            // balance drops by 2500. The next frame's Update sets the new price.
            if (creds.Value >= upgprice)
            {
                if (followerlevel.Value < 50)
                {
                    SendHudMessage("<color=green>Successfully upgraded " + followername.Value + " for </color>" + upgprice + "<color=yellow>'</color>",0,false);
                    followerlevel.SetValue(followerlevel.Value + 1);
                    creds.SetValue(creds.Value - upgprice);
                    // Rebuilding the pet applies the new level at once, which matters at level 50,
                    // where forms 4 and up lose the half-scale spawn.
                    if(!petdead && SceneHelper.CurrentScene != "Main Menu")
                    {
                        Destroy(follower);
                        follower = MakeFollower();
                    }
                    
                }
            }
        }

        /// <summary>
        /// The cost is 10000 per evolution, so evolution 3 costs 30000. A stored pet counts as not
        /// dead here even though petdead is true.
        /// </summary>
        public static void ReviveCompanion()
        {
            if(petdead == false || companionstored == true)
            {
                SendHudMessage("<color=red>" + followername.Value + " is not dead!</color>", 0, false);
            }
            else if (creds.Value < 10000 * followerevolution.Value)
            {
                SendHudMessage("<color=red> Not enough money.\n You need " + (10000 * followerevolution.Value - creds.Value) + " more </color>", 0, false);
            }
            // Only petdead is cleared here. Update spawns the new pet on the next frame if the
            // player is in a level, or on entering one.
            if (creds.Value >= 10000 * followerevolution.Value && petdead == true && companionstored == false)
            {
                SendHudMessage("<color=green>Successfully Revived " + followername.Value + " for </color>" + (10000 * followerevolution.Value) + "<color=yellow>'</color>", 0, false);
                creds.SetValue(creds.Value - 10000 * followerevolution.Value);
                petdead = false;
                
            }
       }

        /// <summary>
        /// Respawns a live pet next to the player with the same health it had before. The old
        /// instance is destroyed first, so only one pet exists at a time.
        /// </summary>
        public static void UnstuckCompanion()
        {
            if(!petdead && SceneHelper.CurrentScene != "Main Menu")
            {
                // Health is read before Destroy, because the replacement spawns with full prefab
                // health.
                float savedhealth = follower.GetComponent<EnemyIdentifier>().health;
                Destroy(follower);
                follower = MakeFollower();
                follower.GetComponent<EnemyIdentifier>().health = savedhealth;
                // Forms below 5 copy the saved health into the Drone component and forms 5 and up
                // copy it into Machine, together with the identifier's own health.
                if(followerevolution.Value < 5)
                {
                    follower.GetComponent<Drone>().health = savedhealth;
                }
                if(followerevolution.Value >= 5)
                {
                    follower.GetComponent<Machine>().health = savedhealth;
                }
            }
        }

        /// <summary>
        /// Pays back half of the current upgrade price and lowers the level by one. Example: level
        /// 26 at evolution 1 has price 2500*1*2 = 5000, so the refund is 2500. Level 1 is never
        /// refunded.
        /// </summary>
        public static void RefundUpgrade()
        {
            if (followerlevel.Value > 1)
            {
                // The refund uses the price for the current level, which Update computed before
                // the level drops.
                SendHudMessage("<color=green>Successfully refunded an upgrade for </color>" + (upgprice / 2) + "<color=yellow>'</color>",0,false);
                creds.SetValue(creds.Value + upgprice / 2);
                followerlevel.SetValue(followerlevel.Value - 1);
                if (!petdead && SceneHelper.CurrentScene != "Main Menu")
                {
                    Destroy(follower);
                    follower = MakeFollower();
                }
                
            }
        }

        /// <summary>
        /// Requires level 50 and an evolution below 5. The three checks run in order, so only the
        /// first failure that applies produces a message.
        /// </summary>
        public static void EvolveCompanion()
        {
            if (followerlevel.Value < 50)
            {
                SendHudMessage("<color=red>" + followername.Value + " needs to be at maximum level (</color><color=green>50</color><color=red>)!</color>", 0, false);
            }
            else if (followerevolution.Value >= 5)
            {
                SendHudMessage("<color=red>" + followername.Value + " already at maximum evolution (</color><color=green>5</color><color=red>)!</color>", 0, false);
            }
            else if(creds.Value < Mathf.RoundToInt(defaultupgprice * 4 * followerevolution.Value * Mathf.Round(followerlevel.Value / 25) + 1))
            {
                SendHudMessage("<color=red> Not enough money.\n You need " + (Mathf.RoundToInt(defaultupgprice * 4 * followerevolution.Value * Mathf.Round(followerlevel.Value / 25) + 1) - creds.Value) + " more </color>", 0, false);
            }
            // At level 50 the integer division 50/25 gives 2, so evolution 1 costs
            // RoundToInt(2500*4*1*2 + 1) = 20001 and evolution 4 costs 80001. The same expression
            // appears in the shortfall message, the charge and the success message.
            if (followerlevel.Value >= 50 && followerevolution.Value < 5 && creds.Value >= Mathf.RoundToInt(defaultupgprice * 4 * followerevolution.Value * Mathf.Round(followerlevel.Value / 25) + 1))
            {
                SendHudMessage("<color=green>Successfully evolved " + followername.Value + " for </color>" + Mathf.RoundToInt(defaultupgprice * 4 * followerevolution.Value * Mathf.Round(followerlevel.Value / 25) + 1) + "<color=yellow>'</color>", 0, false);
                creds.SetValue(creds.Value - Mathf.RoundToInt(defaultupgprice * 4 * followerevolution.Value * Mathf.Round(followerlevel.Value / 25) + 1));
                AdvanceEvolution();
                if (menufollower != null)
                {
                    Destroy(menufollower);
                }
            }
        }

        /// <summary>
        /// The level goes back to 1, so the next evolution needs another 49 upgrades. The pet is
        /// rebuilt with the new evolution's prefab, now if it is alive in a level, else when it is
        /// next made. Since the level is now 1, forms 4 and up start at half scale.
        /// </summary>
        public static void AdvanceEvolution()
        {
            followerevolution.SetValue(followerevolution.Value + 1);
            followerlevel.SetValue(1);
            if (!petdead && SceneHelper.CurrentScene != "Main Menu")
            {
                Destroy(follower);
                follower = MakeFollower();
            }
        }

        /// <summary>
        /// Storage is a toggle driven by three flags. Storing sets companionstored and petdead to
        /// true. That makes the pet count as dead, so it is not respawned and the death message is
        /// suppressed. storeonnextpress records which branch the next press should take. The first
        /// block runs only when a stored pet is being taken out. The second block runs only when a
        /// live pet is being put in.
        /// </summary>
        public static void StoreCompanion()
        {
            // Only runs for a stored pet. Clearing both flags lets Update spawn a fresh pet on the
            // next frame in a level.
            if (petdead == true && companionstored == true && storeonnextpress == false)
            {
                Log("check 0 try");
                petdead = false;
                companionstored = false;
                if (follower != null)
                {
                    Destroy(follower);
                    if (followerhealth != null)
                    {
                        Destroy(followerhealth);
                    }
                }
                storebutton.SetLabel("Store pet");
            }


            // The first block leaves storeonnextpress false, so the second block cannot also run
            // during the same press.
            Log("check 0 = dead " + petdead + " stored " + companionstored);
            if (petdead == false && companionstored == false && storeonnextpress == true)
            {
                Log("check 1 try");
                companionstored = true;
                petdead = true;
                if (follower != null)
                {
                    Destroy(follower);
                    if (followerhealth != null)
                    {
                        Destroy(followerhealth);
                    }
                }
                storebutton.SetLabel("Remove pet from storage");
            }

            // storeonnextpress flips only when one of the branches above changed state. A press
            // while the pet is truly dead and not stored leaves it unchanged.
            if (petdead == false || companionstored == true)
            {
                storeonnextpress = !storeonnextpress;
            }
            Log("check 1 = dead " + petdead + " stored " + companionstored);
        }

        /// <summary>
        /// Adds credits for one kill, multiplied by the saved difficulty setting (default 1), and
        /// shows the amount in a popup. Each award destroys the previous popup first, so at most
        /// one is on screen.
        /// </summary>
        public static void GiveCreditsBasedOnEnemyClass(EnemyClass eclass, EnemyType etype, bool isboss, bool countasenemy)
        {
            Log("creds " + creds.Value);
            // A difficulty value of 0 makes every award 0. The popup still appears and shows 0.
            int mult = MonoSingleton<PrefsManager>.instance.GetInt("difficulty", 1);
            if (countasenemy)
            {
                // V2 is checked before the boss flag, so a V2 boss pays 10000 and never 5000.
                // Bosses pay 5000, and everything else pays by enemy class.
                if (etype == EnemyType.V2 || etype == EnemyType.V2Second)
                {
                    creds.SetValue(creds.Value + 10000 * mult);
                    if (gotcreds == null)
                    {
                        gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                        gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (10000 * mult) + "<color=yellow>'</color>";
                    }
                    else
                    {
                        Destroy(gotcreds);
                        gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                        gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (10000 * mult) + "<color=yellow>'</color>";
                    }
                }
                else if (isboss)
                {
                    // At difficulty 2 a boss kill adds 10000 credits and the popup shows 10000.
                    creds.SetValue(creds.Value + 5000 * mult);
                    if (gotcreds == null)
                    {
                        gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                        gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (5000 * mult) + "<color=yellow>'</color>";
                    }
                    else
                    {
                        Destroy(gotcreds);
                        gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                        gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (5000 * mult) + "<color=yellow>'</color>";
                    }
                }
                else
                {
                    // Husk and Other pay 1000, Machine 1500, Demon 2000 and Angel 3000, each times
                    // the difficulty. Any class not listed here pays nothing.
                    if (eclass == EnemyClass.Husk)
                    {
                        creds.SetValue(creds.Value + 1000 * mult);
                        if (gotcreds == null)
                        {
                            gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                            gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (1000 * mult) + "<color=yellow>'</color>";
                        }
                        else
                        {
                            Destroy(gotcreds);
                            gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                            gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (1000 * mult) + "<color=yellow>'</color>";
                        }
                    }
                    if (eclass == EnemyClass.Machine)
                    {
                        creds.SetValue(creds.Value + 1500 * mult);
                        if (gotcreds == null)
                        {
                            gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                            gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (1500 * mult) + "<color=yellow>'</color>";
                        }
                        else
                        {
                            Destroy(gotcreds);
                            gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                            gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (1500 * mult) + "<color=yellow>'</color>";
                        }
                    }
                    if (eclass == EnemyClass.Demon)
                    {
                        creds.SetValue(creds.Value + 2000 * mult);
                        if (gotcreds == null)
                        {
                            gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                            gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (2000 * mult) + "<color=yellow>'</color>";
                        }
                        else
                        {
                            Destroy(gotcreds);
                            gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                            gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (2000 * mult) + "<color=yellow>'</color>";
                        }
                    }
                    if (eclass == EnemyClass.Angel)
                    {
                        creds.SetValue(creds.Value + 3000 * mult);
                        if (gotcreds == null)
                        {
                            gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                            gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (3000 * mult) + "<color=yellow>'</color>";
                        }
                        else
                        {
                            Destroy(gotcreds);
                            gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                            gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (3000 * mult) + "<color=yellow>'</color>";
                        }
                    }
                    if (eclass == EnemyClass.Other)
                    {
                        creds.SetValue(creds.Value + 1000 * mult);
                        if (gotcreds == null)
                        {
                            gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                            gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (1000 * mult) + "<color=yellow>'</color>";
                        }
                        else
                        {
                            Destroy(gotcreds);
                            gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                            gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (1000 * mult) + "<color=yellow>'</color>";
                        }
                    }
                }
            }
            else
            {
                // Enemies flagged as not counting toward kills pay a flat 100 times the
                // difficulty, whatever their class.
                creds.SetValue(creds.Value + 100 * mult);
                if (gotcreds == null)
                {
                    gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                    gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (100 * mult) + "<color=yellow>'</color>";
                }
                else
                {
                    Destroy(gotcreds);
                    gotcreds = Instantiate(FetchFromBundle<GameObject>("assets/formods/petfollower/gotcredits.prefab"));
                    gotcreds.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = (100 * mult) + "<color=yellow>'</color>";
                }
            }
             // Logs the inputs, the multiplier and the resulting balance of each award.
             Log("class " + eclass.ToString() + " type " + etype.ToString() + " boss " + isboss.ToString() + " diff " + mult + " creds " + creds.Value);
        }

    }


}
