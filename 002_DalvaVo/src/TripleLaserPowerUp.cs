/*
 * Swaps a collecting ship's weapon for a new TripleLaserWeapon; the static loaders hand the
 * TripleLaser index to PowerUp's load and unload.
 */
using Microsoft.Xna.Framework.Content;

namespace DalvaVo
{
    /// <summary>
    /// Arms the ship with three forward lasers.
    /// </summary>
    public class TripleLaserPowerUp : PowerUp
    {
        public TripleLaserPowerUp()
            : base(World.PowerupIndex.TripleLaser)
        {
        }

        public static void LoadContent(ContentManager contentManager)
        {
            LoadContent(contentManager, World.PowerupIndex.TripleLaser);
        }

        public static void UnloadContent()
        {
            UnloadContent(World.PowerupIndex.TripleLaser);
        }

        protected override void Collect(Ship ship)
        {
            // A new Weapon starts with no reload pending, so this gun fires on its first Fire
            // call.
            ship.Weapon = new TripleLaserWeapon(ship);
        }
    }
}
