/*
 * Lists arithmetic and comparison operations, with fixed numeric values zero through seven.
 */
namespace MelveLor.View.Converters.ValueConverters
{

    public enum MathOperation
    {
        加法 = 0,
        乘法 = 1,
        取余 = 2,
        等于 = 3,
        大于 = 4,
        大于等于 = 5,
        小于 = 6,
        小于等于 = 7,
    }

}
