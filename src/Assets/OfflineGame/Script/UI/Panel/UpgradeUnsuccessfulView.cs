using G.UI;

/// <summary>
/// 升级/购买失败界面
/// </summary>
public class UpgradeUnsuccessfulView : BaseView
{
    public enum UpgradeUnsuccessfulViewOrigin
    {
        BuyHero,
        Upgrade
    }
}
