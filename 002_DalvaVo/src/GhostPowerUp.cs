using Microsoft.Xna.Framework.Content;

namespace DalvaVo
{
    /// <summary>
    /// Makes the ship unseen by others until it fires.
    /// </summary>
    public class GhostPowerUp : PowerUp
    {
        public GhostPowerUp()
            : base(World.PowerupIndex.Ghost)
        {
        }

        public static void LoadContent(ContentManager contentManager)
        {
            LoadContent(contentManager, World.PowerupIndex.Ghost);
        }

        protected override void Collect(Ship ship)
        {
            ship.Weapon = new GhostWeapon(ship);
        }
    }
}
