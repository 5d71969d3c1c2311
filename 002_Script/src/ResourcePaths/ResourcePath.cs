/*
 * Holds string constants naming animation states and material and audio resources, grouped by kind
 * into three classes under the ResourcePaths namespace. None of the classes has any behavior.
 * Every value except the audio array is a const, which C# copies into each caller at compile time,
 * so a changed value takes effect only in code that is rebuilt.
 */
using System;
#region Sub classes
namespace ResourcePaths
{
    #region Animation Path
    public class AnimationPath
    {
        //soldier动画名称
        #region strAnimName 动画名称
        public const String SOLDIER_ANIM_IDLE_NAME = "idle";
        /// <summary>
        /// The attack and hand-attack names share the text "attack", so both resolve to the same
        /// state.
        /// </summary>
        public const String SOLDIER_ANIM_ATTACK_NAME = "attack";
        public const String SOLDIER_ANIM_LONG_DIST_ATTACK_NAME = "longdist_attack";
        public const String SOLDIER_ANIM_HAND_ATTACK_NAME = "attack";
        public const String SOLDIER_ANIM_MOVE_NAME = "run";
        public const String SOLDIER_ANIM_DIE_NAME = "die";
        public const String SOLDIER_ANIM_HIT_NAME = "hit";
        public const String SOLDIER_ANIM_RUN_ATTACK_NAME = "run_attack";

        
        #endregion strAnimName 动画名称

        #region Wall Damaged

        //城墙动画效果
        public const String WALL_ANIM_DAMAGE01_NAME = "die01";
        /// <summary>
        /// Three damage stages share one naming pattern, die01 to die03.
        /// </summary>
        public const String WALL_ANIM_DAMAGE02_NAME = "die02";
        public const String WALL_ANIM_DAMAGE03_NAME = "die03";

        #endregion Wall Damaged


      #region Battle

        /// <summary>
        /// Door open and close state names used in battle.
        /// </summary>
        public const String BATTLE_OPEN_DOOR = "open";
        public const String BATTLE_CLOSE_DOOR = "close";

        #endregion Battle

        #region QuestPanelAnim
        /// <summary>
        /// Clip names for expanding and collapsing the quest panel.
        /// </summary>
        public const String QUESTPANEL_EXPAND = "PanelExpand_anim";
        public const String QUESTPANEL_COLLAPSE = "PanelCollapse_anim";
        #endregion QuestPanelAnim

    }
    #endregion Animation Path

    #region Material Path
    public class MaterialPath
    {
        public const string DEFAULT_LINE_MTL = "Misc/default_line_mtl";
        public const string DEFAULT_LINE_MTL_NEUTRAL = "Misc/default_line_mtl_neutral";
        public const string DEFAULT_LINE_MTL_DANGER = "Misc/default_line_mtl_danger";
        public const string DEFAULT_LINE_MTL_FRIEND = "Misc/default_line_mtl_friend";
        public const string DEFAULT_BOUNDARY_MTL = "WildCity/w_line_boundary";

        /// <summary>
        /// Format pattern with two placeholders: string.Format with "a" and "b" yields
        /// "Soldier/Battle/a_b".
        /// </summary>
        public const string BATTLE_SOLDIER_MAT_PATTERN = "Soldier/Battle/{0}_{1}";
    }
    #endregion Material Path

    #region Audio Path
    public class AudioPath
    {
        //audio file location
        public const string AUDIO_LOGO = "ForceBuildIn/audio_logo";
        public const string AUDIO_LOGIN = "ForceBuildIn/audio_Login";
        public const string BATTLE_AUDIO_PREFAB = "BattleField/SoldireAudioPrefab";
        public const string UI_BUTTON_CLICK = "ForceBuildIn/ButtonClick";
        public const string UI_OPEN = "Audio/UI/UIOpen";
        public const string UI_CLOSE = "Audio/UI/UIClose";
        /// <summary>
        /// readonly fixes only the array reference, so its elements can still be reassigned. The
        /// entries run spear, bow, cavalry.
        /// </summary>
        public static readonly string[] SOLDIER_MOVE_AUDIO = {
            "Audio/Battlefield/Soldier/spear_move",
            "Audio/Battlefield/Soldier/bow_move",
            "Audio/Battlefield/Soldier/cavalry_move"
        };

    }
    #endregion Audio Path
    
}
#endregion Sub classes
