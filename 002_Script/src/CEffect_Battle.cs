/*
 * Declares two enums, four directions and six character slots followed by a count.
 */
using UnityEngine;

public enum EDirectionType
{
    DT_LEFT,
    DT_RIGHT,
    DT_UP,
    DT_DOWN,
}

public enum ECharacter
{
    CHAR_0,
    CHAR_1,
    CHAR_2,
    CHAR_3,
    CHAR_4,
    CHAR_5,
    CHAR_Count,
}
