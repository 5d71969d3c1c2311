/*
 * Keeps a registry of cost functions keyed by integer id: callers register a delegate per id and
 * later ask for the cost at a given level. Two separate dictionaries hold the plain variant and
 * the variant that also takes a GameObject. An id registered in one is not seen by the lookup of
 * the other. A lookup for an id with no function returns 0.
 */
using System.Collections.Generic;
using UnityEngine;
using Games.ArmyGroup;
using Games.Arena;
using Games.Mall;
using Games.Chart;
using Games.Dungeon;
using Games.LevelData;
using Games.FinancingManificate;
using Games.CareerMange;

namespace Games
{
    public enum STATE_COST_TYPE
    {
        SCT_NONE = 0, //无
        SCT_CARDLV = 1,
        SCT_CARD_STAR_UP = 2,
        SCT_CARD_ZHANFA = 3,
        SCT_ARENA_RESET = 4,
        SCT_DUNGEON_RETRY = 5,
        SCT_Rank_List = 6,
        SCT_FIEF_SEARCH = 7,
        /// <summary>
        /// SCT_MAX is 8, one past the last member.
        /// </summary>
        SCT_MAX,
    }

    public delegate int CostCalculatorGetter(int nLevel);	// 获取(计算)消耗的函数
    public delegate int CostCalculatorGetterEx(int nLevel, GameObject obj);

    public class GlobalCostCalculatorManager : Singleton<GlobalCostCalculatorManager>
    {
        public GlobalCostCalculatorManager()
        {

        }

        private Dictionary<int, CostCalculatorGetter> m_stCostCalculatorDictionary = new Dictionary<int, CostCalculatorGetter>();
        private Dictionary<int, CostCalculatorGetterEx> m_stCostCalculatorDictionaryEx = new Dictionary<int, CostCalculatorGetterEx>();

        // 注册消耗计算的函数
        public void RegisterCostCalculator(int nOpenSystemId, CostCalculatorGetter stCallBack)
        {
            // A null delegate is skipped, so an earlier entry for the id stays. A non-null one
            // replaces whatever was registered under that id.
            if (stCallBack != null)
            {
                m_stCostCalculatorDictionary[nOpenSystemId] = stCallBack;
            }
        }

        public void RegisterCostCalculator(COST_CALCULATOR_ID eCostType, CostCalculatorGetter stCallBack)
        {
            // Shares the int key space with the other overload, so an enum value of 5 and the
            // plain id 5 are the same entry.
            RegisterCostCalculator((int)eCostType, stCallBack);
        }

        public void RegisterCostCalculatorEx(int nOpenSystemId, CostCalculatorGetterEx stCallBack)
        {
            if (stCallBack != null)
            {
                m_stCostCalculatorDictionaryEx[nOpenSystemId] = stCallBack;
            }
        }

        // 尝试获取一种消耗的消耗值(是否计算的条件)
        public int TryGetCost(int nSystemCostType, int nLevel)
        {
            // To the caller, a missing id and a function that returns 0 look the same.
            if (m_stCostCalculatorDictionary.ContainsKey(nSystemCostType))
                return m_stCostCalculatorDictionary[nSystemCostType](nLevel);
            else
                return 0;
        }

        
        // 尝试获取一种消耗的消耗值(是否计算的条件)
        public int TryGetCostEx(int nSystemCostType, int nLevel, GameObject obj = null)
        {
            // obj goes to the delegate unchanged and is null when the caller omits it.
            if (m_stCostCalculatorDictionaryEx.ContainsKey(nSystemCostType))
                return m_stCostCalculatorDictionaryEx[nSystemCostType](nLevel, obj);
            else
                return 0;
        }

    }
}
