using System;
using System.Collections.Generic;
using Assets.Scripts.define;
using Framework.DataStruct;
using Framework.SQLite3;
using UnityEngine;

/// <summary>
/// The player's values that can be listened to (Player.Register).
/// </summary>
public enum PlayerEnum
{
    Level,
    Gold,
    Life,
    MaxLife,
    MaxLifeTime,
    InfiniteTme,
    IconId,
    BorderId,
    CardBack,
    CardFront,
    Name,
    EmailKey,
    DailyId,
    DailyTime,
    GiftDays,
    SubscribeCounts,
    SubscribeTime,
    SubCltNums,
    EverBindFB,
    SaleActiveTime,
    FestivalTime,
    FestivalResetTime,
    SaleTime,
    ShopSaleTime,
    AchiList,
}

/// <summary>
/// The columns of the PlayerInfo table, in order; the names are also the keys that
/// Player.UploadData sends.
/// </summary>
public enum PlayerInfoEnum
{
    ID,
    stage,
    Gold,
    Life,
    MaxLife,
    MaxLifeTime,
    InfiniteTme,
    IconId,
    BorderId,
    CardBack,
    CardFront,
    Name,
    EmailKey,
    DailyId,
    DailyTime,
    GiftDays,
    SubscribeCounts,
    SubscribeTime,
    SubCltNums,
    EverBindFB,
    SaleActiveTime,
    Max
}

/// <summary>
/// The player's saved values: row 1 of the PlayerInfo table in the player's database (stage is
/// the highest level opened). Times are Unix seconds in text, "0" for none.
/// </summary>
public class PlayerInfo : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public int stage { get; set; }
    [Sync(2)] public int Gold { get; set; }
    [Sync(3)] public int Life { get; set; }
    [Sync(4)] public int MaxLife { get; set; }
    [Sync(5)] public string MaxLifeTime { get; set; }
    [Sync(6)] public string InfiniteTme { get; set; }
    [Sync(7)] public int IconId { get; set; }
    [Sync(8)] public int BorderId { get; set; }
    [Sync(9)] public int CardBack { get; set; }
    [Sync(10)] public int CardFront { get; set; }
    [Sync(11)] public string Name { get; set; }
    [Sync(12)] public string EmailKey { get; set; }
    [Sync(13)] public int DailyId { get; set; }
    [Sync(14)] public string DailyTime { get; set; }
    [Sync(15)] public int GiftDays { get; set; }
    [Sync(16)] public int SubscribeCounts { get; set; }
    [Sync(17)] public string SubscribeTime { get; set; }
    [Sync(18)] public int SubCltNums { get; set; }
    [Sync(19)] public int EverBindFB { get; set; }
    [Sync(20)] public string SaleActiveTime { get; set; }

    /// <summary>
    /// A new player: level 0 (the game raises it to the first level), the new-player gold,
    /// five lives, the default avatar, border and cards.
    /// </summary>
    public static PlayerInfo NewPlayer()
    {
        return new PlayerInfo
        {
            ID = 1,
            stage = 0,
            Gold = Constants.NEWER_GOLD,
            Life = 5,
            MaxLife = 5,
            MaxLifeTime = "0",
            InfiniteTme = "0",
            IconId = Constants.ICONID_DEFAULT,
            BorderId = Constants.BORDERID_DEFAULT,
            CardBack = Constants.CARDBACK_DEFAULT,
            CardFront = 20500001,
            Name = "Player",
            EmailKey = string.Empty,
            DailyId = 1,
            DailyTime = "0",
            GiftDays = 0,
            SubscribeCounts = 0,
            SubscribeTime = "0",
            SubCltNums = 0,
            EverBindFB = 0,
            SaleActiveTime = "0",
        };
    }
}

/// <summary>
/// The player. Saved values live in the PlayerInfo table (read once, written on every change);
/// FestivalTime, FestivalResetTime, SaleTime, ShopSaleTime and AchiList are display values
/// kept for the run only. Every assignment tells the listeners registered for that value,
/// with the old and the new value.
/// </summary>
public class Player
{
    private static Player instance;

    private readonly PlayerInfo info;
    private readonly Dictionary<PlayerEnum, Action<object, object>> listeners = new Dictionary<PlayerEnum, Action<object, object>>();

    private string festivalTime = string.Empty;
    private string festivalResetTime = string.Empty;
    private string saleTime = string.Empty;
    private string shopSaleTime = string.Empty;
    private List<int> achiList = new List<int> { 0, 0, 0 };

    /// <summary>
    /// Raised by UploadData with the value's key and value, for a remote copy to follow.
    /// </summary>
    public static event Action<string, object> Uploaded;

    private Player()
    {
        info = DynamicData.Handle.SelectTByID<PlayerInfo>(1);
        if (info == null)
        {
            info = PlayerInfo.NewPlayer();
            DynamicData.Handle.InsertT(info);
        }
    }

    public static Player Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Player();
            }
            return instance;
        }
    }

    /// <summary>
    /// Forgets the loaded values, so the next Instance reads the database again.
    /// </summary>
    public static void Reload()
    {
        instance = null;
    }

    public void Register(PlayerEnum InKey, Action<object, object> InListener)
    {
        Action<object, object> current;
        listeners.TryGetValue(InKey, out current);
        listeners[InKey] = current + InListener;
    }

    public void UnRegister(PlayerEnum InKey, Action<object, object> InListener)
    {
        Action<object, object> current;
        if (listeners.TryGetValue(InKey, out current))
        {
            listeners[InKey] = current - InListener;
        }
    }

    private void Notify(PlayerEnum InKey, object InOld, object InNew)
    {
        Action<object, object> listener;
        if (listeners.TryGetValue(InKey, out listener) && listener != null)
        {
            listener(InOld, InNew);
        }
    }

    private void Save()
    {
        DynamicData.Handle.UpdateOrInsert(info);
    }

    private T Set<T>(PlayerEnum InKey, T InOld, T InNew, Action<T> InStore, bool InNotify = true)
    {
        InStore(InNew);
        Save();
        if (InNotify)
        {
            Notify(InKey, InOld, InNew);
        }
        return InNew;
    }

    // ------------------------------------------------------------------ saved values

    /// <summary>
    /// The highest level opened (a level id; 0 before the first game).
    /// </summary>
    public int Level
    {
        get { return info.stage; }
        set { Set(PlayerEnum.Level, info.stage, value, v => info.stage = v); }
    }

    public int Gold
    {
        get { return info.Gold; }
        set { Set(PlayerEnum.Gold, info.Gold, value, v => info.Gold = v); }
    }

    public int Life
    {
        get { return info.Life; }
        set { Set(PlayerEnum.Life, info.Life, value, v => info.Life = v); }
    }

    public int MaxLife
    {
        get { return info.MaxLife; }
        set { Set(PlayerEnum.MaxLife, info.MaxLife, value, v => info.MaxLife = v); }
    }

    /// <summary>
    /// When the running life refill started, "0" when lives are full.
    /// </summary>
    public string MaxLifeTime
    {
        get { return info.MaxLifeTime; }
        set { Set(PlayerEnum.MaxLifeTime, info.MaxLifeTime, value, v => info.MaxLifeTime = v); }
    }

    /// <summary>
    /// When unlimited lives end, "0" for none.
    /// </summary>
    public string InfiniteTme
    {
        get { return info.InfiniteTme; }
        set { Set(PlayerEnum.InfiniteTme, info.InfiniteTme, value, v => info.InfiniteTme = v); }
    }

    public int IconId
    {
        get { return info.IconId; }
        set { Set(PlayerEnum.IconId, info.IconId, value, v => info.IconId = v); }
    }

    public int BorderId
    {
        get { return info.BorderId; }
        set { Set(PlayerEnum.BorderId, info.BorderId, value, v => info.BorderId = v); }
    }

    public int CardBack
    {
        get { return info.CardBack; }
        set { Set(PlayerEnum.CardBack, info.CardBack, value, v => info.CardBack = v); }
    }

    public int CardFront
    {
        get { return info.CardFront; }
        set { Set(PlayerEnum.CardFront, info.CardFront, value, v => info.CardFront = v); }
    }

    public string Name
    {
        get { return info.Name; }
        set { Set(PlayerEnum.Name, info.Name, value, v => info.Name = v); }
    }

    /// <summary>
    /// The keys of the claimed mails sent to every player, '|' separated.
    /// </summary>
    public string EmailKey
    {
        get { return info.EmailKey ?? string.Empty; }
        set { Set(PlayerEnum.EmailKey, info.EmailKey, value, v => info.EmailKey = v); }
    }

    /// <summary>
    /// The day (1 to 7) of the next login reward.
    /// </summary>
    public int DailyId
    {
        get { return info.DailyId; }
        set { Set(PlayerEnum.DailyId, info.DailyId, value, v => info.DailyId = v); }
    }

    /// <summary>
    /// When the last login reward was taken.
    /// </summary>
    public string DailyTime
    {
        get { return info.DailyTime; }
        set { Set(PlayerEnum.DailyTime, info.DailyTime, value, v => info.DailyTime = v); }
    }

    /// <summary>
    /// Login rewards taken so far.
    /// </summary>
    public int GiftDays
    {
        get { return info.GiftDays; }
        set { Set(PlayerEnum.GiftDays, info.GiftDays, value, v => info.GiftDays = v); }
    }

    public int SubscribeCounts
    {
        get { return info.SubscribeCounts; }
        set { Set(PlayerEnum.SubscribeCounts, info.SubscribeCounts, value, v => info.SubscribeCounts = v); }
    }

    /// <summary>
    /// When the last daily subscription reward was taken.
    /// </summary>
    public string SubscribeTime
    {
        get { return info.SubscribeTime; }
        set { Set(PlayerEnum.SubscribeTime, info.SubscribeTime, value, v => info.SubscribeTime = v); }
    }

    /// <summary>
    /// Daily subscription rewards taken in the current subscription.
    /// </summary>
    public int SubCltNums
    {
        get { return info.SubCltNums; }
        set { Set(PlayerEnum.SubCltNums, info.SubCltNums, value, v => info.SubCltNums = v); }
    }

    /// <summary>
    /// 1 once the Facebook connect reward was given.
    /// </summary>
    public int EverBindFB
    {
        get { return info.EverBindFB; }
        set { Set(PlayerEnum.EverBindFB, info.EverBindFB, value, v => info.EverBindFB = v); }
    }

    /// <summary>
    /// When the current sale offer was started for the player.
    /// </summary>
    public string SaleActiveTime
    {
        get { return info.SaleActiveTime; }
        set { Set(PlayerEnum.SaleActiveTime, info.SaleActiveTime, value, v => info.SaleActiveTime = v); }
    }

    // ------------------------------------------------------------------ display values

    /// <summary>
    /// The festival's time left as shown, "" when none.
    /// </summary>
    public string FestivalTime
    {
        get { return festivalTime; }
        set { string old = festivalTime; festivalTime = value; Notify(PlayerEnum.FestivalTime, old, value); }
    }

    /// <summary>
    /// The time to the festival's next reset as shown, "stop" when none.
    /// </summary>
    public string FestivalResetTime
    {
        get { return festivalResetTime; }
        set { string old = festivalResetTime; festivalResetTime = value; Notify(PlayerEnum.FestivalResetTime, old, value); }
    }

    /// <summary>
    /// The sale offer's time left as shown, "" when none.
    /// </summary>
    public string SaleTime
    {
        get { return saleTime; }
        set { string old = saleTime; saleTime = value; Notify(PlayerEnum.SaleTime, old, value); }
    }

    /// <summary>
    /// The shop sale's time left as shown, "" when none.
    /// </summary>
    public string ShopSaleTime
    {
        get { return shopSaleTime; }
        set { string old = shopSaleTime; shopSaleTime = value; Notify(PlayerEnum.ShopSaleTime, old, value); }
    }

    /// <summary>
    /// Claimable achievement stages per tab (three counts). The listeners (the red dots) are told
    /// whether any stage is claimable, before and after.
    /// </summary>
    public List<int> AchiList
    {
        get { return achiList; }
        set { List<int> old = achiList; achiList = value; Notify(PlayerEnum.AchiList, AnyAchi(old), AnyAchi(value)); }
    }

    private static bool AnyAchi(List<int> InList)
    {
        return InList != null && InList.Exists(n => n > 0);
    }

    // ------------------------------------------------------------------ gold

    /// <summary>
    /// Sets the gold (saved) and tells the gold listeners only when InNotify.
    /// </summary>
    public void ChangeLocalGold(int InGold, bool InNotify)
    {
        Set(PlayerEnum.Gold, info.Gold, InGold, v => info.Gold = v, InNotify);
    }

    /// <summary>
    /// Tells the gold listeners InGold without changing the saved gold (a counting display).
    /// </summary>
    public void ShowGoldOnly(int InGold)
    {
        Notify(PlayerEnum.Gold, info.Gold, InGold);
    }

    /// <summary>
    /// Hands a value on to the remote copy (the Uploaded event); there is none by default.
    /// </summary>
    public void UploadData(string InKey, object InValue)
    {
        Debug.Log("Player.UploadData " + InKey + " = " + InValue);
        if (Uploaded != null)
        {
            Uploaded(InKey, InValue);
        }
    }
}
