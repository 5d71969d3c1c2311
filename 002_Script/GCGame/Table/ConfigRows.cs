/*
 * The rows of the config tables that GlobalRes keeps (one class per table; the fields stay as read).
 */
namespace GCGame.Table
{
    /// <summary>
    /// Rows with no fields of their own beyond CsvConfigRow; each class only gives its table a row
    /// type distinct from the others.
    /// </summary>
    public class NPCAction_Trace_config : CsvConfigRow { }
    /// <summary>
    /// GlobalConfigManager makes one of these per COMMON_CSV_TYPE the first time it is asked,
    /// setting Id to the type's number.
    /// </summary>
    public class COMMON_CSV_Config : CsvConfigRow
    {
        public COMMON_CSV_TYPE mType;
        /// <summary>
        /// Stays 0 on a row that GlobalConfigManager creates before any value has been read for its
        /// type.
        /// </summary>
        public int mValue;
    }
    public class COST_CALCULATOR_Config : CsvConfigRow { }
    public class CAMERA_ATTEN_Configs : CsvConfigRow { }
    public class EFFECT_SETTING_Configs : CsvConfigRow { }
    public class TIP_TEXT_Configs : CsvConfigRow { }
    public class BUFF_Config : CsvConfigRow { }
    public class BUFF_PERFORMANCE_Config : CsvConfigRow { }
    public class BUFF_EFFECT_Config : CsvConfigRow { }
    public class CURE_TYPE_Config : CsvConfigRow { }
    public class AI_CONFIGURATION_Config : CsvConfigRow { }
    public class AI_BEHAVIOUR_Config : CsvConfigRow { }
    public class AI_STUNT_SPACE_Config : CsvConfigRow { }
    public class AI_GOAL_RANGE_Config : CsvConfigRow { }
    public class CARD_AI_Config : CsvConfigRow { }
    public class CARD_AI_DEEDS_Config : CsvConfigRow { }
    public class CARD_AI_SKILL_Config : CsvConfigRow { }
    public class CARD_AI_SKILL_DEEDS_Config : CsvConfigRow { }
}
