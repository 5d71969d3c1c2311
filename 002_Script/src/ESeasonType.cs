public enum ESeasonType
{
    EST_ThisSeason = 1,				// 赛季此赛季
    EST_LastSeason,					// 赛季前赛季
}
