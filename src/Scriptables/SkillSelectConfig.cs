/*
 * Holds one selectable enhancement as an asset: weights, small and big value ranges, and
 * description strings. Utils.getClonedConfig copies every field, including randomResult.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SkillSelectConfig", menuName = "Config/SkillSelectConfig")]
public class SkillSelectConfig:ScriptableObject{
    public int weight = 0;
    public EnhanceType enhanceType;
    public int subWeightSmall = 0;
    public int subWeightBig = 0;
    public int addSmallMin = 0;
    public int addSmallMax = 0;
    public int addBigMin = 0;
    public int addBigMax = 0;
    public string enhanceDes;
    public string enhanceFormatStr;
    /// <summary>
    /// NonSerialized keeps this runtime value out of the saved asset.
    /// </summary>
    [System.NonSerialized]
    public int randomResult = 0;
    
}
