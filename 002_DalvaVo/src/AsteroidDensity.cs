/*
 * Four asteroid density levels, None through High, stored as ints 0 to 3.
 */
namespace DalvaVo
{
    public enum AsteroidDensity : int
    {
        None,
        Low,
        Medium,
        High
    }
}
