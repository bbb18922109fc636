/*
 * Debug command window, toggled by F1 or by a sixth simultaneous touch, drawn with immediate-mode
 * GUILayout while visible. Update flips the visibility flag, OnGUI draws the window on each GUI
 * event, and DrawWindow uses the tab grid selection to pick one of four panels. The panels write
 * player data directly: item counts and high-score rows through DynamicData, the unlocked stage in
 * the PlayerInfo table, or a wipe of PlayerPrefs followed by quitting. Level IDs are checked
 * against StaticData before anything is written.
 */
using UnityEngine;
using Framework.SQLite3;

public class TestGuiCommand : MonoBehaviour
{

    bool isShowGUIWindow = false;
    public GUISkin CommandGUISkin;
    int commandIndex = 0;
    int lastTouchCount = 0;
    /// <summary>
    /// Places the 512x480 window flush with the bottom-right corner, using the screen size at the
    /// time the component is created.
    /// </summary>
    Rect windowRect = new Rect(Screen.width - 512, Screen.height - 480, 512, 480);

    string [] commands = new []
    {
        "道具",
        "三星",
        "星球",
        "重置",
    };

    string propID = string.Empty;
    string propCount = string.Empty;
    int[] allPropID = new []
    {
        20200001,20200002,20200003,20200004,20200005,20200006,20200007,
        20300001, 20300002, 20300003, 20300004, 20300005, 20300006, 20300007, 20300008, 20300009, 20300010, 20300011, 20300012,
    };

    /// <summary>
    /// Shared by the star and open-level panels, so text typed in one still shows after switching
    /// to the other.
    /// </summary>
    string levelID = string.Empty;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            isShowGUIWindow = !isShowGUIWindow;
        }
        // Toggles once when a sixth touch comes down, not on every frame it stays down.
        if (Input.touchCount > 5 && lastTouchCount <= 5)
        {
            isShowGUIWindow = !isShowGUIWindow;
        }
        lastTouchCount = Input.touchCount;
    }

    void OnGUI()
    {
        GUI.skin = CommandGUISkin;
        if (isShowGUIWindow)
        {
            // GUILayout.Window returns the rect after any drag, and storing it back keeps the
            // window where it was moved.
            windowRect = GUILayout.Window(0, windowRect, DrawWindow, "Test Command");
        }
    }

    void DrawWindow(int InID)
    {

        // Four labels in four columns give one row of tabs, and the returned index picks which
        // panel the switch below draws.
        commandIndex = GUILayout.SelectionGrid(commandIndex, commands, 4);

        switch(commandIndex)
        {
            case 0:
                DrawAddPropsWindows();
                break;
            case 1:
                DrawLevelStarWindows();
                break;
            case 2:
                DrawOpemLevelWindows();
                break;
            case 3:
                DrawResetWindows();
                break;
        }

        if (GUILayout.Button("Close"))
        {
            isShowGUIWindow = !isShowGUIWindow;
        }
        // Called with no argument, this lets the whole window act as a drag handle; it has to run
        // inside the window function.
        GUI.DragWindow();
    }

    void DrawAddPropsWindows()
    {
        GUILayout.BeginVertical("box");
        GUILayout.BeginHorizontal();
        GUILayout.Label("道具ID:", GUILayout.Width(156f));
        propID = GUILayout.TextField(propID);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("道具数量:", GUILayout.Width(156f));
        propCount = GUILayout.TextField(propCount);
        GUILayout.EndHorizontal();


        if (GUILayout.Button("更新"))
        {
            int id = 0, count = 0;
            // Both fields must parse as integers, otherwise the click does nothing.
            if (int.TryParse(propID, out id) && int.TryParse(propCount, out count))
            {
                DynamicData.GetInstance().UpdateItemData(id, count, true);
            }
        }

        if (GUILayout.Button("全部更新"))
        {
            for (int i = 0; i < allPropID.Length; ++i)
            {
                // Sets every listed ID to a count of 100, one UpdateItemData call each.
                DynamicData.GetInstance().UpdateItemData(allPropID[i], 100, true);
            }
        }
        GUILayout.Space(120);
        GUILayout.EndVertical();
    }

    void DrawLevelStarWindows()
    {
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        GUILayout.Label("关卡ID:", GUILayout.Width(156f));
        levelID = GUILayout.TextField(levelID);
        GUILayout.EndHorizontal();

        if (GUILayout.Button("更新"))
        {
            int id = 0;

            // Only IDs that parse and exist in the static Level table go on to touch the
            // high-score data.
            if (int.TryParse(levelID, out id) && StaticData.Handle.DataExistsByID<Level>(id))
            {
                Level data = StaticData.Handle.SelectTByID<Level>(id);
                Highscore highscore = DynamicData.Handle.SelectTByKeyValue<Highscore, HighscoreEnum>(HighscoreEnum.stage_id, SQLite3Operator.Equal, id);
                // Takes the third '|'-separated part of StarScore and adds one, so "10|20|30"
                // gives 31; StarScore needs at least three parts, each after the second being
                // ignored.
                int newstar = System.Convert.ToInt32(data.StarScore.Split('|')[2]) + 1;
                // No stored score for this stage means a new row is inserted; otherwise the
                // existing row's score is overwritten.
                if (highscore == null)
                {
                    highscore = new Highscore(DynamicData.GetInstance().GetHighScoreCount(), id, newstar, 0);
                    DynamicData.Handle.InsertT(highscore);
                }
                else
                {
                    highscore.highscore = newstar;
                    DynamicData.Handle.UpdateT(highscore);
                }
            }
        }
        GUILayout.Space(20);
        GUILayout.Label("设置之后需要进入任意退出星球重新进入。");
        GUILayout.Space(100);
        GUILayout.EndVertical();
    }

    void DrawOpemLevelWindows()
    {
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        GUILayout.Label("关卡ID:", GUILayout.Width(156f));
        levelID = GUILayout.TextField(levelID);
        GUILayout.EndHorizontal();

        if (GUILayout.Button("开启"))
        {
            int id = 0;
            if (int.TryParse(levelID, out id) && StaticData.Handle.DataExistsByID<Level>(id))
            {
                // The ID was parsed as an int, so only digits are joined into the SQL set clause
                // for the PlayerInfo row with ID 1.
                DynamicData.Handle.Update("PlayerInfo", "ID == 1", "stage = " + id);
            }
        }

        if (GUILayout.Button("开启全部关卡"))
        {
            // Writes a fixed stage value to the same PlayerInfo row, skipping the StaticData
            // check.
            DynamicData.Handle.Update("PlayerInfo", "ID == 1", "stage = 10070060");
        }

        GUILayout.Space(20);
        GUILayout.Label("设置之后需要重启游戏。");
        GUILayout.Space(100);
        GUILayout.EndVertical();
    }

    void DrawResetWindows()
    {
        if (GUILayout.Button("Reset"))
        {
            // Deletes all PlayerPrefs keys, closes the database, and then quits; in the editor
            // Application.Quit has no effect, so play mode keeps running.
            PlayerPrefs.DeleteAll();
            DynamicData.Handle.CloseDB();
            Application.Quit();
        }
        GUILayout.Space(320);
    }
}
