/*
 * Holds the client's shared config tables and a gray material in one MonoSingleton, loading each
 * lazily when Get finds it null. Get first loads the layout data and the gray shader through
 * ResourceLoader and _G, then runs one CSV reader per table group. Each check looks at the field
 * itself, so a group is read again on every Get for as long as its field stays null. When no
 * instance exists, Get returns null and loads nothing.
 */
using UnityEngine;
using Games.TableData;
using Games.GlobalDefine;
using name.fraser.neil.plugins.tablelayout;
using GCGame;
using fastJSON;
using GCGame.Table;

namespace Games
{
    public class GlobalRes : MonoSingleton<GlobalRes>
    {
        public TableLayoutData GlobalConfig;
        /// <summary>
        /// Built by Get from the shader loaded at GlobalRes/Gray.
        /// </summary>
        public Material GrayShader;

        /*
         * 玩法绑定路径
         */

        public CResConfigData<NPCAction_Trace_config> NpcTraceConfig;
        /*
         * Common.bytes路径
         */
        public CResConfigData<COMMON_CSV_Config> CommonCsvConfig;

        /*
         *  CalculatorId.csv
        */

        public CResConfigData<COST_CALCULATOR_Config> CostCalculatorConfig;
        /*
         *  CamersaAttenConfig
        */
        public CResConfigData<CAMERA_ATTEN_Configs> CamersaAttenConfig;

        /*
         *  EffectSetting
        */
        public CResConfigData<EFFECT_SETTING_Configs> EffectSettingConfig;

        /*
         *  TipSetting
        */
        public CResConfigData<TIP_TEXT_Configs> TipSettingConfig;

        #region Buff

        /// <summary>
        /// Get checks only BuffConfig before running all four buff readers; once it is set, the
        /// other three are not reloaded even if they are null.
        /// </summary>
        public CResConfigData<BUFF_Config> BuffConfig;
        public CResConfigData<BUFF_PERFORMANCE_Config> BuffPerformanceConfig;
        public CResConfigData<BUFF_EFFECT_Config> BuffEffectConfig;
        public CResConfigData<CURE_TYPE_Config> CureTypeConfig;

        #endregion

        #region AI Config
        /// <summary>
        /// Get checks only AIConfigurationConfig before running all eight AI readers.
        /// </summary>
        public CResConfigData<AI_CONFIGURATION_Config> AIConfigurationConfig;
        public CResConfigData<AI_BEHAVIOUR_Config> AIBehaviourConfig;
        public CResConfigData<AI_STUNT_SPACE_Config> AIStuntSpaceConfig;
        public CResConfigData<AI_GOAL_RANGE_Config> AIGoalRangeConfig;
        public CResConfigData<CARD_AI_Config> CardAiConfig;
        public CResConfigData<CARD_AI_DEEDS_Config> CardAiDeedsConfig;
        public CResConfigData<CARD_AI_SKILL_Config> CardAiSkillConfig;
        public CResConfigData<CARD_AI_SKILL_DEEDS_Config> CardAiSkillDeedsConfig;
        #endregion

        /// try load and get res
        public static GlobalRes Get()
        {
            var inst = GlobalRes.Instance;
            // Each resource below is loaded only when its field is null, so once all are set a
            // call costs just the checks.
            if (inst != null)
            {
                if (inst.GlobalConfig == null)
                {
                    // The path goes first to ResourceLoader.LoadImmediate and then to
                    // _G.CreateInstance; the gray shader below follows the same two steps.
                    ResourceLoader.LoadImmediate("GlobalRes/GlobalConfig");
                    inst.GlobalConfig = _G.CreateInstance<TableLayoutData>("GlobalRes/GlobalConfig");
                }

                if (inst.GrayShader == null)
                {
                    ResourceLoader.LoadImmediate ("GlobalRes/Gray");
                    var shader = _G.CreateInstance<Shader>("GlobalRes/Gray");
                    // A new Material wraps the loaded shader, so GrayShader holds a material, not
                    // the shader.
                    inst.GrayShader = new Material(shader);
                }

                if (inst.CommonCsvConfig == null)
                {
                    // The reader is created, loaded and dropped. Its ParseCsvFile writes into
                    // GlobalConfigManager rather than into this field.
                    new ClientCommonCsvReader().Load();
                }

                if (inst.TipSettingConfig == null)
                {
                    new ClientTipSettingCsvReader().Load();
                }

                if (inst.CostCalculatorConfig == null)
                {
                    new ClientCostCalculatorCsvReader().Load();
                }

                if (inst.CamersaAttenConfig == null)
                {
                    new CamersaAttenCsvReader().Load();
                }

                if (inst.EffectSettingConfig == null)
                {
                    new EffectSettingCsvReader().Load();
                }

                if (inst.NpcTraceConfig == null)
                {
                    new NPCActionTraceConfigCsvReader().Load();
                }

                if (inst.BuffConfig == null)
                {
                    new BuffCsvReader().Load();
                    new BuffPerformanceCsvReader().Load();
                    new BuffEffectCsvReader().Load();
                    new CureTypeConfigCsvReader().Load();
                }

                if (inst.AIConfigurationConfig == null)
                {
                    new AIConfigurationCsvReader().Load();
                    new AIBehaviourCsvReader().Load();
                    new AIStuntSpaceCsvReader().Load();
                    new AIGoalRangeCsvReader().Load();
                    new CardAiCsvReader().Load();
                    new CardAiDeedsCsvReader().Load();
                    new CardAiSkillCsvReader().Load();
                    new CardAiSkillDeedsCsvReader().Load();
                }
            }
            // Returns the same instance whether or not any load ran.
            return inst;
        }
    }
}
