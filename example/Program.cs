// The host's part: the BepInEx stand-in starts the plug-in classes of the plug-in, of the
// stand-ins and of the plugins folder given on the command line; the game stand-in enters the main
// menu and opens an item spawner; frames run until loading ends.
using BepInEx.Bootstrap;
using FistVR;
using UnityEngine;

Chainloader.Start(args.Length > 0 ? args[0] : "plugins", typeof(OtherLoader.OtherLoader).Assembly, typeof(Chainloader).Assembly);
Game.EnterMainMenu();
Game.OpenItemSpawner();
while (Frame.Run()) { }
