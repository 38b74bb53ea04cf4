/// <summary>
/// Whether a weapon fires a single shot or multiple shots.
/// </summary>
public enum WeaponAdddtionalEffect{
    SingleShoot,
    MultiShoot
}
