/*
 * A power-up whose pickup gives the touching ship a rocket weapon bound to that ship.
 */
using Microsoft.Xna.Framework.Content;

namespace DalvaVo
{
    /// <summary>
    /// Arms the ship with rockets.
    /// </summary>
    public class RocketPowerUp : PowerUp
    {
        public RocketPowerUp()
            : base(World.PowerupIndex.Rocket)
        {
        }

        public static void LoadContent(ContentManager contentManager)
        {
            LoadContent(contentManager, World.PowerupIndex.Rocket);
        }

        protected override void Collect(Ship ship)
        {
            // This replaces whatever weapon the ship held before.
            ship.Weapon = new RocketWeapon(ship);
        }
    }
}
