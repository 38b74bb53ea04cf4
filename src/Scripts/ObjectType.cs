/// <summary>
/// Values follow declaration order. None is 0, the value of an unset field.
/// </summary>
public enum ObjectType{
    None,
    //障碍物
    Objstacle,

    //加生命的道具
    Prop_life,

    //加防御盾的道具
    Prop_shield,

    //炸弹道具
    Prop_boom
}
