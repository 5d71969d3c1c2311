/// <summary>
/// Card types start at 1, so 0 is not a member; ET_EMPTY comes last at 7.
/// </summary>
enum ESIMPLECARD_TYPE
{
    ET_WU = 1,
    ET_ZHI,
    ET_BING,
    ET_MOR,
    ET_ZHAN,
    ET_TYPE,
    ET_EMPTY
}
