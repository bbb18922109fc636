using Assets.Scripts.define;
using Assets.Scripts.UIController;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Gamelogic
{
    /// <summary>
    /// A level stone on the planet map: its number, the stars of its best score, a lock while the
    /// player has not reached it, and the festival marker. Clicking an open stone hands the level
    /// to the map, which moves the avatar there and opens the level board.
    /// </summary>
    public class GameLevel : MonoBehaviour
    {
        private const int STAR_MAX = 3;

        private int index;
        private Level level;
        private Text textLevel;
        private GameObject lockObj;
        private GameObject eventObj;
        private GameObject[] stars;

        void Awake()
        {
            textLevel = transform.Find("Text_Level").GetComponent<Text>();
            lockObj = transform.Find("Lock").gameObject;
            eventObj = transform.Find("Event").gameObject;
            stars = new GameObject[STAR_MAX];
            for (int i = 0; i < STAR_MAX; i++)
            {
                stars[i] = transform.Find("Stars/Star_" + (i + 1)).gameObject;
            }
            transform.GetComponent<Button>().onClick.AddListener(OnClick);
        }

        public int Index
        {
            get { return index; }
        }

        public Level Level
        {
            get { return level; }
        }

        /// <summary>
        /// A level is open once the player's level has reached it.
        /// </summary>
        public bool IsOpen
        {
            get { return null != level && level.ID <= Player.Instance.Level; }
        }

        public int StarCount { get; private set; }

        /// <summary>
        /// Shows level InLevel at map position InIndex; InShowEvent shows the festival marker with
        /// the item icon InEventIcon.
        /// </summary>
        public void InitData(int InIndex, Level InLevel, bool InShowEvent, string InEventIcon)
        {
            index = InIndex;
            level = InLevel;
            if (null == level)
            {
                gameObject.SetActive(false);
                return;
            }
            // The last four digits of the id give the level's number on its planet.
            textLevel.text = level.ID % 10000 + string.Empty;

            bool isOpen = IsOpen;
            lockObj.SetActive(!isOpen);
            StarCount = isOpen ? StaticData.GetInstance().GetLevelStarBylevel(level) : 0;
            for (int i = 0; i < STAR_MAX; i++)
            {
                stars[i].SetActive(i < StarCount);
            }

            eventObj.SetActive(InShowEvent && isOpen);
            if (InShowEvent && !string.IsNullOrEmpty(InEventIcon))
            {
                eventObj.GetComponent<Image>().sprite = Resources.Load(Constants.FIGURE_PATH + InEventIcon, typeof(Sprite)) as Sprite;
            }
        }

        public void OnClick()
        {
            if (!IsOpen)
            {
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CanNotRemove);
                return;
            }
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.LevelClick);
            MapController map = GetComponentInParent<MapController>();
            if (null == map)
            {
                map = FindObjectOfType<MapController>();
            }
            if (null != map)
            {
                map.OnLevelClick(level.ID);
            }
        }
    }
}
