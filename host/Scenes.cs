using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The scenes that the engine would load: for each scene name, the root objects it holds and the
    /// game components on them, named by type so that a class not in the build yet is skipped.
    /// </summary>
    public static class Scenes
    {
        public class Root
        {
            public string Name;
            public string[] Components = new string[0];
            /// <summary>Component field name to the path of the object it points at.</summary>
            public Dictionary<string, string> Fields = new Dictionary<string, string>();
            /// <summary>Kept across scene loads, as the scene's own marker would keep it.</summary>
            public bool Kept;
        }

        private static Root R(string name, params string[] components) { return new Root { Name = name, Components = components }; }

        public static readonly Dictionary<string, Root[]> Table = new Dictionary<string, Root[]>
        {
            ["Splash"] = new[] { R("Splash", "Assets.Scripts.Gamelogic.Splash") },
            ["Init"] = new[]
            {
                new Root { Name = "PeltaLor", Kept = true },
                R("Music"),
                R("AudioClipSet"),
                new Root { Name = "DontDestroy", Components = new[] { "InitDontDestroyGo" },
                    Fields = { ["Go_Music"] = "Music", ["Go_AudioClipSet"] = "AudioClipSet" } },
                R("Canvas", "Assets.Scripts.Gamelogic.Init"),
            },
            ["Tutorial"] = new[] { R("PeltaLor"), R("TopCanvas"), R("Canvas", "CardHandleTutorial") },
            // Lobby: the bar and the shop are kept across scenes (DontDestroyOnLoad); Planet holds the
            // planet list and its child MapCanvas (found by GlobalController and MapController) the map.
            ["Lobby"] = new[]
            {
                R("PeltaLor"), R("TopCanvas"), R("ScreenCanvas"), R("ShadowCanvas"), R("ScreenCamera"),
                R("Shop", "Assets.Scripts.UIController.ShopController"),
                R("CommonFront", "Assets.Scripts.UIController.MainFrontController"),
                R("Planet", "Assets.Scripts.UIController.GlobalController"),
                R("TestGuiCommand", "TestGuiCommand"),
            },
            ["Main"] = new[] { R("PeltaLor"), R("TopCanvas"), R("ScreenCanvas"), R("Canvas", "CardHandle", "Card.UI.MainUI"),
                R("AlgorithmTest", "AlgorithmTest") },
        };

        private static Assembly game;

        public static Type FindType(string name)
        {
            if (game == null) game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Game") ?? Assembly.Load("Game");
            return game.GetType(name) ?? game.GetTypes().FirstOrDefault(t => t.Name == name);
        }

        /// <summary>Builds the scene: every root first (inactive), then the components and fields, then all are woken in order.</summary>
        public static void Build(string scene)
        {
            if (!Table.TryGetValue(scene, out Root[] roots))
            {
                Debug.LogError("Host: no scene named " + scene);
                return;
            }
            Console.WriteLine("Host: scene " + scene);
            var made = new List<GameObject>();
            foreach (Root r in roots)
            {
                if (GameObject.Find(r.Name) != null) continue; // kept from an earlier scene
                var go = new GameObject(r.Name);
                go.SetActive(false);
                if (r.Kept) UnityEngine.Object.DontDestroyOnLoad(go);
                made.Add(go);
                foreach (string c in r.Components)
                {
                    Type t = FindType(c);
                    if (t == null) { Console.WriteLine("Host: " + c + " is not in the build; " + r.Name + " goes without it"); continue; }
                    Component comp = go.AddComponent(t);
                    foreach (var f in r.Fields)
                        t.GetField(f.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.SetValue(comp, Find(f.Value, made));
                }
            }
            foreach (GameObject go in made) go.SetActive(true);
        }

        private static GameObject Find(string name, List<GameObject> made)
        {
            return made.FirstOrDefault(g => g.name == name) ?? GameObject.Find(name);
        }
    }
}
