public enum EItemAttrType
{
    EITEM_ATTR_LEVEL = 1,			        // 等级
    EITEM_ATTR_GRADE = 2,                   // 等级
    EITEM_ATTR_COUNT = 20,                  // 数量
    EITEM_ATTR_EXPIRE_DATE = 21,            //有效期
}
