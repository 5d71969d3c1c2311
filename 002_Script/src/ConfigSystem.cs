/*
 * Stores typed game settings in Unity PlayerPrefs, addressed by the ConfigType enum instead of raw
 * key strings. The constructor fills two parallel arrays indexed by enum value: one holds the
 * storage type each entry must use, the other its PlayerPrefs key. Each getter and setter first
 * compares the entry's registered type with the method called. On a mismatch it logs an error and
 * returns a zero-like value or skips the write; otherwise it forwards to the matching PlayerPrefs
 * call under that key. Bools are kept in PlayerPrefs as the ints 1 and 0.
 */
using UnityEngine;

/// <summary>
/// 此部分基本上改为了Int型数据
/// </summary>
public class ConfigSystem : VALSANEX.Singleton<ConfigSystem>
{

    // 配置数据类型
    public enum ConfigType
    {
        // 账号相关
        Accout_UID = 0,
        /// <summary>
        /// Members after the explicit 0 take consecutive values, which is what lets each one index
        /// configTypes and configNames directly. Reordering members changes those indexes but not
        /// the saved data, since the stored keys come from configNames.
        /// </summary>
        Account_AID,
        Account_SDKAID,
        Account_PID,
        Account_MacID,
        Account_GameServerID,
        Account_IP,
        Account_port,
        Account_ConnectName,
        Account_ConnectType,
        Account_DeviceID,
        Account_Version,
        // 注释相关开关
        Toggle_Aipai,
        // 声音
        Effect_SoundSwitch,
        // 游戏音量大小
        Effect_Volume,
        Effect_Speed,
        Effect_Quality,
        // 资源管理
        Resource_UabListVersion,
        // 开启服务器连接信息
        CommandHelper_Flag,
        // 首次加载的评价标识
        Logic_EvaluateFlag,
        Game_NoticeManager,
        // 成就
        AchievementIndex01,
        AchievementIndex02,
        AchievementIndex03,
        AchievementIndex04,
        AchievementIndex05,
        // 副本[暂时弃用]
        CharacterInfo,
        // 所有城池播放过动画的城池ID
        AdvStar_Guide,
        // 登录相关信息
        SDK_UID,
        SDK_UNAME,
        SDK_PWD,
        HashedPushToken,
        // 动画相关
        Anim_MainCity_Played,
        Anim_RiverCity_Played,
        Anim_DesertCity_Played,
        Anim_SnowCity_Played,

        /// <summary>
        /// Count must stay the last member: both lookup arrays are sized from it, so a member
        /// placed after it would index past their end.
        /// </summary>
        Count,  // 总数量
    }

    // 配置数据存储类型，不允许混用，注册枚举数据时保证类型一致
    enum DataType
    {
        /// <summary>
        /// Int is the first member, so its value is 0 and any configTypes slot not assigned in the
        /// constructor reads as Int.
        /// </summary>
        Int,
        Float,
        String,
        Bool
    }

    // 配置数据要保存的类型
    DataType[] configTypes = new DataType[(int)ConfigType.Count];
    // 配置数据名称
    string[] configNames = new string[(int)ConfigType.Count];

    /// <summary>
    /// Registers entries in two passes, first the storage type and then the key string. A new
    /// ConfigType member needs both assignments here, with the type matching the accessor callers
    /// will use.
    /// </summary>
    public ConfigSystem()
    {
        // 账号数据，不处理
        configTypes[(int)ConfigType.Accout_UID] = DataType.Int;
        configTypes[(int)ConfigType.Account_AID] = DataType.Int;
        configTypes[(int)ConfigType.Account_SDKAID] = DataType.String;
        configTypes[(int)ConfigType.Account_PID] = DataType.Int;
        configTypes[(int)ConfigType.Account_MacID] = DataType.String;
        configTypes[(int)ConfigType.Account_GameServerID] = DataType.Int;
        configTypes[(int)ConfigType.Account_IP] = DataType.String;
        configTypes[(int)ConfigType.Account_port] = DataType.Int;
        configTypes[(int)ConfigType.Account_ConnectName] = DataType.String;
        configTypes[(int)ConfigType.Account_ConnectType] = DataType.Int;
        configTypes[(int)ConfigType.Account_DeviceID] = DataType.String;
        configTypes[(int)ConfigType.Account_Version] = DataType.String;
        // 成就
        configTypes[(int)ConfigType.AchievementIndex01] = DataType.Bool;
        configTypes[(int)ConfigType.AchievementIndex02] = DataType.Bool;
        configTypes[(int)ConfigType.AchievementIndex03] = DataType.Bool;
        configTypes[(int)ConfigType.AchievementIndex04] = DataType.Bool;
        configTypes[(int)ConfigType.AchievementIndex05] = DataType.Bool;
        // 注释开关
        configTypes[(int)ConfigType.Toggle_Aipai] = DataType.Bool;
        // 开启后要播放所有当前音乐信息
        configTypes[(int)ConfigType.Effect_SoundSwitch] = DataType.Bool;
        // 音量大小0-100
        configTypes[(int)ConfigType.Effect_Speed] = DataType.Float;
        // Volume and speed are registered as floats, so they must be read and written with
        // GetFloat and SetFloat.
        configTypes[(int)ConfigType.Effect_Volume] = DataType.Float;
        // 画质变更
        configTypes[(int)ConfigType.Effect_Quality] = DataType.Int;
        // 资源UABList数据
        configTypes[(int)ConfigType.Resource_UabListVersion] = DataType.Int;
        // 服务器连接信息
        configTypes[(int)ConfigType.CommandHelper_Flag] = DataType.Bool;
        // 评价标识
        configTypes[(int)ConfigType.Logic_EvaluateFlag] = DataType.Int;
        // 副本角色信息
        configTypes[(int)ConfigType.CharacterInfo] = DataType.String;
        // cache所有播放过动画的城池IDs
        configTypes[(int)ConfigType.AdvStar_Guide] = DataType.Int;
        // SDK 登录相关信息
        configTypes[(int)ConfigType.SDK_UID] = DataType.Int;
        configTypes[(int)ConfigType.SDK_UNAME] = DataType.String;
        configTypes[(int)ConfigType.SDK_PWD] = DataType.String;
        configTypes[(int)ConfigType.HashedPushToken] = DataType.String;

        // 城池动画是否播放
        configTypes[(int)ConfigType.Anim_MainCity_Played] = DataType.Bool;
        configTypes[(int)ConfigType.Anim_RiverCity_Played] = DataType.Bool;
        configTypes[(int)ConfigType.Anim_DesertCity_Played] = DataType.Bool;
        configTypes[(int)ConfigType.Anim_SnowCity_Played] = DataType.Bool;
        // 密匙名称
        configNames[(int)ConfigType.Accout_UID] = "UID";
        configNames[(int)ConfigType.Account_AID] = "AID";
        configNames[(int)ConfigType.Account_SDKAID] = "SDKAID";
        configNames[(int)ConfigType.Account_PID] = "PID";
        configNames[(int)ConfigType.Account_MacID] = "MacID";
        configNames[(int)ConfigType.Account_GameServerID] = "GameServerID";
        configNames[(int)ConfigType.Account_IP] = "IP";
        configNames[(int)ConfigType.Account_port] = "port";
        configNames[(int)ConfigType.Account_ConnectName] = "ConnectName";
        configNames[(int)ConfigType.Account_ConnectType] = "ConnectType";
        configNames[(int)ConfigType.Account_DeviceID] = "DeviceID";
        configNames[(int)ConfigType.Account_Version] = "Version";
        configNames[(int)ConfigType.Toggle_Aipai] = "GameAipai";
        configNames[(int)ConfigType.Effect_SoundSwitch] = "PP2_SoundSwitch";
        configNames[(int)ConfigType.Effect_Speed] = "Speed";
        configNames[(int)ConfigType.Effect_Volume] = "Volume";
        configNames[(int)ConfigType.Effect_Quality] = "Quality";
        configNames[(int)ConfigType.Resource_UabListVersion] = "UabListVersion";
        configNames[(int)ConfigType.CommandHelper_Flag] = "CommandHelperFlag";
        configNames[(int)ConfigType.Logic_EvaluateFlag] = "EvaluateFlag";
        // 副本角色信息，暂时弃用
        configNames[(int)ConfigType.CharacterInfo] = "CharacterInfo";
        configNames[(int)ConfigType.AdvStar_Guide] = "AdvStarGuide";
        // SDK相关
        configNames[(int)ConfigType.SDK_UID] = "WP_UID";
        configNames[(int)ConfigType.SDK_UNAME] = "WP_UNAME";
        configNames[(int)ConfigType.SDK_PWD] = "WP_PWD";
        configNames[(int)ConfigType.HashedPushToken] = "HashedPushToken";

        configNames[(int)ConfigType.Anim_MainCity_Played] = "ANIM_MAINCITY_PLAYED";
        configNames[(int)ConfigType.Anim_RiverCity_Played] = "ANIM_RIVERCITY_PLAYED";
        configNames[(int)ConfigType.Anim_DesertCity_Played] = "ANIM_DESERTCITY_PLAYED";
        configNames[(int)ConfigType.Anim_SnowCity_Played] = "ANIM_SNOWCITY_PLAYED";
    }

    /// <summary>
    /// Reads an Int entry. A key that was never saved gives 0 from PlayerPrefs, and the
    /// type-mismatch path also returns 0, so callers cannot tell the two apart.
    /// </summary>
    public int GetInt(ConfigType configType)
    {
        // The registered type, not the caller, decides which accessor is valid, which keeps one
        // key from being written as one type and read as another.
        if (configTypes[(int)configType] != DataType.Int)
        {
            Debug.LogError("输出类型错误！");
            return 0;
        }

        return PlayerPrefs.GetInt(configNames[(int)configType]);
    }

    /// <summary>
    /// Returns defaultValue only when the key is absent; a type mismatch still returns 0 rather
    /// than defaultValue.
    /// </summary>
    public int GetInt(ConfigType configType, int defaultValue)
    {
        if (configTypes[(int)configType] != DataType.Int)
        {
            Debug.LogError("输出类型错误！");
            return 0;
        }

        return PlayerPrefs.GetInt(configNames[(int)configType], defaultValue);
    }

    /// <summary>
    /// Reads a String entry; a missing key and a type mismatch both yield an empty string.
    /// </summary>
    public string GetString(ConfigType configType)
    {
        if (configTypes[(int)configType] != DataType.String)
        {
            Debug.LogError("输出类型错误！");
            return string.Empty;
        }

        return PlayerPrefs.GetString(configNames[(int)configType]);
    }

    /// <summary>
    /// defaultValue applies only to an absent key; a type mismatch returns string.Empty instead.
    /// </summary>
    public string GetString(ConfigType configType, string defaultValue)
    {
        if (configTypes[(int)configType] != DataType.String)
        {
            Debug.LogError("输出类型错误！");
            return string.Empty;
        }

        return PlayerPrefs.GetString(configNames[(int)configType], defaultValue);
    }

    /// <summary>
    /// Reads a Float entry; a missing key or a type mismatch gives 0.0.
    /// </summary>
    public float GetFloat(ConfigType configType)
    {
        if (configTypes[(int)configType] != DataType.Float)
        {
            Debug.LogError("输出类型错误！");
            return 0.0f;
        }

        return PlayerPrefs.GetFloat(configNames[(int)configType]);
    }

    /// <summary>
    /// defaultValue covers only a missing key; a type mismatch returns 0.0.
    /// </summary>
    public float GetFloat(ConfigType configType, float defaultValue)
    {
        if (configTypes[(int)configType] != DataType.Float)
        {
            Debug.LogError("输出类型错误！");
            return 0.0f;
        }

        return PlayerPrefs.GetFloat(configNames[(int)configType], defaultValue);
    }

    /// <summary>
    /// The default is converted to 1 or 0 for the int lookup, and any nonzero stored value reads as
    /// true. For example, a stored 2 gives true, a stored 0 gives false, and a missing key with
    /// defaultValue true returns 1 and so true.
    /// </summary>
    public bool GetBool(ConfigType configType, bool defaultValue)
    {
        if (configTypes[(int)configType] != DataType.Bool)
        {
            Debug.LogError("输出类型错误！");
            return false;
        }

        return PlayerPrefs.GetInt(configNames[(int)configType], defaultValue ? 1 : 0) == 0 ? false : true;
    }

    /// <summary>
    /// Writes go through PlayerPrefs only; nothing here calls PlayerPrefs.Save. A type mismatch
    /// leaves the stored value unchanged.
    /// </summary>
    public void SetInt(ConfigType configType, int value)
    {
        if (configTypes[(int)configType] != DataType.Int)
        {
            Debug.LogError("输入类型错误！");
            return;
        }

        PlayerPrefs.SetInt(configNames[(int)configType], value);
    }

    /// <summary>
    /// On a type mismatch it logs an input error and returns without writing.
    /// </summary>
    public void SetString(ConfigType configType, string value)
    {
       
        if (configTypes[(int)configType] != DataType.String)
        {
            Debug.LogError("输入类型错误！");
            return;
        }

        PlayerPrefs.SetString(configNames[(int)configType], value);
    }

    /// <summary>
    /// Float entries only; any other registered type is rejected before the write.
    /// </summary>
    public void SetFloat(ConfigType configType, float value)
    {
        if (configTypes[(int)configType] != DataType.Float)
        {
            Debug.LogError("输入类型错误！");
            return;
        }

        PlayerPrefs.SetFloat(configNames[(int)configType], value);
    }

    /// <summary>
    /// Stores true as 1 and false as 0, the encoding GetBool reads back.
    /// </summary>
    public void SetBool(ConfigType configType, bool value)
    {
        if (configTypes[(int)configType] != DataType.Bool)
        {
            Debug.LogError("输入类型错误！");
            return;
        }

        PlayerPrefs.SetInt(configNames[(int)configType], value ? 1 : 0);
    }
}
