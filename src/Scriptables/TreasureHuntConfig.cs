/// <summary>
/// Holds one treasure-hunt entry: the constructor sets the type, value, path and id once, and
/// get-only properties expose them, so the values can't change afterward; it is a plain class, not
/// a serialized asset.
/// </summary>
public class TreasureHuntConfig {

    public TreasureHuntType TeasureHuntType { get; }
    public int Value { get; }
    public string Path { get; }

    public int Id { get; }

    public TreasureHuntConfig(TreasureHuntType _treasureHuntType, int _value, string _path, int _id) {
        TeasureHuntType = _treasureHuntType;
        Value = _value;
        Path = _path;
        Id = _id;
    }
}
