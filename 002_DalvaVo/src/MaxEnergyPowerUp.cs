/*
 * A power-up whose pickup sets the touching ship's bauble count straight to the maximum.
 */
using Microsoft.Xna.Framework.Content;

namespace DalvaVo
{
    /// <summary>
    /// Fills the ship up with baubles.
    /// </summary>
    public class MaxEnergyPowerUp : PowerUp
    {
        public MaxEnergyPowerUp()
            : base(World.PowerupIndex.MaxPower)
        {
        }

        public static void LoadContent(ContentManager contentManager)
        {
            LoadContent(contentManager, World.PowerupIndex.MaxPower);
        }

        protected override void Collect(Ship ship)
        {
            // This assigns rather than adds, so the count lands exactly on the maximum.
            ship.BaubleCount = Ship.MaximumBaubleCount;
        }
    }
}
