/// <summary>
/// 武器描述类
/// </summary>
public class WeaponDescriber
{
    public string weaponName;    //武器名称
    public int shootCount;    //射击次数
    public int enhance;
    public WeaponAdddtionalEffect weaponAdddtionalEffect;    //武器附带效果
    public BuffType additionalBuffEffectType;    //buff附带效果
    public string additionalBuffEffectName;    //buff附带效果名称
    public float additionalBuffDuration;    //附带效果持续时间

    /// <summary>
    /// Defaults give one shot, enhance 0 and SingleShoot. The buff fields are not set here and keep
    /// their type defaults until a caller assigns them, as SkillImplVertigo does for Vertigo.
    /// </summary>
    public WeaponDescriber(string weaponName, int shootCount = 1, int enhance = 0, WeaponAdddtionalEffect weaponAdddtionalEffect = WeaponAdddtionalEffect.SingleShoot)
    {
        this.weaponName = weaponName;
        this.shootCount = shootCount;
        this.enhance = enhance;
        this.weaponAdddtionalEffect = weaponAdddtionalEffect;
    }
}
