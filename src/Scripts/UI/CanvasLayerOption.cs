/*
 * Named canvas layers, from the cache pool through loading, for UI placement.
 */
namespace G.UI{
    public enum CanvasLayerOption{
        CachePool,
        Dynamic,
        Game,
        Overlay,
        System,
        UIEffect,
        UIMask,
        Loading
    }
}
