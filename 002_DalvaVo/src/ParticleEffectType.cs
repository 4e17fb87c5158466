/*
 * Enumerates particle effect kinds: ship spawns, explosions, trails, engines, power-up pickups and
 * ship upgrades. Values are implicit and counted from 0 in declaration order, so ShipSpawn is 0
 * and LaserTrail is 22.
 */
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;

namespace DalvaVo
{
    public enum ParticleEffectType
    {
        ShipSpawn,
        ShipExplosion,
        RocketTrail,
        ShipEnginesBasic,
        ShipEnginesBoost,
        RocketExplosion,

        /// <summary>
        /// Blank lines only group members visually; numbering carries on, so PowerUpCollected is 6.
        /// </summary>
        PowerUpCollected,
        PowerUpCollectedDoubleLaser,
        PowerUpCollectedTripleLaser,
        PowerUpCollectedTwoWayLaser,
        PowerUpCollectedThreeWayLaser,
        PowerUpCollectedGhost,
        PowerUpCollectedRocket,
        PowerUpCollectedSpeedBoost,

        /// <summary>
        /// Inserting a member above here shifts every later value by one.
        /// </summary>
        ShipUpgradeParticlePoints,
        ShipUpgradeKiller,
        ShipUpgradeSuperMines,
        ShipUpgradeSuperShields,
        ShipUpgradeWeaponBoost,
        MineExplosion,
        SuperMineExplosion,
        LaserExplosion,
        LaserTrail
    }
}
