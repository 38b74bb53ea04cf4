/*
 * Persistent state for the treasure-hunt draw: a total hunt count and two daily counters that
 * limit how often the select-hero and fight-hero views appear, all saved through DataSaver under
 * "treasureHunt". Init seeds this data on first run. LoadTreasureHunt reads it back and resets the
 * daily counters when the saved day is earlier than today. TreasureHunt increments and saves the
 * count, rolls a reward id through DataStatistics, maps the id to an index in the eight-entry
 * config table, and passes both to the callback.
 */
using System;
using System.Collections.Generic;
using G.Model;

public class TreasureHuntDataMgr : Singleton<TreasureHuntDataMgr>
{
    /// <summary>
    /// Entries are used by position: 0 and 4 are the hero rewards, and 6 is the fallback when a
    /// rolled hero is already owned.
    /// </summary>
    private static readonly TreasureHuntConfig[] treasureHuntConfigs = new[]
    {
        new TreasureHuntConfig(TreasureHuntType.hero, 6, "heroHead6", 1008),
        new TreasureHuntConfig(TreasureHuntType.Lottory, 1, "signCard",1006),
        new TreasureHuntConfig(TreasureHuntType.Gold, 50000, "signInIcon2",1002),
        new TreasureHuntConfig(TreasureHuntType.Gold, 100000, "signInIcon3",1003),
        new TreasureHuntConfig(TreasureHuntType.hero, 5, "heroHead5",1004),
        new TreasureHuntConfig(TreasureHuntType.Gold, 200000, "signInIcon4",1005),
        new TreasureHuntConfig(TreasureHuntType.Gold, 300000, "signInIcon5",1007),
        new TreasureHuntConfig(TreasureHuntType.Gold, 10000, "signInIcon1",1001)
    };

    /// <summary>
    /// Number of hunts after which the hero in entry 0 is forced if it is still not owned.
    /// </summary>
    public static int TREASURE_HUNT_COUNT { get; } = 29;

    /// <summary>
    /// Maps reward ids to config indices; for example, 1008 goes to 0 and 1001 to 7. The rolled id
    /// must be one of these keys, or the lookup in GetTreasureHuntRewardIndex throws.
    /// </summary>
    private Dictionary<int, int> mIdIndexDic = new Dictionary<int, int>() { { 1001, 7 }, { 1002, 2 }, { 1003, 3 }, { 1004, 4 },
        { 1005, 5 }, { 1006, 1 }, { 1007, 6 }, { 1008, 0 } };
    private const int MaxShowSelectHeroViewCount = 3;
    private int showSelectHeroViewCount;

    private const int MaxShowFightHeroViewCount = 5;
    private int showFightHeroViewCount;

    public DateTime toDay;

    public bool IsPlay { get; set; }

    public int HuntCount { get; private set; }

    /// <summary>
    /// Seeds data only when the huntCount key is missing; it does not read saved values into the
    /// fields.
    /// </summary>
    public void Init()
    {
        IsPlay = true;
        if (DataSaver.Instance.UnContainsKey("huntCount", "treasureHunt"))
            CreateTreasureHuntData();
    }

    private void CreateTreasureHuntData()
    {
        HuntCount = 0;
        DataSaver.Instance.CacheData(0d, "huntCount", "treasureHunt");
        CreatDate();
    }

    public void LoadTreasureHunt()
    {
        HuntCount = DataSaver.Instance.FetchIntData("huntCount", "treasureHunt");
        LoadDate();
        // toDay is midnight of the saved date, so any time on a later calendar day gives Days of
        // at least 1; for example, five minutes past midnight the next day gives 1 day and 5
        // minutes, which is Days 1.
        if ((DateTime.Now - toDay).Days > 0)
        {
            CreatDate();
            LoadDate();
        }
    }

    private void CreatDate()
    {
        DataSaver.Instance.CacheData(0d, "showSelectHeroViewCount", "treasureHunt");
        DataSaver.Instance.CacheData(0d, "showFightHeroViewCount", "treasureHunt");
        // Saved as "year,month,day" without padding; LoadDate splits on the commas and parses each
        // part, and throws if the stored text has another shape.
        var time = string.Format("{0},{1},{2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        DataSaver.Instance.CacheData(time, "toDay", "treasureHunt");
        DataSaver.Instance.Flush();
    }

    private void LoadDate()
    {
        showSelectHeroViewCount = DataSaver.Instance.FetchIntData("showSelectHeroViewCount", "treasureHunt");
        showFightHeroViewCount = DataSaver.Instance.FetchIntData("showFightHeroViewCount", "treasureHunt");
        var time = DataSaver.Instance.FetchStringData("toDay", "treasureHunt").Split(',');
        var year = int.Parse(time[0]);
        var month = int.Parse(time[1]);
        var day = int.Parse(time[2]);
        toDay = new DateTime(year, month, day, 0, 0, 0);
    }

    public void TreasureHunt(Action<TreasureHuntConfig, int> complete)
    {
        HuntCount += 1;
        DataSaver.Instance.CacheData(HuntCount, "huntCount", "treasureHunt");
        // A real draw flushes at once; TreasureHuntTest only caches the count.
        DataSaver.Instance.Flush();

        int index = GetTreasureHuntRewardIndex();

        if (complete != null)
            complete(GetTreasureHuntConfig(index), index);
    }

    /// <summary>
    /// Skips the roll and uses the given index directly. An out-of-range index gets entry 0 from
    /// GetTreasureHuntConfig, but the callback still receives the raw index.
    /// </summary>
    public void TreasureHuntTest(int index, Action<TreasureHuntConfig, int> complete)
    {
        HuntCount += 1;
        DataSaver.Instance.CacheData(HuntCount, "huntCount", "treasureHunt");

        if (complete != null)
            complete(GetTreasureHuntConfig(index), index);
    }

    private int GetTreasureHuntRewardIndex()
    {
        int index = F.MonoSingleton<DataStatistics>.Instance.RollTreasure();

        // Guarantee rule: once HuntCount reaches 29 and the entry-0 hero is not owned, id 1008,
        // which is entry 0, replaces the roll.
        if (HuntCount >= TREASURE_HUNT_COUNT && !HeroDataMgr.Instance.GetIsHasHero(GetTreasureHuntConfig(0).Value))
        {
            index = 1008;
        }
        // The reported value is the reward id after the guarantee, not the table index.
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("treasure_hunt", new[] { "event", "treasure_hunt_got", "treasure_id", index.ToString() });
        var realIndex = mIdIndexDic[index];
        // A hero reward that is already owned is swapped for entry 6, so a duplicate hero is never
        // returned.
        if (realIndex == 0 || realIndex == 4)
            if (HeroDataMgr.Instance.GetIsHasHero(GetTreasureHuntConfig(realIndex).Value))
                realIndex = 6;
        return realIndex;
    }

    public bool GetIsShowSelectHeroView()
    {
        // Allows three shows per day; CreatDate resets the counter when a new day is detected.
        return showSelectHeroViewCount < MaxShowSelectHeroViewCount;
    }

    public void ShowSelectHeroView()
    {
        showSelectHeroViewCount++;
        DataSaver.Instance.CacheData(showSelectHeroViewCount, "showSelectHeroViewCount", "treasureHunt");
        DataSaver.Instance.Flush();
    }

    public bool GetIsShowFightHeroView()
    {
        return showFightHeroViewCount < MaxShowFightHeroViewCount;
    }

    public void ShowFightHeroView()
    {
        showFightHeroViewCount++;
        DataSaver.Instance.CacheData(showFightHeroViewCount, "showFightHeroViewCount", "treasureHunt");
        DataSaver.Instance.Flush();
    }

    public TreasureHuntConfig GetTreasureHuntConfig(int index)
    {
        // Any index outside the table falls back to entry 0.
        if (index >= 0 && index < treasureHuntConfigs.Length)
            return treasureHuntConfigs[index];
        return treasureHuntConfigs[0];
    }
}
