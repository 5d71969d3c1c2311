public enum EMovementType
{
    MT_Horizontal = 0,  //水平
    MT_Vertical,            //竖直
    MT_Both,                  //水平&竖直
}
