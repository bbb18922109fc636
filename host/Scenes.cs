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
            /// <summary>Made again on each load although an earlier copy is kept: its own Awake keeps the first and drops the new one.</summary>
            public bool Again;
        }

        private static Root R(string name, params string[] components) { return new Root { Name = name, Components = components }; }
        private static Root Again(string name, params string[] components) { return new Root { Name = name, Components = components, Again = true }; }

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
                Again("Shop", "Assets.Scripts.UIController.ShopController"),
                Again("CommonFront", "Assets.Scripts.UIController.MainFrontController"),
                R("CommonFront/Menu/Set", "Assets.Scripts.UIController.SetBool"),
                R("Planet", "Assets.Scripts.UIController.GlobalController"),
                R("Planet/MapCanvas/MapScroll", "Assets.Scripts.Utils.ScrollDragUtil"),
                R("TestGuiCommand", "TestGuiCommand"),
            },
            ["Main"] = new[] { R("PeltaLor"), R("TopCanvas"), R("ScreenCanvas"), R("ShadowCanvas"), R("Canvas", "CardHandle", "Card.UI.MainUI"), R("Canvas/UIAboveTheCard/Anchor/RewardAnchor"),
                R("AlgorithmTest", "AlgorithmTest") },
        };

        private static Assembly game;

        /// <summary>The names of the roots marked Again built so far (their first copies are kept).</summary>
        private static readonly HashSet<string> builtAgain = new HashSet<string>();

        public static Type FindType(string name)
        {
            if (game == null) game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Game") ?? Assembly.Load("Game");
            return game.GetType(name) ?? game.GetTypes().FirstOrDefault(t => t.Name == name);
        }

        /// <summary>
        /// The prefabs that Resources.Load gives (by path): the game components the unwritten prefab
        /// held and their wired fields (a child path, or child paths joined by ',' for an array).
        /// </summary>
        public static readonly Dictionary<string, Root> Prefabs = new Dictionary<string, Root>
        {
            ["prefab/UI/PlayBoard"] = new Root
            {
                Components = new[] { "Assets.Scripts.UIController.PlayBoardController" },
                Fields =
                {
                    ["Stars"] = "animator/Level_Info/Stars/Star_1,animator/Level_Info/Stars/Star_2,animator/Level_Info/Stars/Star_3",
                    ["Props"] = "animator/Level_Info/Props/Prop_1,animator/Level_Info/Props/Prop_2,animator/Level_Info/Props/Prop_3",
                },
            },
            ["prefab/UI/Guide"] = new Root { Components = new[] { "Assets.Scripts.UIController.GuideController" } },
            ["prefab/UI/ServicePanel"] = new Root { Components = new[] { "OptionBTNController" } },
        };

        /// <summary>
        /// Names that no scene or prefab holds as a child: the game makes these objects and names them
        /// itself (a card's highlight, taken from the pool and named "ToolTip"), and looks for them to
        /// learn whether it put one there.
        /// </summary>
        public static readonly string[] MadeByCode = { "ToolTip" };

        /// <summary>Builds the scene: every root first (inactive), then the components and fields, then all are woken in order.</summary>
        public static void Build(string scene)
        {
            if (!Table.TryGetValue(scene, out Root[] roots))
            {
                Debug.LogError("Host: no scene named " + scene);
                return;
            }
            Console.WriteLine("Host: scene " + scene);
            GameObject.RuntimeNames.UnionWith(MadeByCode);
            var made = new List<GameObject>();
            foreach (Root r in roots)
            {
                GameObject go;
                int slash = r.Name.LastIndexOf('/');
                if (slash > 0)
                {
                    // A child of a root made above, where the scene's script sits below the root.
                    GameObject parent = Find(r.Name.Substring(0, r.Name.IndexOf('/')), made);
                    if (parent == null || !made.Contains(parent)) continue;
                    go = parent.transform.Find(r.Name.Substring(r.Name.IndexOf('/') + 1)).gameObject;
                }
                else
                {
                    if (!r.Again && GameObject.Find(r.Name) != null) continue; // kept from an earlier scene
                    go = new GameObject(r.Name);
                    go.SetActive(false);
                    if (r.Kept) UnityEngine.Object.DontDestroyOnLoad(go);
                    made.Add(go);
                }
                AddComponents(go, r, path => Find(path, made));
            }
            foreach (GameObject go in made) PrefabWiring.Build(go.name, go);
            // Unity wakes a scene's roots in no fixed order. A root made again while its first copy is
            // kept drops itself in its Awake; these wake last, the later ones first, so that a kept bar
            // reloads before a dropped copy of another listens to it.
            var again = made.Where(g => roots.Any(r => r.Again && r.Name == g.name) && !builtAgain.Add(g.name)).ToList();
            foreach (GameObject go in made.Except(again)) go.SetActive(true);
            for (int i = again.Count - 1; i >= 0; i--) again[i].SetActive(true);
        }

        /// <summary>Fills a prefab that the prefab table names.</summary>
        public static void BuildPrefab(string path, GameObject prefab)
        {
            if (Prefabs.TryGetValue(path, out Root r))
                AddComponents(prefab, r, child => prefab.transform.Find(child).gameObject);
        }

        private static void AddComponents(GameObject go, Root r, Func<string, GameObject> find)
        {
            foreach (string c in r.Components)
            {
                Type t = FindType(c);
                if (t == null) { Console.WriteLine("Host: " + c + " is not in the build; " + r.Name + " goes without it"); continue; }
                Component comp = go.AddComponent(t);
                foreach (var f in r.Fields)
                {
                    FieldInfo field = t.GetField(f.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (field != null) field.SetValue(comp, Value(field.FieldType, f.Value, find));
                }
            }
        }

        /// <summary>The object at the path, as the field's type: a GameObject, one of its components, or an array of them.</summary>
        private static object Value(Type type, string paths, Func<string, GameObject> find)
        {
            if (type.IsArray)
            {
                string[] parts = paths.Split(',');
                Array array = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++) array.SetValue(Value(type.GetElementType(), parts[i], find), i);
                return array;
            }
            GameObject go = find(paths);
            if (go == null || type.IsAssignableFrom(typeof(GameObject))) return go;
            return go.GetComponent(type);
        }

        private static GameObject Find(string name, List<GameObject> made)
        {
            return made.FirstOrDefault(g => g.name == name) ?? GameObject.Find(name);
        }
    }
}
