/*
 * Three bloom settings, Normal, Hot and Crazy, stored as ints 0 to 2.
 */
namespace DalvaVo
{
    public enum BloomType: int
    {
        Normal,
        Hot,
        Crazy
    }
}
