/*
 * On collection, doubles the ship's bauble count but never lets it pass Ship.MaximumBaubleCount.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace DalvaVo
{
    /// <summary>
    /// Doubles the ship's baubles.
    /// </summary>
    public class X2PowerUp : PowerUp
    {
        public X2PowerUp()
            : base(World.PowerupIndex.X2)
        {
        }

        public static void LoadContent(ContentManager contentManager)
        {
            LoadContent(contentManager, World.PowerupIndex.X2);
        }

        protected override void Collect(Ship ship)
        {
            // If the maximum were 100, 30 would become 60, 70 would stop at 100, and 0 would stay
            // 0.
            ship.BaubleCount = Math.Min(ship.BaubleCount * 2, Ship.MaximumBaubleCount);
        }
    }
}
