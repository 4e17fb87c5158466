/*
 * On collection, gives the ship a new TurboBoostWeapon in place of its current one; the static
 * loaders pass the TurboBoost index to PowerUp's load and unload.
 */
using Microsoft.Xna.Framework.Content;

namespace DalvaVo
{
    /// <summary>
    /// Speeds the ship up and gives it a quick-firing laser.
    /// </summary>
    public class TurboBoostPowerUp : PowerUp
    {
        public TurboBoostPowerUp()
            : base(World.PowerupIndex.TurboBoost)
        {
        }

        public static void LoadContent(ContentManager contentManager)
        {
            LoadContent(contentManager, World.PowerupIndex.TurboBoost);
        }

        public static void UnloadContent()
        {
            UnloadContent(World.PowerupIndex.TurboBoost);
        }

        protected override void Collect(Ship ship)
        {
            // The old weapon and its reload countdown go with it, because the countdown is kept
            // per Weapon instance.
            ship.Weapon = new TurboBoostWeapon(ship);
        }
    }
}
