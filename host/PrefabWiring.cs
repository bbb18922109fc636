using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What the unwritten prefabs and scene objects hold beyond what Transform.Find makes: the
    /// children that code counts (childCount, GetChild) and the button calls wired in the editor
    /// (a path under the object, then "Component.Method" with an optional ":argument").
    /// </summary>
    public static class PrefabWiring
    {
        /// <summary>Prefab path (as Resources.Load names it) to the children it holds.</summary>
        public static readonly Dictionary<string, string[]> Children = new Dictionary<string, string[]>
        {
            // Seven daily gifts (DAY 1 to 7) and three reward slots of the open mail.
            ["prefab/UI/EmailBox"] = new[]
            {
                "animator/root/DailyGift/Panel/Day1", "animator/root/DailyGift/Panel/Day2", "animator/root/DailyGift/Panel/Day3",
                "animator/root/DailyGift/Panel/Day4", "animator/root/DailyGift/Panel/Day5", "animator/root/DailyGift/Panel/Day6",
                "animator/root/DailyGift/Panel/Day7",
                "animator/root/Email/Email_content/reward_panel/Reward1", "animator/root/Email/Email_content/reward_panel/Reward2",
                "animator/root/Email/Email_content/reward_panel/Reward3",
            },
            ["prefab/UI/Guide"] = new[] { "CloseBtn", "LeftBtn", "RightBtn", "Page_1", "Page_2", "Page_3", "Page_4" },
            ["prefab/UI/SubReward"] = new[] { "Button_ok", "chest", "Text_coin" },
            ["prefab/UI/WheelReward"] = new[] { "Button_ok", "chest", "Text_coin" },
        };

        /// <summary>Prefabs that hold no children beyond those listed above (so no "animator" child: PopWinManager shows and hides their Canvas).</summary>
        public static readonly HashSet<string> OnlyListedChildren = new HashSet<string> { "prefab/UI/Guide", "prefab/UI/SubReward", "prefab/UI/WheelReward" };

        /// <summary>Prefab path or scene root name to the children it holds inactive.</summary>
        public static readonly Dictionary<string, string[]> Inactive = new Dictionary<string, string[]>
        {
            ["CommonFront"] = new[] { "Menu/Button_Sale" },
            ["prefab/UI/Guide"] = new[] { "Page_2", "Page_3", "Page_4" },
            ["prefab/Item_task"] = new[] { "Button_reset" },
        };

        /// <summary>Prefab path or scene root name to its buttons' wired calls.</summary>
        public static readonly Dictionary<string, Dictionary<string, string>> Clicks = new Dictionary<string, Dictionary<string, string>>
        {
            ["CommonFront"] = new Dictionary<string, string>
            {
                ["Menu/Button_Profile"] = "MainFrontController.OnProfileClick",
                ["Menu/Button_Heart"] = "MainFrontController.OnHeartPurchaseClick",
                ["Menu/Button_Map"] = "MainFrontController.OnBackToPlanetClick",
            },
            ["prefab/UI/Profile"] = new Dictionary<string, string>
            {
                ["animator/Image_Face"] = "ProfileController.OnEditProfileClick",
                ["animator/Button_edit"] = "ProfileController.OnEditNameClick",
                ["animator/Button_achieve"] = "ProfileController.OnAchieveClick",
                ["animator/Button_fb"] = "ProfileController.OnFacebookClick",
                ["animator/Button_close"] = "ProfileController.OnProfileClose",
            },
            ["prefab/UI/PlayBoard"] = new Dictionary<string, string>
            {
                ["animator/Button_close"] = "PlayBoardController.OnBoardClose",
            },
            ["prefab/UI/Heart"] = new Dictionary<string, string>
            {
                ["animator/root/Button_fb"] = "HeartController.OnFbFriendRequest",
            },
        };

        /// <summary>Gives a blank prefab (or a scene root) the children and wired calls listed for it.</summary>
        public static void Build(string path, GameObject go)
        {
            if (Children.TryGetValue(path, out string[] children))
                foreach (string c in children) go.transform.Find(c);
            go.transform.childrenKnown = OnlyListedChildren.Contains(path);
            if (Inactive.TryGetValue(path, out string[] inactive))
                foreach (string c in inactive) go.transform.Find(c).gameObject.SetActive(false);
            if (!Clicks.TryGetValue(path, out Dictionary<string, string> clicks)) return;
            foreach (var pair in clicks)
            {
                string[] call = pair.Value.Split(':');
                string[] target = call[0].Split('.');
                object argument = call.Length > 1 ? (object)int.Parse(call[1]) : null;
                go.transform.Find(pair.Key).GetComponent<Button>().onClick.AddPersistentCall(go, target[0], target[1], argument);
            }
        }
    }
}
