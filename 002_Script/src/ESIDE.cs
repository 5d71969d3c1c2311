/// <summary>
/// Battle sides; SIDE_COUNT is 3, which counts SIDE_NONE together with red and blue.
/// </summary>
public enum ESIDE:int
{
    SIDE_NONE = 0,
	SIDE_RED = 1,
    SIDE_BLUE = 2,
    SIDE_COUNT = 3,
}
