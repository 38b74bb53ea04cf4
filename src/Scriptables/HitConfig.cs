/*
 * Stores an array of designer-tuned HitItem entries as a ScriptableObject asset; each entry holds
 * a height offset, an angle and a force.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "HitConfig", menuName = "Config/CreateHitConfig")]
public class HitConfig : ScriptableObject
{
    public HitItem[] hitItems;
}

[Serializable]
public class HitItem
{
    public float heightOffset;
    public float angle = 70.0f;
    public float force = 0.6f;
}
