/*
 * Collects the string names of configuration tables, plus a network configuration address, as
 * static members that other code uses as keys. GameMain, for example, registers load callbacks
 * under the level, hero and hit names. Most entries are get-only properties that return constant
 * strings. ezCfgFileName, UIViewConfig and SignInConfig are public static fields, so any code can
 * reassign them at runtime.
 */
using UnityEngine;
using UnityEngine.U2D;

public class ControlConfig
{
    /**************************配置表管理器：用来维持一些配置信息**************************/
    /// <returns>
    /// 主管理器管理的配置表
    /// </returns>
    public static string ezCfgFileName = "EZ_DIV_VALUE_CONFIG";
    public static string heroConfigName
    {
        get
        {
            return "HeroConfig";
        }
    }
    public static string UIViewConfig = "UIViewConfig";
    public static string levelConfigName
    {
        get
        {
            return "LevelGroups";
        }
    }
    public static string SignInConfig = "SignInConfig";

    /// <returns>
    /// HIT管理器管理的配置表
    /// </returns>

    public static string hitConfigName
    {
        get
        {
            return "HitConfig";
        }
    }

    /// <returns>
    /// UnHIT管理器管理的配置表
    /// </returns>

    public static string unhitConfigName
    {
        get
        {
            return "UnHitConfig";
        }
    }

    /// <returns>
    /// InteractiveObj管理器管理的配置表
    /// </returns>

    public static string interactiveObjectConfig
    {
        get
        {
            return "InteractiveObjectConfig";
        }
    }

    /// <returns>
    /// skillSelect管理器管理的配置表
    /// </returns>

    public static string skillSelectConfig
    {
        get
        {
            return "SkillSelect";
        }
    }

    /// <returns>
    /// skillSelect管理器管理的配置表(暂停SkillSelect)
    /// </returns>

    public static string skillSelectPauseConfig
    {
        get
        {
            // Returns the literal "ssd", not a name built from SkillSelect, so lookups with this
            // key use a table of exactly that name.
            return "ssd";
        }
    }
    /// <returns>
    /// 网络配置
    /// </returns>
    public static string configUrl
    {
        get
        {
            return "https://config.example/matrix_general/config";
        }
    }
}
