/*
 * The readers of the config tables GlobalRes loads besides the common table: each names its table
 * (KeyName, which is also the GlobalRes field it fills, less "Config") and its file.
 */
using GCGame.Table;

namespace Games
{
    /// <summary>
    /// Base for readers whose tables ship encoded: IsNeedDecode makes Load run
    /// Encryption.Hrgdecrypt over a copy of the file's bytes before it splits the text into lines
    /// and records.
    /// </summary>
    public class ConfigCsvReader : CsvTableReader
    {
        /// <summary>
        /// Protected, so only the subclasses below build it, each passing its table key and
        /// resource path.
        /// </summary>
        protected ConfigCsvReader(string keyName, string fileName)
        {
            // Load looks up the public GlobalRes field named KeyName + "Config", e.g. "Buff" gives
            // BuffConfig. Without such a field, m_table stays null, so the file is still read but
            // the base ParseCsvFile keeps none of its records.
            KeyName = keyName;
            // Resource path with no extension, handed to ResourceMgr.SyncLoadResourceBase; when
            // nothing loads there, Load returns false.
            FileName = fileName;
            IsNeedDecode = true;
        }
    }

    public class ClientTipSettingCsvReader : ConfigCsvReader
    {
        public ClientTipSettingCsvReader() : base("TipSetting", "Config/Common/TipSetting")
        {
        }
    }
    public class ClientCostCalculatorCsvReader : ConfigCsvReader
    {
        public ClientCostCalculatorCsvReader() : base("CostCalculator", "Config/Common/CalculatorId")
        {
        }
    }
    /// <summary>
    /// The key must stay spelled as it is, since the field Load looks for is CamersaAttenConfig.
    /// </summary>
    public class CamersaAttenCsvReader : ConfigCsvReader
    {
        public CamersaAttenCsvReader() : base("CamersaAtten", "Config/Camera/CameraAtten")
        {
        }
    }
    public class EffectSettingCsvReader : ConfigCsvReader
    {
        public EffectSettingCsvReader() : base("EffectSetting", "Config/Effect/EffectSetting")
        {
        }
    }
    /// <summary>
    /// This key differs from both the class and the file name: the field filled is NpcTraceConfig.
    /// </summary>
    public class NPCActionTraceConfigCsvReader : ConfigCsvReader
    {
        public NPCActionTraceConfigCsvReader() : base("NpcTrace", "Config/NPC/NPCActionTrace")
        {
        }
    }
    public class BuffCsvReader : ConfigCsvReader
    {
        public BuffCsvReader() : base("Buff", "Config/Buff/Buff")
        {
        }
    }
    public class BuffPerformanceCsvReader : ConfigCsvReader
    {
        public BuffPerformanceCsvReader() : base("BuffPerformance", "Config/Buff/BuffPerformance")
        {
        }
    }
    public class BuffEffectCsvReader : ConfigCsvReader
    {
        public BuffEffectCsvReader() : base("BuffEffect", "Config/Buff/BuffEffect")
        {
        }
    }
    public class CureTypeConfigCsvReader : ConfigCsvReader
    {
        public CureTypeConfigCsvReader() : base("CureType", "Config/Buff/CureType")
        {
        }
    }
    public class AIConfigurationCsvReader : ConfigCsvReader
    {
        public AIConfigurationCsvReader() : base("AIConfiguration", "Config/AI/AIConfiguration")
        {
        }
    }
    public class AIBehaviourCsvReader : ConfigCsvReader
    {
        public AIBehaviourCsvReader() : base("AIBehaviour", "Config/AI/AIBehaviour")
        {
        }
    }
    public class AIStuntSpaceCsvReader : ConfigCsvReader
    {
        public AIStuntSpaceCsvReader() : base("AIStuntSpace", "Config/AI/AIStuntSpace")
        {
        }
    }
    public class AIGoalRangeCsvReader : ConfigCsvReader
    {
        public AIGoalRangeCsvReader() : base("AIGoalRange", "Config/AI/AIGoalRange")
        {
        }
    }
    public class CardAiCsvReader : ConfigCsvReader
    {
        public CardAiCsvReader() : base("CardAi", "Config/AI/CardAi")
        {
        }
    }
    public class CardAiDeedsCsvReader : ConfigCsvReader
    {
        public CardAiDeedsCsvReader() : base("CardAiDeeds", "Config/AI/CardAiDeeds")
        {
        }
    }
    public class CardAiSkillCsvReader : ConfigCsvReader
    {
        public CardAiSkillCsvReader() : base("CardAiSkill", "Config/AI/CardAiSkill")
        {
        }
    }
    public class CardAiSkillDeedsCsvReader : ConfigCsvReader
    {
        public CardAiSkillDeedsCsvReader() : base("CardAiSkillDeeds", "Config/AI/CardAiSkillDeeds")
        {
        }
    }
}
