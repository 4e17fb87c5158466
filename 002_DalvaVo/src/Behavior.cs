using System;

namespace DalvaVo
{
    /// <summary>
    /// Base of the behaviors that compute a bot ship's input: the ship they steer and a random
    /// source.
    /// </summary>
    public abstract class Behavior
    {
        protected Ship shipOBJ;
        protected Random random = new Random();

        protected Behavior(Ship ship)
        {
            shipOBJ = ship;
        }
    }
}
