using System;

namespace DalvaVo
{
    /// <summary>
    /// The one random number generator shared by the arena.
    /// </summary>
    public static class RandomMath
    {
        static Random random = new Random();

        public static Random Random
        {
            get { return random; }
        }
    }
}
