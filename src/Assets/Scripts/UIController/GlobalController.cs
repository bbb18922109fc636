/*
 * Drives a horizontal planet-selection screen and the map panel it opens into. Start builds one
 * item per Planet row under the scroll content, then centers the saved planet. While the user
 * drags, ListenerMethod tracks which planet's band holds the scroll value and blends heights and
 * scales, and Update snaps to that planet on release. Tapping the centered unlocked planet, or
 * calling MovePanelEnter, lowers the planets through their Animators and raises the map canvas
 * through MapController; BackToPlanet reverses this. currentId, preId, plantClick, isScrollMoving
 * and isEntering are shared by these paths, and static Constants flags read at start pick the
 * first state.
 */
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.Gamelogic;
using Assets.Scripts.Utils;
using DG.Tweening;
using Framework.SQLite3;
using Framework.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
    public class GlobalController : MonoBehaviour
    {
        /// <summary>
        /// Seconds of panel tween per planet stepped over; MovePanel multiplies it by the index
        /// distance.
        /// </summary>
        public float MoveSpeed;
        private ScrollRect scroller;

        /// <summary>
        /// Scroll content whose children are the planet items in planetList order, so a child index
        /// equals a planet index.
        /// </summary>
        private Transform panel;
        private GameObject itemChapter0;

        private Transform mapCanvas;
        
        private Button buttonAd;

        /// <summary>
        /// Last planet whose band held the scroll value; it keeps its value between calls when no
        /// band matches.
        /// </summary>
        private int bandIndex;

        /// <summary>
        /// currentId is the selected planet; preId is the one that last got WxOn, so MovePanel can
        /// switch it off again.
        /// </summary>
        private int currentId;
        private int preId;

        /// <summary>
        /// Set by ListenerMethod on any scroll change and cleared on release in Update or by a
        /// planet tap.
        /// </summary>
        private bool isScrollMoving;
        /// <summary>
        /// Click cooldown: cleared when a planet is tapped, set again by MovePanel or two seconds
        /// later by WaitClick.
        /// </summary>
        public bool plantClick = true;

        private bool isEntering;

        private List<Planet> planetList;
        private static UnityEngine.Events.UnityAction tp;

        /// <summary>
        /// Half a band width in scroll units, recomputed as 0.5 / (planets - 1) when a new drag
        /// begins.
        /// </summary>
        private float deltaX = 0.1f;
        /// <summary>
        /// Heights of the resting layout: posY1 for planets two or more away, posY2 (no
        /// initializer, so 0) for neighbours, posY3 for the selected one; ChangeChapterScale tweens
        /// to the same 150, 0 and -110.
        /// </summary>
        private float posY1 = 150;
        private float posY2;
        private float posY3 = -110;

        /// <summary>
        /// Looks up children by name, so the scene must keep MapCanvas, PlanetScroll/Panel and
        /// Button_ad; the ad button calls PlayAd with false and no callback.
        /// </summary>
        void Awake()
        {
            mapCanvas = transform.Find("MapCanvas");

            scroller = transform.Find("PlanetScroll").GetComponent<ScrollRect>();
            panel = transform.Find("PlanetScroll").Find("Panel");
            
            itemChapter0 = Resources.Load("Prefab/Item_chapter") as GameObject;

            buttonAd = transform.Find("Button_ad").GetComponent<Button>();
            buttonAd.onClick.AddListener(delegate ()
            {
                MainFrontController.Instance.PlayAd(false, null);
            });

            isEntering = false;
        }

        /// <summary>
        /// InitPlanetList must run before InitPlanetMapState, which indexes panel children by
        /// currentId.
        /// </summary>
        void Start()
        {
            MainFrontController.Instance.InitCamera();
            MainFrontController.Instance.SetCommonfrontActive(true);

            InitPlanetList();
            scroller.onValueChanged.AddListener(ListenerMethod);

            InitPlanetMapState();

        }

        /// <summary>
        /// Chooses the first state from static flags, clearing each flag it reads so it applies to
        /// one entry only. A newly entered planet is either opened in place with a sound or, half a
        /// second later, entered into the map over 1.5 s; a pending IsMap shows the map at once. In
        /// every case except IsMap, all planet animators get AlwaysUp.
        /// </summary>
        private void InitPlanetMapState()
        {
            bool keyMove = true;
            if (Constants.enter_new_planet)
            {
                Constants.enter_new_planet = false;
                currentId = LocalDynamicData.GetInstance().GetCurrentPlanetIndex();
                MovePanel(currentId);

                if (Constants.open_new_planet)
                {
                    Constants.open_new_planet = false;
                    // The sound is picked by offset from MapBirdFlyToward0, so planet 2 plays the
                    // enum value two past it; those values must be consecutive.
                    MonoSingleton<AudioManager>.Instance.PlaySound((AudioName)((int)AudioName.MapBirdFlyToward0 + currentId));
                    panel.GetChild(currentId).GetComponent<ItemPlanet>().OpenPlanet();
                }
                else
                {
                    StartCoroutine(OpenNewPlanet());
                }
            }
            else if (MainFrontController.Instance.IsMap)
            {
                // The map is shown directly, so the planets are not raised.
                keyMove = false;
                ShowMap();
                MainFrontController.Instance.IsMap = false;
            }
            if (keyMove)
            {
                for (int i = 0; i < panel.childCount; i++)
                {
                    panel.GetChild(i).GetComponent<Animator>().SetBool("AlwaysUp", true);
                }
            }
        }

        /// <summary>
        /// Reverses MoveToMap: shows the ad button and raises every planet, then lowers and clears
        /// the map.
        /// </summary>
        public void BackToPlanet()
        {
            PlanetsAllUp();
            HideMap();
        }

        /// <summary>
        /// Opens the map with a zero move time and without lowering the planets, as
        /// InitPlanetMapState does on a return to the map.
        /// </summary>
        public void ShowMap()
        {
            buttonAd.gameObject.SetActive(false);
            mapCanvas.GetComponent<MapController>().StartMap(0f);
            mapCanvas.GetComponent<Animator>().SetBool("IsState", true);
        }

        /// <summary>
        /// Both animator flags are cleared so a later MapMoveUp can set IsDown again.
        /// </summary>
        public void HideMap()
        {
            mapCanvas.GetComponent<Animator>().SetBool("IsState", false);
            mapCanvas.GetComponent<Animator>().SetBool("IsDown", false);
            mapCanvas.GetComponent<MapController>().ClearMap();
        }

        public void RefreshMapProps()
        {
            mapCanvas.GetComponent<MapController>().LoadMap();
        }

        public void RefreshMailStone()
        {
            mapCanvas.GetComponent<MapController>().RefreshMailStone();
        }

        /// <summary>
        /// Half a second after the opening MovePanel, enters the map with a 1.5 s move time.
        /// </summary>
        IEnumerator OpenNewPlanet()
        {
            yield return new WaitForSeconds(0.5f);
            MoveToMap(1.5f);
        }

        void Update()
        {
            // After a drag ends, stops ScrollRect inertia and tweens to the planet under the
            // scroll value; skipped while an entry is pending so its tween is not replaced.
            if (isScrollMoving && !isEntering && Input.GetMouseButtonUp(0))
            {
                isScrollMoving = false;
                scroller.StopMovement();
                MovePanel(currentId);
            }
        }

        /// <summary>
        /// value.x is the ScrollRect's normalized horizontal position from 0 to 1; with fewer than
        /// two planets there are no bands to find.
        /// </summary>
        public void ListenerMethod(Vector2 value)
        {
            if (panel == null || panel.childCount <= 1)
            {
                return;
            }
            
            int count = panel.childCount - 1;

            if (!isScrollMoving)
            {
                // deltaX stays fixed for the whole drag and is refreshed only when a new drag
                // starts.
                deltaX = 0.5f / count;
            }
            isScrollMoving = true;
            Transform item;

            for (int j = 0; j < panel.childCount; j++)
            {
                // Finds the planet whose band contains the scroll value; for count = 4 planet 2
                // covers 0.375 up to 0.625. If none fits, bandIndex keeps its last value.
                if (value.x >= 1f / count * j-deltaX && value.x < 1f / count * j + deltaX)
                {
                    bandIndex = j;
                    break;
                }
            }

            // A call that crosses into a new band only updates currentId; the layout is blended
            // from the next call on.
            if (bandIndex != currentId)
            {
                currentId = bandIndex;
            }
            else
            {
                // Offset from the selected planet's center in units of one band width, signed by
                // scroll direction; blend, its fractional part, mixes position and scale.
                float offset = (value.x - 1f / count * currentId) / deltaX / 2f;
                // While value.x lies inside the selected band, |offset| stays under 0.5, so blend
                // never passes half. Example: 4 gaps give deltaX 0.125; with currentId 2 and
                // value.x 0.55, offset is (0.55 - 0.5) / 0.125 / 2 = 0.2 and the selected scale
                // becomes 0.9 - 0.3 * 0.2 = 0.84.
                float blend = Mathf.Abs(offset) % 1f;
                for (int z = 0; z < panel.childCount; z++)
                {
                    item = panel.GetChild(z);
                    Vector3 itemPos = item.transform.localPosition;
                    if (currentId == z)
                    {
                        // The selected planet rises from posY3 toward the neighbour height and
                        // shrinks from 0.9 toward 0.6.
                        item.transform.localPosition = Vector3.Lerp(new Vector3(itemPos.x, posY3, itemPos.z), new Vector3(itemPos.x, posY2, itemPos.z), blend);
                        item.transform.Find("root").localScale = Vector3.Lerp(new Vector3(0.9f, 0.9f, 0.9f), new Vector3(0.6f, 0.6f, 0.6f), blend);
                    }
                    else if (Mathf.Abs(z - currentId) == 1)
                    {
                        // The sign of (z - currentId) * offset tells whether this neighbour lies on the
                        // side the scroll is moving away from.
                        if ((z - currentId) * offset < 0)
                        {
                            // The trailing neighbour drifts toward the far height and 0.4 scale.
                            item.transform.localPosition = Vector3.Lerp(new Vector3(itemPos.x, posY2, itemPos.z), new Vector3(itemPos.x, posY1, itemPos.z), blend);
                            item.transform.Find("root").localScale = Vector3.Lerp(new Vector3(0.6f, 0.6f, 0.6f), new Vector3(0.4f, 0.4f, 0.4f), blend);
                        }
                        else
                        {
                            // The leading neighbour moves toward the selected height and 0.9
                            // scale.
                            item.transform.localPosition = Vector3.Lerp(new Vector3(itemPos.x, posY2, itemPos.z), new Vector3(itemPos.x, posY3, itemPos.z), blend);
                            item.transform.Find("root").localScale = Vector3.Lerp(new Vector3(0.6f, 0.6f, 0.6f), new Vector3(0.9f, 0.9f, 0.9f), blend);
                        }
                    }
                    else
                    {
                        if ((z - currentId) * offset < 0)
                        {
                            // Trailing far planets are held at the far height and scale.
                            item.transform.localPosition = new Vector3(item.transform.localPosition.x, posY1, item.transform.localPosition.z);
                            item.transform.Find("root").localScale = new Vector3(0.4f, 0.4f, 0.4f);
                        }
                        else
                        {
                            // Leading far planets grow toward the neighbour height and 0.6 scale.
                            item.transform.localPosition = Vector3.Lerp(new Vector3(itemPos.x, posY1, itemPos.z), new Vector3(itemPos.x, posY2, itemPos.z), blend);
                            item.transform.Find("root").localScale = Vector3.Lerp(new Vector3(0.4f, 0.4f, 0.4f), new Vector3(0.6f, 0.6f, 0.6f), blend);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Tweens every planet over 0.3 s to the resting layout for currentId, with no scroll input
        /// needed.
        /// </summary>
        public void ChangeChapterScale()
        {
            for (int a = 0; a < panel.childCount; a++)
            {
                Transform item = panel.GetChild(a);
                if (currentId == a)
                {
                    item.transform.Find("root").DOScale(0.9f, 0.3f);
                    item.transform.DOLocalMoveY(-110, 0.3f);
                }else if(Mathf.Abs(currentId-a)==1)
                {
                    item.transform.DOLocalMoveY(0, 0.3f);
                    item.transform.Find("root").DOScale(0.6f, 0.3f);
                }
                else
                {
                    item.transform.DOLocalMoveY(150, 0.3f);
                    item.transform.Find("root").DOScale(0.4f, 0.3f);
                }
            }
        }
        #region 篮球关卡
        /// <summary>
        /// 初始化界面数据
        /// </summary>
        private void InitPlanetList()
        {
            // Clears old items so the children match planetList one for one.
            Utility.clearPanel(panel);

            planetList = StaticData.Handle.SelectListT<Planet>(string.Empty);

            for (int i = 0; i < planetList.Count; i++)
            {
                // The last planet gets zero levels and stars; the others sum the stars of the
                // levels looked up by their list index.
                if (i == planetList.Count - 1)
                {
                    InitPlanetItem(i, 0, 0);
                }
                else
                {
                    int currentStars = 0;
                    List<Level> levelList = StaticData.GetInstance().GetLevelsByPlanetId(i);
                    for (int j = 0; j < levelList.Count; j++)
                    {
                        currentStars += StaticData.GetInstance().GetLevelStarBylevel(levelList[j]);
                    }
                    InitPlanetItem(i, levelList.Count, currentStars);
                }
            }
            Vector2 realSize = panel.GetComponent<RectTransform>().sizeDelta;
            // Two extra 600-wide slots are added to the planets; 5 planets give (5 + 2) * 600 =
            // 4200.
            realSize.x = (panel.childCount + 2) * 600;
            panel.GetComponent<RectTransform>().sizeDelta = realSize;

            // Starts centered on the saved planet.
            MovePanel(LocalDynamicData.GetInstance().GetCurrentPlanetIndex());
        }

        /// <summary>
        /// 初始化行星的item
        /// </summary>
        private void InitPlanetItem(int planetIndex, int count, int currentStars)
        {
            int index = planetIndex;
            GameObject item = Instantiate(itemChapter0);
            item.transform.SetParent(panel, false);
            ItemPlanet itemScript = item.GetComponent<ItemPlanet>();
            itemScript.SetData(planetList[planetIndex],count, currentStars);
            itemScript.InitItem(planetIndex);
            // The handler logs the first-open events before handling the tap.
            item.transform.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                LogUtils.LogFirstEvent("FirstOpenPlanet");
                LogUtils.FopAfterExite();
                OnItemBallClick(index);
            });
        }
        /// <summary>
        /// Re-enables planet clicks two seconds after it starts.
        /// </summary>
        IEnumerator WaitClick()
        {
            yield return new WaitForSeconds(2f);
            plantClick = true;
        }
        /// <summary>
        /// Compares the selected planet's ID with Level rounded down to a multiple of 10000: Level
        /// 30012 gives 30000, so planets with ID up to 30000 count as unlocked. A Level of 0 is
        /// first replaced by Constants.LEVEL_1, which is written back to the player.
        /// </summary>
        public bool IsUnlockPlanet()
        {
            if (Player.Instance.Level == 0)
            {
                Player.Instance.Level = Constants.LEVEL_1;
            }
            int levelId = Player.Instance.Level % 10000;
            int planetId = Player.Instance.Level- levelId;
            return planetList[currentId].ID <= planetId;
        }


        /// <summary>
        /// 篮球点击
        /// </summary>
        private void OnItemBallClick(int index)
        {
            // A tap during the cooldown is dropped but still starts another WaitClick.
            if (!plantClick)
            {
                StartCoroutine(WaitClick());
                return;
            }
            plantClick = false;
            StartCoroutine(WaitClick());
            // Clearing this keeps Update from snapping the panel to currentId on top of this tap's
            // own move.
            isScrollMoving = false;

            if (currentId == index)
            {
                if (IsUnlockPlanet())
                {
                    // Choosing a planet other than the saved one sets the current level to that
                    // planet's last level before the map opens.
                    if (currentId != LocalDynamicData.GetInstance().GetCurrentPlanetIndex())
                    {
                        int LevelId = StaticData.GetInstance().GetLastLevelByPlanetId(planetList[currentId].ID);
                        LocalDynamicData.GetInstance().CurrentLevel = LevelId;
                    }
                    MoveToMap();
                }
                else
                {
                    Debug.Log("lock");
                }

            }
            else
            {
                // Tapping a side planet only scrolls it to the center; a second tap enters it.
                MovePanel(index);
            }
        }

        /// <summary>
        /// Does nothing when the selected planet is locked; otherwise lowers the planets and raises
        /// the map, whose move lasts moveTime.
        /// </summary>
        public void MoveToMap(float moveTime = 0)
        {
            if (IsUnlockPlanet())
            {
                PlanetsAllDown();

                StartCoroutine(MapMoveUp(moveTime));
            }
        }

        private void PlanetsAllDown()
        {
            buttonAd.gameObject.SetActive(false);
            Constants.planet_index = currentId;
            for (int i = 0; i < panel.childCount; i++)
            {
                if (i == currentId)
                {
                    Animator animator = panel.GetChild(i).GetComponent<Animator>();
                    animator.SetBool("IsUp", false);
                    animator.SetBool("AlwaysUp", false);
                }
                else
                {
                    // The other planets change through a coroutine that yields once first, so they
                    // follow the selected one.
                    StartCoroutine(OnePlanetDown(panel.GetChild(i)));
                }
            }
        }

        IEnumerator OnePlanetDown(Transform plantTransform)
        {
            yield return new WaitForSeconds(0);
            Animator animator = plantTransform.GetComponent<Animator>();
            animator.SetBool("IsUp", false);
            animator.SetBool("AlwaysUp", false);
        }

        private void PlanetsAllUp()
        {
            buttonAd.gameObject.SetActive(true);
            for (int i = 0; i < panel.childCount; i++)
            {
                panel.GetChild(i).GetComponent<Animator>().SetBool("IsUp", true);
            }
        }
        
        /// <summary>
        /// The map starts at once; its animator gets IsDown 0.3 s later.
        /// </summary>
        IEnumerator MapMoveUp(float moveTime)
        {
            mapCanvas.GetComponent<MapController>().StartMap(moveTime);
            yield return new WaitForSeconds(0.3f);
            Animator animator = mapCanvas.GetComponent<Animator>();
            animator.SetBool("IsDown", true);
        }

        /// <summary>
        /// Tween time grows with the number of planets crossed, at least one step: MoveSpeed 0.2
        /// from planet 1 to 4 gives 0.6 s toward x = -900 - 4 * 600 = -3300. A change of planet
        /// moves Wx from the old item to the new one; when index equals preId, currentId is left as
        /// it is. SetUpdate(true) makes the tween ignore Time.timeScale, and the duration is
        /// returned.
        /// </summary>
        private float MovePanel(int index)
        {
            int interval = Mathf.Abs(index - preId);
             if(interval == 0)
            {
                interval = 1;
            }
            if(preId != index)
            {
                panel.GetChild(preId).GetComponent<ItemPlanet>().WxOff();
                currentId = index;
                preId = index;
                panel.GetChild(preId).GetComponent<ItemPlanet>().WxOn();
            }
            plantClick = true;
            panel.DOLocalMoveX(-900 - currentId * 600, MoveSpeed*interval).SetEase(Ease.Linear).SetAutoKill(true).SetUpdate(true);
            return MoveSpeed * interval;
        }

        /// <summary>
        /// Scrolls to a planet and enters the map once the tween ends, with the same 2 s click
        /// cooldown as a tap.
        /// </summary>
        public void MovePanelEnter(int index)
        {
           
            if (!plantClick)
            {
                StartCoroutine(WaitClick());
                return;
            }
            StartCoroutine(WaitClick());
            float time = MovePanel(index);
            // MovePanel turns clicks back on, so the cooldown is set after it.
            plantClick = false;

            // Same unlock test as IsUnlockPlanet, without its Level 0 replacement; a locked planet
            // is only scrolled to.
            int levelId = Player.Instance.Level % 10000;
            int planetId = Player.Instance.Level - levelId;
            if (planetList[currentId].ID <= planetId)
            {
                // Only an entry that will run holds Update from snapping the panel.
                isEntering = true;
                StartCoroutine(WaitPanelEnter(time));
            }

        }

        /// <summary>
        /// Waits the MovePanel duration, then lets Update snap again and enters the map.
        /// </summary>
        private IEnumerator WaitPanelEnter(float time)
        {
            yield return new WaitForSeconds(time);
            isEntering = false;
            MoveToMap();
        }

        /// <summary>
        /// Forwards to each planet item, skipping children that have no ItemPlanet.
        /// </summary>
        public void ChangeAdCount()
        {
            if (panel == null || panel.childCount == 0)
            {
                return;
            }
            for (int i = 0; i < panel.childCount; i++)
            {
                if (panel.GetChild(i) == null || panel.GetChild(i).GetComponent<ItemPlanet>() == null)
                {
                    continue;
                }
                panel.GetChild(i).GetComponent<ItemPlanet>().ChangeAdCount();
            }
        }
        #endregion
    }
}
