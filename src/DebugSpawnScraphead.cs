/*
 * Console command "follower-debug" that ignores its arguments and its console, and only passes a
 * fixed message at level 1 to maincode.Log.
 */
using System;
using BepInEx;
using GameConsole;

namespace Follower 
{
    public class DebugSpawnScraphead : GameConsole.ICommand
    {
        public string Name { get { return "follower-debug"; } }
        public string Description { get { return ""; } }
        public string Command { get { return "follower-debug"; } }

        public void Execute(GameConsole.Console con, string[] args)
        {
            maincode.Log("how did you even find this?", 1);
        }
    }
}
