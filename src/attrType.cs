/*
 * Names three attribute value kinds, string, boolean and integer, numbered 0 to 2.
 */
namespace hGenNameSpace
{
    public enum attrType : int
    {
        isString = 0,
        isBool,
        isInt
    };
}
