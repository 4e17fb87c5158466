using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// Looks for the power-ups on the field for a bot ship to collect.
    /// </summary>
    public class ArmorBehavior : Behavior
    {
        /// <summary>
        /// Where the nearest active power-up lies; null when there is none.
        /// </summary>
        public Vector2? PowerUpLocation
        {
            get;
            private set;
        }

        public ArmorBehavior(Ship ship)
            : base(ship)
        {
        }

        /// <summary>
        /// Scans World.powerUps for the nearest active one and keeps its position in
        /// PowerUpLocation.
        /// </summary>
        public bool CheckForPowerUps()
        {
            float nearestDistance = float.MaxValue;
            PowerUpLocation = null;
            for (int i = 0; i < World.powerUps.Length; i++)
            {
                PowerUp powerUp = World.powerUps[i];
                if (powerUp == null || !powerUp.Active)
                    continue;

                float distance = Vector2.DistanceSquared(powerUp.Position, shipOBJ.Position);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    PowerUpLocation = powerUp.Position;
                }
            }
            return PowerUpLocation.HasValue;
        }
    }
}
