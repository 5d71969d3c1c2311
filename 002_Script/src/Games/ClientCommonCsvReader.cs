/*
 * Reads the common CSV config and stores one integer setting into the global config table, keyed
 * by a COMMON_CSV_TYPE id. The constructor sets the resource key and path for the CsvTableReader
 * base. ParseCsvFile then receives the file bytes, turns them into text and splits the text on
 * ';'. It writes the second field as the value of the config entry named by the first.
 */
using System;
using Games.TableData;
using Games.GlobalDefine;
using name.fraser.neil.plugins.tablelayout;
using GCGame;
using GCGame.Table;
using ManagedDataCollectionForClient;
using UnityEngine;

/// <summary>
/// 通用CSV
/// </summary>
public enum COMMON_CSV_TYPE : int
{
    // 活动80000天赐良机开关 
    ENM_COMMON_CSV_ACTIVITY_80000_SWITCH = 1,
    //被精功开关 
    ENM_COMMON_CSV_BEI_JINGONG_SWITCH = 2,
    //精功开关 
    ENM_COMMON_CSV_JINGONG_SWITCH = 3,
    //领取工会礼包按钮显示开关
    ENM_COMMON_CSV_GET_GUILD_GIFT_SWITCH = 4,
    //卡池抽卡运转值增加 1	黑将 1
    ENM_COMMON_CSV_HEI_CARD_TIAN_YUN = 5,
    //卡池抽卡运转值增加 2	白将 4
    ENM_COMMON_CSV_BAI_CARD_TIAN_YUN = 6,
    //卡池抽卡运转值增加 3	银将 10
    ENM_COMMON_CSV_YIN_CARD_TIAN_YUN = 7,
    //卡池抽卡运转值增加 4	金将 100
    ENM_COMMON_CSV_JIN_CARD_TIAN_YUN = 8,
    //卡池抽卡十连发运转值增加 5	十连抽（所有品级将）15?
    ENM_COMMON_CSV_TEN_LOTT_TIAN_YUM = 9,
    //天运值达到满值时，领取的大礼包
    ENM_COMMON_CSV_TIAN_YUN_BAG_ID = 10,
    //玩法类型_竞技场—— 恢复后武将是否全部上阵布队 0：全恢复 	1：不恢复
    ENM_COMMON_CSV_ARENA_NORMAL_RELIVE_TIMES = 11,
    //钻石抽					#10%概率出，10抽保底出1个
    ENM_COMMON_CSV_DIAMON_TEM_LOTTERY_TIAN_YUN = 12,
    //金强化石抽卡消耗数量
    ENM_COMMON_CSV_TIAN_YUN_LOTTERY_COST = 13,
    //每天最多挑战次数
    ENM_COMMON_CSV_MAX_ARENA_BATTLE_COUNT = 14,
    //掠夺被掠夺者的等级计算：值=城主府等级-修正值，如果值<0,则以0计算   
    ENM_COMMON_CSV_LUE_DUO_PROTECTE_LEVEL = 15,

    /*
     *内政忠诚度
     */
    //内政忠诚度重置花费
    ENM_COMMON_CSV_TECH_RESET_COST = 16,
    //内政洗点银币返回系数
    ENM_COMMON_CSV_TECH_RESET_RETURN_COIN_FACTOR = 22,
    //内政忠诚度重置花费
    ENM_COMMON_CSV_TECH_RESET_COST_ADV = 23,
}

namespace Games
{
    //通用CSVReader
    public class ClientCommonCsvReader:CsvTableReader
    {
        //已读取的数据计数
        public int mLoadCount = 0;
        public ClientCommonCsvReader()
        {
            KeyName = "CommonCsv";
            FileName = "Config/Common/CommonCsv";
            IsNeedDecode = true;
        }

        public override void ParseCsvFile(byte[] bytes)
        {
            // The count is reset first and raised only as the last step. A successful parse ends
            // at 1, and an exception on the way leaves it at 0.
            mLoadCount = 0;

            var strContent = ConvertBytes2String(bytes);

            // Only fields 0 and 1 are read, so "5;4" sets the ENM_COMMON_CSV_HEI_CARD_TIAN_YUN
            // entry to 4 and any later fields are ignored. Fewer than two fields throws
            // IndexOutOfRangeException, and a non-integer field makes int.Parse throw
            // FormatException.
            var strVector = strContent.Split(';');

            // The cast does not check that the number is a defined COMMON_CSV_TYPE member.
            var nType = (COMMON_CSV_TYPE)int.Parse(strVector[0]);
            var nValue = int.Parse(strVector[1]);
            var commonConfig = GlobalConfigManager.Instance.GetCommonCsvConfigByType(nType);
            commonConfig.mValue = nValue;
            ++mLoadCount;
        }

        public override bool SaveToLocal(byte[] bytes)
        {
            return true;
        }

    }
}
