/*
 * A power-up whose pickup refills the touching ship: life to the common maximum, shield to the
 * maximum for its variation.
 */
using Microsoft.Xna.Framework.Content;

namespace DalvaVo
{
    /// <summary>
    /// Restores the ship's life and shield.
    /// </summary>
    public class HealthRestorePowerUp : PowerUp
    {
        public HealthRestorePowerUp()
            : base(World.PowerupIndex.HealthRestore)
        {
        }

        public static void LoadContent(ContentManager contentManager)
        {
            LoadContent(contentManager, World.PowerupIndex.HealthRestore);
        }

        protected override void Collect(Ship ship)
        {
            ship.Life = Ship.LifeMaximum;
            // Unlike life, the shield maximum is looked up per ship variation.
            ship.Shield = Ship.shieldMaximum[ship.Variation];
        }
    }
}
