/*
 * Named normalized anchor points for UI layout. x runs from 0 at the left to 1 at the right and y
 * from 0 at the bottom to 1 at the top, so UpperRight (1,1) is the top-right corner.
 */
using UnityEngine;

public static class UiAnchor
{
    public static Vector2 UpperLeft = new Vector2(0.0f, 1f);
    public static Vector2 UpperCenter = new Vector2(0.5f, 1f);
    public static Vector2 UpperRight = new Vector2(1f, 1f);
    public static Vector2 MiddleLeft = new Vector2(0.0f, 0.5f);
    public static Vector2 MiddleCenter = new Vector2(0.5f, 0.5f);
    public static Vector2 MiddleRight = new Vector2(1f, 0.5f);
    public static Vector2 LowerLeft = new Vector2(0.0f, 0.0f);
    public static Vector2 LowerCenter = new Vector2(0.5f, 0.0f);
    public static Vector2 LowerRight = new Vector2(1f, 0.0f);
}
