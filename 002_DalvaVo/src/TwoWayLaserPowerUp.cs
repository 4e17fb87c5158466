/*
 * Replaces the collecting ship's weapon with a new TwoWayLaserWeapon; the static loaders key
 * PowerUp's load and unload by the TwoWayLaser index.
 */
using Microsoft.Xna.Framework.Content;

namespace DalvaVo
{
    /// <summary>
    /// Arms the ship with a laser that fires forward and back.
    /// </summary>
    public class TwoWayLaserPowerUp : PowerUp
    {
        public TwoWayLaserPowerUp()
            : base(World.PowerupIndex.TwoWayLaser)
        {
        }

        public static void LoadContent(ContentManager contentManager)
        {
            LoadContent(contentManager, World.PowerupIndex.TwoWayLaser);
        }

        public static void UnloadContent()
        {
            UnloadContent(World.PowerupIndex.TwoWayLaser);
        }

        protected override void Collect(Ship ship)
        {
            // Collecting this again still builds a fresh weapon, whose reload countdown starts at
            // zero.
            ship.Weapon = new TwoWayLaserWeapon(ship);
        }
    }
}
