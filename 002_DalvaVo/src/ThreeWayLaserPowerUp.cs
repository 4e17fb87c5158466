using Microsoft.Xna.Framework.Content;

namespace DalvaVo
{
    /// <summary>
    /// Arms the ship with a laser that fires back and two ways forward.
    /// </summary>
    public class ThreeWayLaserPowerUp : PowerUp
    {
        public ThreeWayLaserPowerUp()
            : base(World.PowerupIndex.ThreeWayLaser)
        {
        }

        public static void LoadContent(ContentManager contentManager)
        {
            LoadContent(contentManager, World.PowerupIndex.ThreeWayLaser);
        }

        public static void UnloadContent()
        {
            UnloadContent(World.PowerupIndex.ThreeWayLaser);
        }

        protected override void Collect(Ship ship)
        {
            ship.Weapon = new ThreeWayLaserWeapon(ship);
        }
    }
}
