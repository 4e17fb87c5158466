/*
 * When collected, this power-up arms the collecting ship with a DoubleLaserWeapon. Its content
 * loads and unloads under the DoubleLaser index passed to the base PowerUp.
 */
using Microsoft.Xna.Framework.Content;

namespace DalvaVo
{
    /// <summary>
    /// Arms the ship with two parallel lasers.
    /// </summary>
    public class DoubleLaserPowerUp : PowerUp
    {
        public DoubleLaserPowerUp()
            : base(World.PowerupIndex.DoubleLaser)
        {
        }

        public static void LoadContent(ContentManager contentManager)
        {
            LoadContent(contentManager, World.PowerupIndex.DoubleLaser);
        }

        public static void UnloadContent()
        {
            UnloadContent(World.PowerupIndex.DoubleLaser);
        }

        protected override void Collect(Ship ship)
        {
            // Whatever weapon the ship held before is replaced.
            ship.Weapon = new DoubleLaserWeapon(ship);
        }
    }
}
