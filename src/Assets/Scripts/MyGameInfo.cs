/*
 * Keeps the player's progress and currency in a singleton. Most values are properties that read
 * and write a PlayerPrefs key on every access, so the only state held in memory is grade,
 * gradeConfig, the flags and the three dividend lists. OnInit loads the spreadsheet tables through
 * EEDataManager, then writes Golds back to itself so that grade and gradeConfig match the stored
 * balance. On a new calendar day it resets the daily counters. Setting Golds, PigProgress,
 * SignData or LuckyTimes raises an event so listeners can re-read the values. Dividend entries are
 * built and saved with SaveGame by UpdateDividendList, and the MyPigs setter appends to them
 * through AddOne.
 */
using System;
using System.Collections.Generic;
using BayatGames.SaveGamePro;
using EasyExcel;
using EasyExcelGenerated;
using UnityEngine;

public class MyGameInfo : Util.Singleton<MyGameInfo>
{
    /// <summary>
    /// Shared by all three events; it passes no data, so handlers read the properties they need
    /// themselves.
    /// </summary>
    public delegate void ChangeGolds();

    public static bool isVedioing = true;
    public static int hongbaoType = 100;

    public bool isChannel;
    public int grade;
    public HongBaoConfig gradeConfig;
    public bool isPan;
    public float currHongbao;
    public int currHongbaoType;
    public bool isFengHong;
    private List<int> dividendlist;
    private List<int> iDlist;
    private List<int> headlist;
    public bool haveP;
    public bool haveVideoing;
    public bool isWining;

    /// <summary>
    /// Load in OnInit fills this manager, and the GetGradeConfig, GetTurntableConfig and
    /// GetLevelConfig lookups read from it.
    /// </summary>
    private readonly EEDataManager _eeDataManager = new EEDataManager(null);
    private System.Random random = new System.Random();
    public int maxLevel = 150;
    public float levelTime = 300f;
    public float addTime = 10f;
    /// <summary>
    /// Set once, when the instance is created, so the day checks in OnInit and UpdateDividendDate
    /// compare against this value and not the live clock.
    /// </summary>
    public DateTime today = DateTime.Now;
    public int taskLevel = 20;
    public int dayLevel = 10;
    public int dayLogin = 7;
    public int allLevel = 500;
    public int allSigin = 30;
    public DateTime HongBaoYuData = DateTime.MinValue;
    public DateTime TurntableData = DateTime.MinValue;

    public event ChangeGolds UpdataGolds;
    public event ChangeGolds UpdataHint;
    public event ChangeGolds UpdataPig;

    public void OnInit()
    {
        _eeDataManager.Load();
        // Not a no-op: the setter writes the same value, runs UpdateGrade so grade and gradeConfig
        // match the stored golds, and raises UpdataGolds.
        Golds = Golds;
        // IsFristLogin reads 0 while the key has never been set. On a first login only the date is
        // recorded; on later logins a date change also resets the daily counters.
        if (IsFristLogin == 0)
        {
            if (!IsOneDay(today, Convert.ToDateTime(DividendData)))
            {
                InitDividendDate();
            }
        }
        else if (!IsOneDay(today, Convert.ToDateTime(DividendData)))
        {
            UpdateDividendDate();
        }
        if (IsFristLogin == 0)
        {
            // 99.5 is not below 99.5, so UpdateGrade puts this starting balance in grade 8.
            Golds = 99.5f;
        }
        if (isChannel)
        {
            playerLevel2 = maxLevel;
        }
    }

    public float Golds
    {
        get { return PlayerPrefs.GetFloat("golds", 0f); }
        set
        {
            PlayerPrefs.SetFloat("golds", value);
            UpdateGrade(value);
            UpdataGolds?.Invoke();
        }
    }

    public int HintGolds
    {
        get { return PlayerPrefs.GetInt("hgolds", 0); }
        set { PlayerPrefs.SetInt("hgolds", value); }
    }

    public int keys
    {
        get { return PlayerPrefs.GetInt("keys", 0); }
        set
        {
            // Only the upper bound is enforced; any value up to 3, including a negative one, is
            // stored as given.
            if (value > 3)
            {
                value = 3;
            }
            PlayerPrefs.SetInt("keys", value);
        }
    }

    public int KeyProgress
    {
        get { return PlayerPrefs.GetInt("keyPro", 0); }
        set { PlayerPrefs.SetInt("keyPro", value); }
    }

    public int PigProgress
    {
        get { return PlayerPrefs.GetInt("PigPro", 0); }
        set
        {
            // Clamped to 100 before the write, so UpdataPig listeners never see a higher stored
            // value.
            if (value > 100)
            {
                value = 100;
            }
            PlayerPrefs.SetInt("PigPro", value);
            UpdataPig?.Invoke();
        }
    }

    public int PigVideo
    {
        get { return PlayerPrefs.GetInt("PigVideo", 0); }
        set { PlayerPrefs.SetInt("PigVideo", value); }
    }

    public int currLevel
    {
        get { return PlayerPrefs.GetInt("currLevel", 1); }
        set { PlayerPrefs.SetInt("currLevel", value); }
    }

    public int playerLevel
    {
        get { return PlayerPrefs.GetInt("playerLevel", 0); }
        set { PlayerPrefs.SetInt("playerLevel", value); }
    }

    public int playerLevel2
    {
        get { return PlayerPrefs.GetInt("playerLevel2", 0); }
        set { PlayerPrefs.SetInt("playerLevel2", value); }
    }

    public void SetLevelStar(int level, int stars)
    {
        // Only an improvement is recorded, so AllGetStars stays the sum of the best result per
        // level. Example: level 5 had 1 star; saving 3 adds 2 to the total, and a later 2 is
        // ignored.
        int oldStars = GetLevelStar(level);
        if (stars <= oldStars)
        {
            return;
        }
        AllGetStars += stars - oldStars;
        PlayerPrefs.SetInt("levelStar" + level, stars);
    }

    public int GetLevelStar(int level)
    {
        return PlayerPrefs.GetInt("levelStar" + level, 0);
    }

    public int AllGetStars
    {
        get { return PlayerPrefs.GetInt("allStars", 0); }
        set { PlayerPrefs.SetInt("allStars", value); }
    }

    public HongBaoConfig GetGradeConfig(int grade)
    {
        return _eeDataManager.Get<HongBaoConfig>(grade);
    }

    public TurntableConfig GetTurntableConfig(int id)
    {
        return _eeDataManager.Get<TurntableConfig>(id);
    }

    public LevelsConfig GetLevelConfig(int level)
    {
        return _eeDataManager.Get<LevelsConfig>(level);
    }

    public int IsVibrator
    {
        get { return PlayerPrefs.GetInt("vibrator", 0); }
        set { PlayerPrefs.SetInt("vibrator", value); }
    }

    public int IsFristLogin
    {
        get { return PlayerPrefs.GetInt("fristLogin", 0); }
        set { PlayerPrefs.SetInt("fristLogin", value); }
    }

    /// <summary>
    /// Returns false on the first call for this id on a given calendar day and stores the current
    /// time, then true on every later call that day. With no stored key, the DateTime.MinValue
    /// default counts as a different day.
    /// </summary>
    public bool IsClick(int clickId)
    {
        string key = "click" + clickId;
        string lastClick = PlayerPrefs.GetString(key, DateTime.MinValue.ToString());
        if (!IsOneDay(DateTime.Now, DateTime.Parse(lastClick)))
        {
            PlayerPrefs.SetString(key, DateTime.Now.ToString());
            return false;
        }
        return true;
    }

    /// <summary>
    /// Compares only the calendar date and ignores the time, so 23:59 and 00:01 on the next day
    /// count as different days.
    /// </summary>
    public bool IsOneDay(DateTime t1, DateTime t2)
    {
        return t1.Year == t2.Year && t1.Month == t2.Month && t1.Day == t2.Day;
    }

    /// <summary>
    /// True when t1 is later than t2, on another calendar date, and less than 1.5 days apart.
    /// Example: Mon 22:00 to Tue 08:00 is true; Mon 08:00 to Tue 22:00 (38 h) is false.
    /// </summary>
    private bool IsContinuousDay(DateTime t1, DateTime t2)
    {
        TimeSpan span = t1 - t2;
        return !IsOneDay(t1, t2) && span.TotalDays > 0d && span.TotalDays < 1.5;
    }

    /// <summary>
    /// Maps the balance onto grades 1–8 using half-open bands: 80 falls in [75.5, 82) and gives
    /// grade 2. Anything at or above 99.5 reaches the else branch and gives grade 8.
    /// </summary>
    private void UpdateGrade(float gold)
    {
        int newGrade;
        if (gold >= 0f && gold < 75.5f)
        {
            newGrade = 1;
        }
        else if (gold >= 75.5f && gold < 82f)
        {
            newGrade = 2;
        }
        else if (gold >= 82f && gold < 86.5f)
        {
            newGrade = 3;
        }
        else if (gold >= 86.5f && gold < 91f)
        {
            newGrade = 4;
        }
        else if (gold >= 91f && gold < 94.5f)
        {
            newGrade = 5;
        }
        else if (gold >= 94.5f && gold < 97f)
        {
            newGrade = 6;
        }
        else if (gold >= 97f && gold < 99.5f)
        {
            newGrade = 7;
        }
        else
        {
            newGrade = 8;
        }

        // The config is fetched only when the grade changes, so repeated writes within one band
        // skip the lookup.
        if (newGrade != grade)
        {
            grade = newGrade;
            gradeConfig = GetGradeConfig(grade);
        }
    }

    /// <summary>
    /// Draws a whole number of cents between min and max of the grade config, inclusive. The +1 is
    /// there because Random.Next excludes its upper bound: min 0.3 and max 0.5 give Next(30, 51),
    /// so 0.30 to 0.50. Grade 7 always yields 0.01 and does not read the config.
    /// </summary>
    public float GetHongbao()
    {
        System.Random rand = new System.Random();
        int cents;
        if (grade == 7)
        {
            cents = 1;
        }
        else
        {
            cents = rand.Next((int)(gradeConfig.min * 100f), (int)(gradeConfig.max * 100f + 1f));
        }
        Debug.Log("hongbao：" + cents);
        return cents / 100f;
    }

    public float GetHongbaoHalf()
    {
        // Halves the amount, truncates it to whole cents and raises it to at least 0.01. Examples:
        // 0.37 gives 0.185, which truncates to 0.18; 0.01 gives 0.005, which truncates to 0 and is
        // raised to 0.01.
        float half = (int)(GetHongbao() / 2f * 100f) / 100f;
        if (half < 0.01f)
        {
            half = 0.01f;
        }
        return half;
    }

    public int haveNewHongbao
    {
        get { return PlayerPrefs.GetInt("haveNewHongbao", 0); }
        set { PlayerPrefs.SetInt("haveNewHongbao", value); }
    }

    public int GetAnimNum(int id)
    {
        return PlayerPrefs.GetInt("anim" + id, 0);
    }

    public void SetAnimNum(int id)
    {
        // Each call moves the counter for this id by exactly one, with no bounds.
        PlayerPrefs.SetInt("anim" + id, PlayerPrefs.GetInt("anim" + id, 0) + 1);
    }

    public void ReduceAnimNum(int id)
    {
        PlayerPrefs.SetInt("anim" + id, PlayerPrefs.GetInt("anim" + id, 0) - 1);
    }

    public int SignNum
    {
        get { return PlayerPrefs.GetInt("SignNum", 0); }
        set { PlayerPrefs.SetInt("SignNum", value); }
    }

    public string SignData
    {
        get { return PlayerPrefs.GetString("SignData", DateTime.MinValue.ToString()); }
        set
        {
            PlayerPrefs.SetString("SignData", value);
            UpdataHint?.Invoke();
        }
    }

    public int canSigin
    {
        get { return PlayerPrefs.GetInt("cansignin", 0); }
        set { PlayerPrefs.SetInt("cansignin", value); }
    }

    public string FirstLoginData
    {
        get { return PlayerPrefs.GetString("FirstLoginData", DateTime.MinValue.ToString()); }
        set { PlayerPrefs.SetString("FirstLoginData", value); }
    }

    public int LuckyTimes
    {
        get { return PlayerPrefs.GetInt("luckys", 0); }
        set
        {
            PlayerPrefs.SetInt("luckys", value);
            UpdataHint?.Invoke();
        }
    }

    public int PigTimes
    {
        // Defaults to 15 while unset. HintNum, UpdateNum and WDNum default to 3.
        get { return PlayerPrefs.GetInt("PigTimes", 15); }
        set { PlayerPrefs.SetInt("PigTimes", value); }
    }

    public string LuckyData
    {
        get { return PlayerPrefs.GetString("LuckyData", DateTime.MinValue.ToString()); }
        set { PlayerPrefs.SetString("LuckyData", value); }
    }

    public float lastEarnings
    {
        get { return PlayerPrefs.GetFloat("lastEarnings", 0f); }
        set { PlayerPrefs.SetFloat("lastEarnings", value); }
    }

    public float HistoryEarnings
    {
        get { return PlayerPrefs.GetFloat("HistoryEarnings", 0f); }
        set { PlayerPrefs.SetFloat("HistoryEarnings", value); }
    }

    public float dayEarnings
    {
        get { return PlayerPrefs.GetFloat("dayEarnings", 0f); }
        set { PlayerPrefs.SetFloat("dayEarnings", value); }
    }

    public int AllPigs
    {
        get { return PlayerPrefs.GetInt("AllPigs", 0); }
        set { PlayerPrefs.SetInt("AllPigs", value); }
    }

    public int MyPigs
    {
        get { return PlayerPrefs.GetInt("MyPigs", 0); }
        set
        {
            // The difference from the stored value is added to both running totals before the new
            // value is written. Example: stored 10, set 15 adds 5 to DayPigs and AllPigs. AddOne
            // then appends the new MyPigs value as one more saved entry.
            DayPigs += value - PlayerPrefs.GetInt("MyPigs");
            AllPigs += value - PlayerPrefs.GetInt("MyPigs");
            PlayerPrefs.SetInt("MyPigs", value);
            AddOne();
        }
    }

    public int DayPigs
    {
        get { return PlayerPrefs.GetInt("DayPigs", 0); }
        set { PlayerPrefs.SetInt("DayPigs", value); }
    }

    public string DividendData
    {
        get { return PlayerPrefs.GetString("DividendData", DateTime.MinValue.ToString()); }
        set { PlayerPrefs.SetString("DividendData", value); }
    }

    public int PlayerID
    {
        get { return PlayerPrefs.GetInt("PlayerID"); }
        set { PlayerPrefs.SetInt("PlayerID", value); }
    }

    /// <summary>
    /// Records only the date and leaves the counters alone.
    /// </summary>
    public void InitDividendDate()
    {
        DividendData = today.ToString();
    }

    /// <summary>
    /// Runs on the first start of a new day. It stamps the date, then zeroes TodayLevels and
    /// LuckyTimes; the LuckyTimes setter also raises UpdataHint.
    /// </summary>
    public void UpdateDividendDate()
    {
        DividendData = today.ToString();
        TodayLevels = 0;
        LuckyTimes = 0;
        // LoginNum is kept only if the stored LoginData plus one day falls on today. Example:
        // LoginData on Monday keeps the streak on Tuesday and resets it on Wednesday.
        if (!IsOneDay(today, Convert.ToDateTime(LoginData).AddDays(1d)))
        {
            LoginNum = 0;
        }
    }

    /// <summary>
    /// Splits DayPigs into entries. MyPigs comes first and sets haveP. The rest is cut into random
    /// shares until it is used up or the list has more than 20 entries. Each entry gets a random id
    /// from 1000000 to 8999999 and a head index from 1 to 20. If MyPigs exceeds DayPigs, the
    /// remainder starts negative and the loop is skipped.
    /// </summary>
    public void UpdateDividendList()
    {
        dividendlist = new List<int>();
        iDlist = new List<int>();
        headlist = new List<int>();
        int remaining = DayPigs;
        int total = remaining;
        int myPigs = MyPigs;
        if (myPigs > 0)
        {
            remaining -= myPigs;
            dividendlist.Add(myPigs);
            iDlist.Add(random.Next(1000000, 9000000));
            headlist.Add(random.Next(1, 21));
            haveP = true;
        }

        while (remaining > 0)
        {
            // Draws from 1 to the remainder. When the total is above 20, each share is capped at a
            // tenth of the original total, not of the remainder. Example: DayPigs 100 and MyPigs
            // 30 leave 70, which is handed out in shares of at most 10.
            int share = random.Next(1, remaining + 1);
            if (total > 20 && share > total / 10)
            {
                share = total / 10;
            }
            dividendlist.Add(share);
            iDlist.Add(random.Next(1000000, 9000000));
            headlist.Add(random.Next(1, 21));
            remaining -= share;
            if (dividendlist.Count > 20)
            {
                // Any negative value ends the loop once a 21st entry has been added.
                remaining = -1;
            }
        }

        // Only the amounts are sorted, largest first; iDlist and headlist keep insertion order.
        dividendlist.Sort((x, y) => -x.CompareTo(y));
        SaveGame.Save<List<int>>("fengHongNum", dividendlist);
        SaveGame.Save<List<int>>("fengHongId", iDlist);
        SaveGame.Save<List<int>>("fengHongHead", headlist);
    }

    private void AddOne()
    {
        // Reloads the three lists saved under the keys UpdateDividendList uses and appends the
        // current MyPigs at the end without re-sorting.
        dividendlist = SaveGame.Load<List<int>>("fengHongNum");
        iDlist = SaveGame.Load<List<int>>("fengHongId");
        headlist = SaveGame.Load<List<int>>("fengHongHead");
        dividendlist.Add(MyPigs);
        iDlist.Add(random.Next(1000000, 9000000));
        headlist.Add(random.Next(1, 21));
        SaveGame.Save<List<int>>("fengHongNum", dividendlist);
        SaveGame.Save<List<int>>("fengHongId", iDlist);
        SaveGame.Save<List<int>>("fengHongHead", headlist);
    }

    public int haveFengHong
    {
        get { return PlayerPrefs.GetInt("haveFengHong", 0); }
        set { PlayerPrefs.SetInt("haveFengHong", value); }
    }

    public string LoginData
    {
        get { return PlayerPrefs.GetString("LoginData", DateTime.MinValue.ToString()); }
        set { PlayerPrefs.SetString("LoginData", value); }
    }

    public void SetWithdrawHistory(string n, int times)
    {
        // Stores one count per name under that name followed by "tx".
        PlayerPrefs.SetInt(n + "tx", times);
    }

    public int GetWithdrawHistory(string n)
    {
        return PlayerPrefs.GetInt(n + "tx", 0);
    }

    public int TodayLevels
    {
        get { return PlayerPrefs.GetInt("TodayLevels", 0); }
        set
        {
            PlayerPrefs.SetInt("TodayLevels", value);
            // Equality means LoginNum rises once, when the daily count reaches dayLevel (10).
            // Counts above it add nothing more, and a jump straight past it adds nothing.
            if (value == dayLevel)
            {
                LoginNum += 1;
            }
        }
    }

    public int LoginNum
    {
        get { return PlayerPrefs.GetInt("LoginNum", 0); }
        set { PlayerPrefs.SetInt("LoginNum", value); }
    }

    public int HintNum
    {
        get { return PlayerPrefs.GetInt("HintNum", 3); }
        set { PlayerPrefs.SetInt("HintNum", value); }
    }

    public int UpdateNum
    {
        get { return PlayerPrefs.GetInt("UpdateNum", 3); }
        set { PlayerPrefs.SetInt("UpdateNum", value); }
    }

    public int WDNum
    {
        get { return PlayerPrefs.GetInt("WDNum", 3); }
        set { PlayerPrefs.SetInt("WDNum", value); }
    }

    public int TurntableNum
    {
        get { return PlayerPrefs.GetInt("TurntableNum", 0); }
        set
        {
            // Values above 5 are stored as 5; there is no lower bound.
            if (value > 5)
            {
                value = 5;
            }
            PlayerPrefs.SetInt("TurntableNum", value);
        }
    }

    public int GuideBack
    {
        get { return PlayerPrefs.GetInt("GuideBack", 0); }
        set { PlayerPrefs.SetInt("GuideBack", value); }
    }

    public int GuideHint
    {
        get { return PlayerPrefs.GetInt("GuideHint", 0); }
        set { PlayerPrefs.SetInt("GuideHint", value); }
    }

    public int GuideUpdate
    {
        get { return PlayerPrefs.GetInt("GuideUpdate", 0); }
        set { PlayerPrefs.SetInt("GuideUpdate", value); }
    }
}
