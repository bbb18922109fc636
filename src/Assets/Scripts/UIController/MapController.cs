/*
 * Builds and drives a planet's level map screen. Awake caches the scroll panel hierarchy and sizes
 * it to the screen. StartMap loads the planet's map data, creates one level node per MapInfo and
 * one milestone per entry, then after an optional delay places the player figure and rotates and
 * scrolls the map toward the current level. Level nodes under Maps are addressed by child index,
 * so their order must match the level list from StaticData. After a win the figure may walk from
 * the previous node to the current one, and the sale, rating and Facebook popups are chained in
 * that order; isFigureMoving blocks clicks while a walk runs.
 */
using Assets.PeltaLor.support;
using Assets.PeltaLor.utils;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.Gamelogic;
using Assets.Scripts.UIController.ScrollView;
using Assets.Scripts.Utils;
using DG.Tweening;
using Facebook.Unity;
using Framework.SQLite3;
using Framework.Tools;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utility = Framework.Tools.Utility;
namespace Assets.Scripts.UIController
{
  public class MapController : MonoBehaviour
  {
    public Camera Camera;
    private Transform levelMap;
    private Transform mapLv;
    private Transform mileStone;
    private Transform figureIcon;
    private Transform panelItem;
    private Transform bgSelect;
    /// <summary>
    /// Offset from a node to where the figure sits; it is rotated by the node's rotation, so the
    /// figure stays 140 units along the node's own up direction.
    /// </summary>
    private Vector3 move_pos = new Vector3(0.0f, 140f, 0.0f);
    private List<Level> levels = new List<Level>();
    private Image imageFace;
    private Image iconBorder;
    private Image bgGuang;
    private Image bgGuang2;
    private GameObject canvas;
    private SaleBundle saleBundle;
    public float MoveSpeed = 0.8f;
    /// <summary>
    /// Screen width in units of a 1080-high reference; e.g. a 1920x1080 screen gives 1920 and a
    /// 2340x1080 screen gives 2340.
    /// </summary>
    private float realWidth;
    private bool isPopSale;
    private bool isPopRate;
    private bool isPopFb;
    private bool isFigureMoving;

    private void Awake()
    {
      canvas = GameObject.Find("MapCanvas");
      Transform scrollPanel = this.transform.Find("MapScroll/Panel");
      panelItem = scrollPanel.Find("Item");
      levelMap = panelItem.Find("LevelMap");
      bgSelect = levelMap.Find("BGselect");
      bgGuang = scrollPanel.Find("bg_guang").GetComponent<Image>();
      bgGuang2 = scrollPanel.Find("bg_guang/bg_guang2").GetComponent<Image>();
      realWidth = (float) ((double) Screen.width * 1080.0 / (double) Screen.height);
      // The scrollable content is 3840 minus the visible width, so realWidth 1920 gives a
      // 1920-wide panel and wider screens get less to scroll.
      scrollPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(3840f - realWidth, 1080f);
      panelItem.GetComponent<RectTransform>().sizeDelta = new Vector2(3840f - realWidth, 1080f);
      panelItem.localPosition = new Vector3(0.0f, panelItem.localPosition.y, 0.0f);
      mapLv = levelMap.Find("Maps");
      mileStone = levelMap.Find("MileStone");
      figureIcon = panelItem.Find("LevelMap/Figure_Icon");
      imageFace = figureIcon.Find("Image_Face").GetComponent<Image>();
      iconBorder = figureIcon.Find("Image").GetComponent<Image>();
    }

    /// <summary>
    /// LoadMapScene is called before the coroutine starts; moveTime only delays figure placement,
    /// not node creation.
    /// </summary>
    public void StartMap(float moveTime = 0f)
    {
      isFigureMoving = false;
      MainFrontController.Instance.LoadMapScene();
      StartCoroutine(InitMap(moveTime));
    }

    /// <summary>
    /// LoadMap runs before the wait because InitFigurePos reads the node children it creates. Photo
    /// and border are refreshed with the current id passed as both old and new value.
    /// </summary>
    private IEnumerator InitMap(float moveTime)
    {
      LoadMap();
      yield return new WaitForSeconds(moveTime);
      InitFigurePos();
      UpdatePhoto(Player.Instance.IconId, Player.Instance.IconId);
      UpdateBorder(Player.Instance.BorderId, Player.Instance.BorderId);
    }

    /// <summary>
    /// Each subscription here is removed in OnDisable with the same handler, so any new one needs
    /// its pair there.
    /// </summary>
    private void OnEnable()
    {
      Player.Instance.Register(PlayerEnum.BorderId, UpdateBorder);
      Player.Instance.Register(PlayerEnum.IconId, UpdatePhoto);
      FacebookSup.FbLoginHandler2 += FbLoginSuccess;
      FacebookSup.FbLogoutHandler += FbLogoutHandler;
    }

    private void OnDisable()
    {
      Player.Instance.UnRegister(PlayerEnum.BorderId, UpdateBorder);
      Player.Instance.UnRegister(PlayerEnum.IconId, UpdatePhoto);
      FacebookSup.FbLoginHandler2 -= FbLoginSuccess;
      FacebookSup.FbLogoutHandler -= FbLogoutHandler;
    }

    /// <summary>
    /// Icon id 0 shows the Facebook head image of the first friend entry, and leaves the image
    /// unchanged when there is no such friend or its fb_id is empty. Any other id loads that item's
    /// sprite from Texture/figure. The old id is not used.
    /// </summary>
    private void UpdatePhoto(object oldIconId, object newIconId)
    {
      int iconId = (int) newIconId;
      if (iconId == 0)
      {
        FriendData firstFriend = DynamicData.GetInstance().GetFriendDataByIndex(0);
        if (firstFriend == null || firstFriend.fb_id.Equals(string.Empty))
          return;
        ImageUtil.Instance.SetHeadImage(firstFriend.fb_id, imageFace);
      }
      else
      {
        Item iconItem = StaticData.GetInstance().GetItemById(iconId);
        imageFace.sprite = Resources.Load("Texture/figure/" + iconItem.Icon, typeof (Sprite)) as Sprite;
      }
    }

    /// <summary>
    /// Loads the "_small" sprite of the border item's icon, and finds the border image again if the
    /// cached reference is null.
    /// </summary>
    private void UpdateBorder(object oldBorderId, object newBorderId)
    {
      Item borderItem = StaticData.GetInstance().GetItemById((int) newBorderId);
      if (iconBorder == null)
        iconBorder = figureIcon.Find("Image").GetComponent<Image>();
      iconBorder.sprite = Resources.Load("Texture/figure/" + borderItem.Icon + "_small", typeof (Sprite)) as Sprite;
    }

    /// <summary>
    /// Fetches the levels and planet for Constants.planet_index, loads Map_&lt;resId&gt;, and
    /// clears old nodes and milestones whether or not data was found. levels must be set before
    /// CreateLevel, which indexes it by node position.
    /// </summary>
    public void LoadMap()
    {
      levels = StaticData.GetInstance().GetLevelsByPlanetId(Constants.planet_index);
      Planet planet = StaticData.GetInstance().GetPlanetByIndex(Constants.planet_index);
      MapInfoCollection collection = LoadCollection("Map_" + planet.resId);
      ReadyMap();
      ClearMileStone();
      if (null != collection)//判断丢失的对象是否为空
      {
        // MapResource holds an "R|G|B" string of 0-255 integers; e.g. "255|128|0" becomes the
        // colour (1, about 0.502, 0) used for both glow images.
        string[] rgb = planet.MapResource.Split('|');
        Color color = new Color(int.Parse(rgb[0]) / (float) byte.MaxValue, int.Parse(rgb[1]) / (float) byte.MaxValue, int.Parse(rgb[2]) / (float) byte.MaxValue);
        bgGuang.color = color;
        bgGuang2.color = color;
        SkeletonAnimation bgAnimation = bgSelect.GetComponent<SkeletonAnimation>();
        SkeletonDataAsset skeletonDataAsset = Resources.Load("Spine/BGselect/BGselect_" + planet.resId + "/SkeletonData", typeof (SkeletonDataAsset)) as SkeletonDataAsset;

        // Initialize(true) rebuilds the skeleton from the newly assigned data before the
        // "animation" clip is set.
        bgAnimation.skeletonDataAsset = skeletonDataAsset;
        bgAnimation.Initialize(true);
        bgAnimation.AnimationName = "animation";
        // If no festival is active these stay null and empty, so no level shows the event icon.
        bool festivalFinished = false;
        string[] festivalLevels = null;
        string[] festivalStates = null;
        string evetIcon = string.Empty;
        // The festival window is read from PlayerPrefs; its start and end strings are parsed as
        // longs and compared inclusively with the current timestamp.
        FestivalTime festivalTime = PlayerPrefsUtility.GetT<FestivalTime>();
        if (festivalTime != null)
        {
          long startTime = long.Parse(festivalTime.StartTime);
          long endTime = long.Parse(festivalTime.EndTime);
          long timeStamp = TimeUtil.GetTimeStamp();
          if (timeStamp >= startTime && timeStamp <= endTime)
          {
            ChristmasEvent christmasEvent = StaticData.GetInstance().GetChristmasEventByPlanet(planet.ID);
            if (christmasEvent != null)
            {
              evetIcon = StaticData.GetInstance().GetItemById(christmasEvent.ToolID).Icon;
              Festival festival = DynamicData.GetInstance().GetFestivalByPlanet(planet.ID);
              // The first time a planet's event is seen inside the window, a festival record is
              // created from the event and inserted, so later loads reuse it.
              if (festival == null)
              {
                festival = DynamicData.GetInstance().CreateFestival(christmasEvent);
                DynamicData.GetInstance().Insert(festival);
              }
              festivalFinished = festival.IsFinish == 1;
              // Levels and State are parallel '|'-separated lists; CreateLevel pairs them by
              // position.
              festivalLevels = festival.Levels.Split('|');
              festivalStates = festival.State.Split('|');
            }
          }
        }
        // The running index is the node's position in the collection and also its index into
        // levels.
        int levelIndex = 0;
        foreach (MapInfo inInfo in collection.mapInfos)
          CreateLevel(levelIndex++, inInfo, festivalLevels, festivalStates, evetIcon, festivalFinished);
        MapInfo[] mileStones = collection.mileStones;
        if (mileStones != null)
        {
          int stoneIndex = 0;
          foreach (MapInfo inInfo in mileStones)
            CreateMileStone(stoneIndex++, inInfo, planet.ID);
        }
      }
      else
        Debug.LogError("关卡 Map_" + (Constants.planet_index + 1) + "配置信息为空！");
    }

    /// <summary>
    /// Plays the lock animation on the milestone at Constants.milestone, the index stored by
    /// OnMileStoneClick. Nothing happens if that index is out of range or the child has no
    /// ItemStone.
    /// </summary>
    public void RefreshMailStone()
    {
      if (this.mileStone == null || this.mileStone.childCount <= Constants.milestone)
        return;
      Transform child = this.mileStone.GetChild(Constants.milestone);
      if (child == null || child.GetComponent<ItemStone>() == null)
        return;
      child.GetComponent<ItemStone>().PlayLock();
    }

    /// <summary>
    /// Clears the level nodes and lays out the background for the current planet. Static bg and map
    /// images are hidden first, so a previous planet's layout does not carry over. Planets 0-4 use
    /// the Spine background scaled 1.2 at the origin. Planets 5 and up use it unscaled and 400
    /// lower, with the glow at -100 for planet 5 and -192 otherwise. Planet 6 hides the Spine
    /// background and shows the static images.
    /// </summary>
    public void ReadyMap()
    {
      if (this.mapLv == null)
        mapLv = this.canvas.transform.Find("MapScroll/Panel/Item/LevelMap/Maps");
      Utility.clearPanel(this.mapLv);
      panelItem.localRotation = Quaternion.identity;
      canvas.transform.Find("MapScroll/bg").gameObject.SetActive(false);
      panelItem.Find("LevelMap/map").gameObject.SetActive(false);
      this.bgSelect.gameObject.SetActive(true);
      if (Constants.planet_index >= 5)
      {
        bgSelect.localScale = Vector3.one;
        bgSelect.localPosition = new Vector3(0.0f, -400f, 0.0f);
        if (Constants.planet_index == 5)
          this.bgGuang.transform.localPosition = new Vector3(0.0f, -100f, 0.0f);
        else
          this.bgGuang.transform.localPosition = new Vector3(0.0f, -192f, 0.0f);
        if (Constants.planet_index == 6)
        {
          canvas.transform.Find("MapScroll/bg").gameObject.SetActive(true);
          panelItem.Find("LevelMap/map").gameObject.SetActive(true);
          bgSelect.gameObject.SetActive(false);
        }
      }
      else
      {
        panelItem.localRotation = Quaternion.identity;
        bgSelect.localScale = Vector3.one * 1.2f;
        bgSelect.localPosition = Vector3.zero;
        this.bgGuang.transform.localPosition = new Vector3(0.0f, -10f, 0.0f);
      }
    }

    /// <summary>
    /// Finds the MileStone container through the canvas if it is not cached, then empties it.
    /// </summary>
    public void ClearMileStone()
    {
      if (null == mileStone && canvas != null)
        mileStone = canvas.transform.Find("MapScroll/Panel/Item/LevelMap/MileStone");
      Utility.clearPanel(mileStone);
    }

    /// <summary>
    /// Empties the level nodes and resets the map rotation, with none of ReadyMap's background
    /// layout.
    /// </summary>
    public void ClearMap()
    {
      if (mapLv == null)
        mapLv = canvas.transform.Find("MapScroll/Panel/Item/LevelMap/Maps");
      Utility.clearPanel(mapLv);
      panelItem.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Loads MapData/&lt;name&gt; and returns its Clone() result, unloading the loaded asset
    /// afterwards. Returns null when no such resource exists.
    /// </summary>
    private MapInfoCollection LoadCollection(string inLevel)
    {
      //Resources.Load<MapInfoCollection>(inLevel):泛型方法 动态加载
      MapInfoCollection assetBundle = Resources.Load<MapInfoCollection>("MapData/" + inLevel);
      if (null != assetBundle)
      {
        MapInfoCollection mapInfoCollection = assetBundle.Clone();
        Resources.UnloadAsset(assetBundle);//从内存中卸载资源
        return mapInfoCollection;
      }
      return null;
    }

    /// <summary>
    /// Instantiates Prefab/Item_stone, places it from the MapInfo sibling index, position and
    /// rotation at unit scale, and gives ItemStone its index, the planet id and the click callback.
    /// </summary>
    private void CreateMileStone(int index, MapInfo inInfo, int planetId)
    {
      if (null == canvas)
        CreateCanvas();
      if (null == mileStone && canvas != null)
        mileStone = canvas.transform.Find("MapScroll/Panel/Item/LevelMap/MileStone");
      GameObject stoneObject = UnityEngine.Object.Instantiate(Resources.Load("Prefab/Item_stone")) as GameObject;
      if (stoneObject != null)
      {
        if (this.mapLv != null)
          stoneObject.transform.SetParent(this.mileStone.transform);
        // The parent is set first, so sibling index and local transform apply within the
        // container.
        stoneObject.transform.SetSiblingIndex(inInfo.SiblingIndex);
        stoneObject.transform.localPosition = inInfo.Position;
        stoneObject.transform.localScale = Vector3.one;
        stoneObject.transform.localRotation = inInfo.Rotation;
        ItemStone stone = stoneObject.transform.GetComponent<ItemStone>();
        stone.InitData(index, planetId, OnMileStoneClick);
      }
    }

    /// <summary>
    /// Ignored while the figure walks. The stored index is what RefreshMailStone later uses.
    /// </summary>
    private void OnMileStoneClick(int index, MileStone data)
    {
      if (this.isFigureMoving)
        return;
      Constants.milestone = index;
      MainFrontController.Instance.OnWheelClick(data);
    }

    /// <summary>
    /// Places a game_level node and decides whether it shows the event icon. It does when some
    /// position i has levelEvents[i] equal to this level's ID as text and levelState[i] equal to
    /// "0", and the festival is not finished. E.g. Levels "10003|10007" with State "1|0" marks only
    /// level 10007.
    /// </summary>
    private void CreateLevel(int index, MapInfo inInfo, string[] levelEvents, string[] levelState, string evetIcon, bool isFinished)
    {
      if (null == canvas)
        CreateCanvas();
      if (null == mapLv && canvas != null)
        mapLv = canvas.transform.Find("MapScroll/Panel/Item/LevelMap/Maps");
      GameObject levelObject = UnityEngine.Object.Instantiate(Resources.Load("Prefab/game_level")) as GameObject;
      if (levelObject != null)
      {
        if (this.mapLv != null)
          levelObject.transform.SetParent(this.mapLv.transform);
        levelObject.transform.SetSiblingIndex(inInfo.SiblingIndex);
        levelObject.transform.localPosition = inInfo.Position;
        levelObject.transform.localScale = inInfo.Scale;
        levelObject.transform.localRotation = inInfo.Rotation;
        GameLevel gameLevel = levelObject.transform.GetComponent<GameLevel>();
        bool showEvent = false;
        if (levelEvents != null)
        {
          for (int i = 0; i < levelEvents.Length; ++i)
          {
            // levelState is read at every index of levelEvents, so it needs at least as many
            // entries.
            if (levelEvents[i].Equals(levels[index].ID + string.Empty) && levelState[i].Equals("0") && !isFinished)
            {
              showEvent = true;
              break;
            }
          }
        }
        gameLevel.InitData(index, levels[index], showEvent, evetIcon);
      }
    }

    /// <summary>
    /// Reuses a MapCanvas already in the scene; otherwise it instantiates one from Resources
    /// "Editor/MapCanvas".
    /// </summary>
    private void CreateCanvas()
    {
      this.canvas = GameObject.Find("MapCanvas");
      if (null != this.canvas)
        return;
      this.canvas = UnityEngine.Object.Instantiate(Resources.Load("Editor/MapCanvas")) as GameObject;
    }

    /// <summary>
    /// With no level nodes it returns to the planet view. Otherwise the target is child levelIndex
    /// - 1 when 1 &lt;= levelIndex &lt; childCount, and the last child otherwise. E.g. with 20
    /// nodes, levelIndex 5 targets child 4, while 0 or 20 falls back to child 19.
    /// </summary>
    private void InitFigurePos()
    {
      if (mapLv.childCount < 1)
      {
        MainFrontController.Instance.OnBackToPlanetClick();
      }
      else
      {
        int levelIndex = LocalDynamicData.GetInstance().GetCurrentLevelIndex();

        // The stored SaleBundle supplies RateLevel and FBLevel, which are used only after a win.
        SaleBundle sale = PlayerPrefsUtility.GetT<SaleBundle>();
        if (null == this.mapLv && canvas != null)
          mapLv = canvas.transform.Find("MapScroll/Panel/Item/LevelMap/Maps");
        Vector3 nodePosition;
        Quaternion nodeRotation;
        if (mapLv.childCount > levelIndex && levelIndex >= 1)
        {
          nodePosition = mapLv.GetChild(levelIndex - 1).transform.localPosition;
          nodeRotation = mapLv.GetChild(levelIndex - 1).transform.localRotation;
        }
        else
        {
          nodePosition = mapLv.GetChild(mapLv.childCount - 1).transform.localPosition;
          nodeRotation = mapLv.GetChild(mapLv.childCount - 1).transform.localRotation;
        }
        StaticData.GetInstance().ContainsMileStone();
        bool popupDue = false;
        isPopSale = LocalDynamicData.GetInstance().IsPopSale();
        isPopRate = false;
        isPopFb = false;
        if (isPopSale)
          popupDue = true;
        // The win flag is reset here, so the win-only checks and the walk happen once per win.
        if (Constants.is_success_level)
        {
          Constants.is_success_level = false;
          isPopRate = LocalDynamicData.GetInstance().IsPopRate(sale.RateLevel);
          if (isPopRate)
            popupDue = true;
          //是否弹出fb
          isPopFb = Player.Instance.Level == sale.FBLevel;
          if (isPopFb)
            popupDue = true;
          // Only when no popup is due and this is not the first level does the figure walk from
          // the previous node, after which EnterNextLevel runs; otherwise it is placed directly on
          // the target.
          if (!popupDue && levelIndex > 1)
          {
            //levelIndex : 玩家当前星球关卡
            int index = levelIndex - 1;//玩家上一关 
            Vector3 previousPosition;
            Quaternion previousRotation;
            // The previous node is child index - 1, which is levelIndex - 2. E.g. levelIndex 5
            // starts the walk at child 3 and ends at child 4. If childCount is not above index -
            // 1, the last child is used instead.
            if (this.mapLv.childCount > index - 1 && index >= 1)
            {
              previousPosition = this.mapLv.GetChild(index - 1).transform.localPosition;
              previousRotation = this.mapLv.GetChild(index - 1).transform.localRotation;
            }
            else
            {
              previousPosition = this.mapLv.GetChild(this.mapLv.childCount - 1).transform.localPosition;
              previousRotation = this.mapLv.GetChild(this.mapLv.childCount - 1).transform.localRotation;
            }
            figureIcon.localPosition = previousPosition + previousRotation * move_pos;
            figureIcon.localRotation = previousRotation;
            MoveFigure(nodePosition + nodeRotation * move_pos, nodeRotation, EnterNextLevel);
          }
          else
          {
            figureIcon.localPosition = nodePosition + nodeRotation * move_pos;
            figureIcon.localRotation = nodeRotation;
          }
        }
        else
        {
          figureIcon.localPosition = nodePosition + nodeRotation * move_pos;
          figureIcon.localRotation = nodeRotation;
        }
        // Rotation and scroll use the target node, so the map already faces the destination while
        // the figure walks.
        SetMapRotate(nodeRotation); //设置地图朝向
        SetMapPosition(nodePosition);
        // The popups are chained through callbacks, sale then rating then Facebook, so each opens
        // only after the previous one calls back. Without a sale popup the chain starts at the
        // rating.
        if (isPopSale)
          MainFrontController.Instance.CheckSale(JudgeRate);
        else
          JudgeRate();
      }
    }

    /// <summary>
    /// 弹出评价
    /// </summary>
    private void JudgeRate()
    {
      // Rating is shown only if IsPopRate allowed it after a win; either way the Facebook check
      // follows.
      if (isPopRate)
        MainFrontController.Instance.PopRate(JudgeFb);
      else
        JudgeFb();
    }

    /// <summary>
    /// 弹出FB立即领取
    /// </summary>
    private void JudgeFb()
    {
      // The Facebook reward popup closes the chain, so no callback is passed.
      if (isPopFb)
      {
        MainFrontController.Instance.PopFbReward(null);
      }
    }

    /// <summary>
    /// 设置地图旋转
    /// </summary>
    private void SetMapRotate(Quaternion rotateNew)
    {
      // Counter-rotates the map by the node's z angle, clamped to 24.5 degrees, or 28 on planet 6;
      // x and y angles are kept. E.g. a node at 30 gives -30, clamped to -24.5; a node at 340
      // gives 20, which is within the limit.
      float limit_rotate = 24.5f;
      if (Constants.planet_index == 6)
        limit_rotate = 28f;
      Vector3 eulerAngles = rotateNew.eulerAngles;
      float mapAngle = eulerAngles.z;
      // eulerAngles.z lies in [0, 360). Values below 180 become negative and values above become
      // 360 - z. A z of exactly 180 yields 180 and neither clamp applies.
      if (mapAngle < 180f)
        mapAngle = -eulerAngles.z;
      else
        mapAngle = 360f - eulerAngles.z;
      //限制地图旋转角度
      if (eulerAngles.z < 180f && mapAngle < -limit_rotate)
        mapAngle = -limit_rotate;
      else if (eulerAngles.z > 180f && mapAngle > limit_rotate)
        mapAngle = limit_rotate;
      Vector3 euler = new Vector3(eulerAngles.x, eulerAngles.y, mapAngle);
      this.panelItem.localRotation = Quaternion.Euler(euler);
    }

    /// <summary>
    /// Skipped for planets 5 and up. It scrolls the panel so that x = 300 - node x, limited by
    /// maxShift on the node's side. E.g. realWidth 1600 gives maxShift 160, so a node at -500 would
    /// give 800 and is clamped to 160.
    /// </summary>
    private void SetMapPosition(Vector3 postionNew)
    {
      if (Constants.planet_index >= 5)
        return;
      Vector3 localPosition = canvas.transform.Find("MapScroll/Panel").localPosition;
      localPosition.x = 300f - postionNew.x;

      float maxShift = (1920f - realWidth) / 2f;            
      if (postionNew.x < 0f && localPosition.x > maxShift)
        localPosition.x = maxShift;
      else if (postionNew.x > 0f && localPosition.x < -maxShift)
        localPosition.x = -maxShift;

      this.canvas.transform.Find("MapScroll/Panel").localPosition = localPosition;
    }

    /// <summary>
    /// 进入下一关
    /// </summary>
    private void EnterNextLevel()
    {
      // Opens the current level automatically only when is_success_continue is set and
      // ContainsMileStone returns false. The moving flag is cleared first because this callback
      // can run before WaitComplete clears it, and OnLevelClick would otherwise return early.
      if (!Constants.is_success_continue || StaticData.GetInstance().ContainsMileStone())
        return;
      isFigureMoving = false;
      OnLevelClick(LocalDynamicData.GetInstance().CurrentLevel);
    }

    /// <summary>
    /// The node index is levelid % 10000, counted from 1; e.g. 10003 maps to child 2, and the last
    /// child is used if childCount is not above that number. Clicking the current level opens the
    /// play board at once. Any other level walks the figure there and opens the board afterwards,
    /// while CurrentLevel is updated immediately rather than after the walk.
    /// </summary>
    public void OnLevelClick(int levelid)
    {
      if (isFigureMoving)
        return;
      if (LocalDynamicData.GetInstance().CurrentLevel != levelid)
      {
        Vector3 nodePosition;
        Quaternion nodeRotation;
        if (mapLv.childCount > levelid % 10000)
        {
          nodePosition = mapLv.GetChild(levelid % 10000 - 1).transform.localPosition;
          nodeRotation = mapLv.GetChild(levelid % 10000 - 1).transform.localRotation;
        }
        else
        {
          nodePosition = mapLv.GetChild(mapLv.childCount - 1).transform.localPosition;
          nodeRotation = mapLv.GetChild(mapLv.childCount - 1).transform.localRotation;
        }
        MoveFigure(nodePosition + nodeRotation * move_pos, nodeRotation, MainFrontController.Instance.PopPlayBoard);
        LocalDynamicData.GetInstance().CurrentLevel = levelid;
      }
      else
        MainFrontController.Instance.PopPlayBoard();
    }

    /// <summary>
    /// Position and rotation tweens both run linearly for MoveSpeed seconds and ignore
    /// Time.timeScale. Only the move tween carries the callback.
    /// </summary>
    private void MoveFigure(Vector3 posNew, Quaternion rotateNew, TweenCallback action)
    {
      isFigureMoving = true;
      figureIcon.DOLocalMove(posNew, MoveSpeed, false).SetEase(Ease.Linear).SetAutoKill(true).OnComplete(action).SetUpdate(true);
      figureIcon.DOLocalRotateQuaternion(rotateNew, MoveSpeed).SetEase(Ease.Linear).SetAutoKill(true).SetUpdate(true);
      StartCoroutine(WaitComplete());
    }

    /// <summary>
    /// Clears the moving flag after MoveSpeed seconds, which unblocks level and milestone clicks.
    /// </summary>
    private IEnumerator WaitComplete()
    {
      yield return new WaitForSeconds(MoveSpeed);
      isFigureMoving = false;
    }

    /// <summary>
    /// Reapplies the current icon id; for id 0 this loads the first friend's head image again.
    /// </summary>
    private void FbLogoutHandler()
    {
      UpdatePhoto(Player.Instance.IconId, Player.Instance.IconId);
    }

    /// <summary>
    /// Shows the given Facebook id's head image only while FB.IsLoggedIn; otherwise it behaves as a
    /// logout.
    /// </summary>
    private void FbLoginSuccess(string actoken, string fbid)
    {
      if (FB.IsLoggedIn)
        ImageUtil.Instance.SetHeadImage(fbid, imageFace);
      else
        FbLogoutHandler();
    }
  }
}
