/*
 * Gives the ids 1 to 6 to shared cooldowns for lotteries, wild fiefs, monsters and fief searching.
 */
using Module.EventSys;
using Games.GlobalDefine;
using UnityEngine;
using Games.FinancingManificate;

public enum ECommonCD
{
    ECCD_CARD_LOTTERY        = 1,
    ECCD_ACTIVE_WILD_FIEF    = 2,
    ECCD_ACTIVE_MONSTER      = 3,
    ECCD_DIAMON_LOTTERY      = 4,
    ECCD_SEARCH_FIEF         = 5,
    ECCD_CARD_LOTTERY_Limit  = 6,
}
