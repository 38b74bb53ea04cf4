using G.UI;

/// <summary>
/// 夺宝界面
/// </summary>
public class TreasureHuntView : BaseView
{
    public enum TreasureHuntView0rigin
    {
        Main,
        HeroSelect
    }

    public void OnTreasureHunt()
    {
    }

    public void OnTreasureHuntTest(int index)
    {
    }
}
