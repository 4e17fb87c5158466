/*
 * Exercises ships, weapons, power-ups, mines, barriers, spawn points, player packets and collision
 * math without a World, by calling Ship.Update and CollisionManager.Update directly. Before every
 * test, the constructor empties CollisionManager's static object list, barriers and free space, so
 * objects made by one test never meet another test's. Touch lays a power-up on a ship, initializes
 * it and runs CollisionManager.Update with zero time, so that only the overlap acts. Tests that
 * need barriers or free space add their own rectangles.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using DalvaVo;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The arena's objects as World drives them: each frame the ships update, then the
    /// CollisionManager moves everything and lets what meets touch. Everything stays far from the
    /// screen, so no particle effect is triggered.
    /// </summary>
    [Collection("Game")]
    public class GameplayTests
    {
        const float frame = 1f / 60f;
        static readonly Vector2 offScreen = new Vector2(5000, 5000);

        readonly Game game;

        public GameplayTests(GameFixture fixture)
        {
            game = fixture.Game;
            // These lists are static and xUnit builds a new instance for each test, so every test
            // starts from empty lists.
            CollisionManager.Collection.Clear();
            CollisionManager.Barriers.Clear();
            CollisionManager.FreeSpaceRectangles.Clear();
            Ship.LoadContent(fixture.Game.Content);
        }

        static Ship NewShip(Vector2 position)
        {
            Ship ship = new Ship();
            ship.Position = position;
            ship.Initialize();
            return ship;
        }

        [Fact]
        public void LasersThatReachAShipWearDownItsShieldThenItsLifeAndTheKillScoresForTheShooter()
        {
            Ship shooter = NewShip(offScreen);
            Ship target = NewShip(offScreen + new Vector2(200, 0));
            shooter.BaubleCount = 6;
            // The second vector points along +X, at the target 200 pixels to the right, and every
            // button is off.
            shooter.ShipInput = new ShipInput(Vector2.Zero, Vector2.UnitX, false, false, false, false, false, false);

            bool firstHitSeen = false;
            // At most 600 frames, ten seconds at 60 a second; the loop stops as soon as the target
            // dies.
            for (int i = 0; i < 600 && target.Active; i++)
            {
                shooter.Update(frame);
                target.Update(frame);
                CollisionManager.Update(frame);
                // The first hit lowers the shield, leaves Life at 25 and records the shooter.
                if (!firstHitSeen && target.Shield < Ship.shieldMaximum[0])
                {
                    firstHitSeen = true;
                    Assert.Equal(25, target.Life);
                    Assert.Same(shooter, target.LastDamagedBy);
                }
                // As World does for a bot ship
                if (target.Life < 0)
                    target.Die(target.LastDamagedBy, false);
            }

            Assert.True(firstHitSeen);
            Assert.False(target.Active);
            Assert.Equal(1, shooter.Score);
            Assert.Equal(1, target.Deaths);
            // The kill leaves the target's RespawnTimer at 5.
            Assert.Equal(5, target.RespawnTimer);
        }

        [Fact]
        public void LasersOnScreenTrailNoMoreEffectsAFrameThanThePoolHolds()
        {
            // The effects pool is static and is loaded only while its first slot is still empty.
            if (WorldRules.LaserVFX[0] == null)
                WorldRules.LoadContent4LaserVFX(game.Content);
            LaserProjectile.LoadContent(game.Content);
            // Placed relative to World.LocalScreenPosition, so the lasers count as on screen.
            Ship ship = NewShip(World.LocalScreenPosition + new Vector2(640, 360));
            SpriteBatch batch = new SpriteBatch(game.GraphicsDevice);
            // The counter is reset so that only this frame's lasers count.
            WorldRules.LaserVFXFiredThisFrame = 0;

            batch.Begin();
            // i runs up to Length inclusive, one laser more than the pool holds, yet the count
            // must stop at Length.
            for (int i = 0; i <= WorldRules.LaserVFX.Length; i++)
                new LaserProjectile(ship, Vector2.UnitX).Draw(frame, batch);
            batch.End();

            Assert.Equal(WorldRules.LaserVFX.Length, WorldRules.LaserVFXFiredThisFrame);
        }

        [Fact]
        public void BarriersStopShipsBounceBaublesAndEndProjectiles()
        {
            // The wall runs from x 5100 to 5132 and y 4800 to 5200. The ship at y 5000, the bauble
            // at 5100 and the mine at 4900 all head into it.
            Rectangle wall = new Rectangle(5100, 4800, 32, 400);
            CollisionManager.Barriers.Add(wall);
            Ship ship = NewShip(offScreen);
            ship.Velocity = new Vector2(300, 0);
            Bauble bauble = new Bauble(20);
            bauble.Initialize();
            bauble.Position = offScreen + new Vector2(0, 100);
            bauble.Velocity = new Vector2(300, 0);
            MineProjectile mine = new MineProjectile(ship, Vector2.UnitX);
            mine.Initialize();
            mine.Position = offScreen + new Vector2(0, -100);
            mine.Velocity = new Vector2(300, 0);

            // Thirty frames at 300 pixels a second is 150 pixels, enough to carry each object from
            // x 5000 past the wall's left side at 5100.
            for (int i = 0; i < 30; i++)
                CollisionManager.Update(frame);

            // The ship stops at the wall with no X speed, the bauble is kept out with its X speed
            // reversed, and the mine is ended.
            Assert.True(ship.Position.X + ship.Radius <= wall.Left);
            Assert.Equal(0, ship.Velocity.X);
            Assert.True(bauble.Position.X + bauble.Radius <= wall.Left);
            Assert.Equal(-300, bauble.Velocity.X);
            Assert.False(mine.Active);
        }

        [Fact]
        public void AMineLetsABaublePassAndGoesOffUnderAShip()
        {
            Ship layer = NewShip(offScreen);
            MineProjectile mine = new MineProjectile(layer, Vector2.UnitX);
            mine.Initialize();
            // The mine sits 300 pixels right of the ship that laid it.
            mine.Position = offScreen + new Vector2(300, 0);
            Bauble bauble = new Bauble(20);
            bauble.Initialize();
            bauble.Position = offScreen + new Vector2(300, -60);
            // The bauble starts 60 above the mine and falls 150 pixels in 30 frames, so it crosses
            // the mine, which stays active.
            bauble.Velocity = new Vector2(0, 300);
            for (int i = 0; i < 30; i++)
                CollisionManager.Update(frame);
            Assert.True(mine.Active);

            // The target starts 60 below the mine and climbs 5 pixels a frame, so it reaches the
            // mine well within 30 frames.
            Ship target = NewShip(offScreen + new Vector2(300, 60));
            target.Velocity = new Vector2(0, -300);
            for (int i = 0; i < 30 && mine.Active; i++)
                CollisionManager.Update(frame);
            Assert.False(mine.Active);
            // The blast takes from the target's shield.
            Assert.True(target.Shield < Ship.shieldMaximum[0]);
        }

        [Fact]
        public void SpawnPointsKeepClearOfBarriersAndObjects()
        {
            // A 400 by 200 free area whose top 40 pixels are wall, with a bauble inside it at
            // (100,120).
            CollisionManager.FreeSpaceRectangles.Add(new Rectangle(0, 0, 400, 200));
            Rectangle wall = new Rectangle(0, 0, 400, 40);
            CollisionManager.Barriers.Add(wall);
            Bauble bauble = new Bauble(34);
            bauble.Initialize();
            bauble.Position = new Vector2(100, 120);

            // Each of the 100 points must keep its 30-pixel radius below the wall, so y is at
            // least 70, and must stay clear of the bauble's radius.
            for (int i = 0; i < 100; i++)
            {
                Vector2 point = CollisionManager.FindSpawnPoint(null, 30);
                Assert.True(point.Y - 30 >= wall.Bottom);
                Assert.True(Vector2.Distance(point, bauble.Position) >= 30 + bauble.Radius);
            }
        }

        [Theory]
        [InlineData(typeof(LaserWeapon), typeof(LaserProjectile), 1, .01f)]
        [InlineData(typeof(DoubleLaserWeapon), typeof(LaserProjectile), 2, .01f)]
        [InlineData(typeof(TripleLaserWeapon), typeof(LaserProjectile), 3, .01f)]
        [InlineData(typeof(TwoWayLaserWeapon), typeof(LaserProjectile), 2, .01f)]
        [InlineData(typeof(ThreeWayLaserWeapon), typeof(LaserProjectile), 3, .01f)]
        [InlineData(typeof(TurboBoostWeapon), typeof(LaserProjectile), 1, .01f)]
        [InlineData(typeof(GhostWeapon), typeof(LaserProjectile), 1, .01f)]
        [InlineData(typeof(RocketWeapon), typeof(RocketProjectile), 1, .02f)]
        [InlineData(typeof(MineWeapon), typeof(MineProjectile), 1, .05f)]
        [InlineData(typeof(SuperMineWeapon), typeof(SuperMineProjectile), 1, .05f)]
        public void EachWeaponFiresItsProjectilesOncePerDelayAndPaysForEach(Type weaponType, Type projectileType, int count, float depletion)
        {
            Ship ship = NewShip(offScreen);
            ship.BaubleCount = 2;
            Weapon weapon = (Weapon)Activator.CreateInstance(weaponType, ship);

            // Two Fire calls back to back, but only the first fires because the second falls
            // within the delay. Each projectile costs three times the row's depletion: a triple
            // laser leaves 2 - 0.01 × 3 × 3 = 1.91, and a mine leaves 2 - 0.05 × 3 = 1.85.
            weapon.Fire(Vector2.UnitX);
            weapon.Fire(Vector2.UnitX);

            Assert.Equal(count, ship.Projectiles.Count);
            Assert.All(ship.Projectiles, projectile => Assert.IsType(projectileType, projectile));
            // Compared to four decimal places, since the float arithmetic is not exact.
            Assert.Equal(2 - depletion * 3 * count, ship.BaubleCount, 4);
        }

        [Theory]
        [InlineData(typeof(DoubleLaserPowerUp), typeof(DoubleLaserWeapon), Weapon.WeaponID.DoubleLaser)]
        [InlineData(typeof(TripleLaserPowerUp), typeof(TripleLaserWeapon), Weapon.WeaponID.TripleLaser)]
        [InlineData(typeof(TwoWayLaserPowerUp), typeof(TwoWayLaserWeapon), Weapon.WeaponID.TwoWayLaser)]
        [InlineData(typeof(ThreeWayLaserPowerUp), typeof(ThreeWayLaserWeapon), Weapon.WeaponID.ThreeWayLaser)]
        [InlineData(typeof(RocketPowerUp), typeof(RocketWeapon), Weapon.WeaponID.Rocket)]
        [InlineData(typeof(GhostPowerUp), typeof(GhostWeapon), Weapon.WeaponID.Ghost)]
        [InlineData(typeof(TurboBoostPowerUp), typeof(TurboBoostWeapon), Weapon.WeaponID.TurboBoost)]
        public void AWeaponPowerUpArmsTheShipThatTouchesIt(Type powerUpType, Type weaponType, Weapon.WeaponID weaponID)
        {
            Ship ship = NewShip(offScreen);
            // Being picked up leaves the power-up inactive.
            PowerUp powerUp = Touch(ship, (PowerUp)Activator.CreateInstance(powerUpType));

            Assert.False(powerUp.Active);
            Assert.IsType(weaponType, ship.Weapon);
            // WeaponIndex holds the WeaponID value as an int.
            Assert.Equal((int)weaponID, ship.WeaponIndex);
        }

        [Fact]
        public void PickUpsRestoreTheShipAndAddToItsBaubles()
        {
            Ship ship = NewShip(offScreen);
            // With Life at 5 and no shield, the health pick-up restores both to their maxima.
            ship.Life = 5;
            ship.Shield = 0;
            Touch(ship, new HealthRestorePowerUp());
            Assert.Equal(Ship.LifeMaximum, ship.Life);
            Assert.Equal(Ship.shieldMaximum[0], ship.Shield);

            ship.BaubleCount = 2;
            Touch(ship, new X2PowerUp());
            Assert.Equal(4, ship.BaubleCount);
            // A second doubling, from 4, is held at MaximumBaubleCount.
            Touch(ship, new X2PowerUp());
            Assert.Equal(Ship.MaximumBaubleCount, ship.BaubleCount);

            ship.BaubleCount = 0;
            Touch(ship, new MaxEnergyPowerUp());
            Assert.Equal(Ship.MaximumBaubleCount, ship.BaubleCount);

            // A bauble is collected and floats on from elsewhere
            ship.BaubleCount = 0;
            // Free space near the origin, far from the ship at (5000,5000), gives the collected
            // bauble a place to float on from.
            CollisionManager.FreeSpaceRectangles.Add(new Rectangle(0, 0, 400, 400));
            Bauble bauble = new Bauble(20);
            bauble.Initialize();
            bauble.Position = ship.Position;
            // With zero time nothing moves; the overlap alone collects the bauble, which stays
            // active and ends beyond touching distance.
            CollisionManager.Update(0);
            Assert.Equal(1, ship.BaubleCount);
            Assert.True(bauble.Active);
            Assert.True(Vector2.Distance(ship.Position, bauble.Position) > ship.Radius + bauble.Radius);

            // Turbo boost flies faster than a plain laser ship
            Ship boosted = NewShip(offScreen + new Vector2(0, 200));
            Touch(boosted, new TurboBoostPowerUp());
            // Both ships get the same first vector along +X for 120 frames, two seconds, and the
            // boosted one must end over 1.4 times as fast.
            ship.ShipInput = boosted.ShipInput = new ShipInput(Vector2.UnitX, Vector2.Zero, false, false, false, false, false, false);
            for (int i = 0; i < 120; i++)
            {
                ship.Update(frame);
                boosted.Update(frame);
            }
            Assert.True(boosted.Velocity.Length() > ship.Velocity.Length() * 1.4f);
        }

        /// <summary>
        /// Setting the power-up on the ship and updating with zero time makes the two touch without
        /// anything moving.
        /// </summary>
        static PowerUp Touch(Ship ship, PowerUp powerUp)
        {
            powerUp.Position = ship.Position;
            powerUp.Initialize();
            CollisionManager.Update(0);
            return powerUp;
        }

        [Fact]
        public void PlayerDataSurvivesAPacketRoundTrip()
        {
            Guide.ShowSignIn(1, false);
            // One gamer in a local session of up to two, with no private slots.
            using (NetworkSession session = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.Local,
                new[] { Gamer.SignedInGamers[PlayerIndex.One] }, 2, 0, null, null, null)))
            {
                PlayerData sent = new PlayerData();
                sent.ShipColor = 5;
                sent.ShipVariation = 3;
                PacketWriter writer = new PacketWriter();
                sent.Serialize(writer);
                // session.Update delivers the packet, so the same local gamer can read it back
                // with ReceiveData.
                session.LocalGamers[0].SendData(writer, SendDataOptions.Reliable);
                session.Update();

                PacketReader reader = new PacketReader();
                NetworkGamer sender;
                session.LocalGamers[0].ReceiveData(reader, out sender);
                PlayerData received = new PlayerData();
                received.Deserialize(reader);

                Assert.Equal(5, received.ShipColor);
                Assert.Equal(3, received.ShipVariation);
                // Deserialize also sets up the PlayerData's Ship: colour 5 is looked up in
                // Ship.ShipColors, and the variation carries over.
                Assert.Equal(Ship.ShipColors[5], received.Ship.Color);
                Assert.Equal(3, received.Ship.Variation);
            }
        }

        /// <summary>
        /// A circle at (50,0) of radius 20. Point is the spot on the line nearest the centre, not
        /// where the line enters. The line y = 10 gives (50,10) though it crosses the edge near x
        /// 32.7, and x = 35 gives (35,0). At y = 30 the line is 10 past the radius.
        /// </summary>
        [Theory]
        [InlineData(0, 10, 100, 10, true, 50, 10)]
        [InlineData(35, -50, 35, 50, true, 35, 0)]
        [InlineData(0, 30, 100, 30, false, 0, 0)]
        [InlineData(50, 0, 200, 0, false, 0, 0)] // from the circle's own center, as a line of sight
        public void LinesHitCirclesWithinTheirRadius(float x1, float y1, float x2, float y2, bool hit, float pointX, float pointY)
        {
            CollisionMath.CircleLineCollisionResult result = new CollisionMath.CircleLineCollisionResult();
            Assert.Equal(hit, CollisionMath.CircleLineCollide(new Vector2(50, 0), 20, new Vector2(x1, y1), new Vector2(x2, y2), ref result));
            if (hit)
                Assert.Equal(new Vector2(pointX, pointY), result.Point);
        }

        /// <summary>
        /// The rectangle spans (100,0) to (150,100). A line along y = 50 enters the left side at
        /// (100,50). A line wholly inside reports its start, (120,60). One ending at x 99 stays
        /// left of the rectangle, and y = 200 passes below it.
        /// </summary>
        [Theory]
        [InlineData(0, 50, 200, 50, true, 100, 50)]
        [InlineData(120, 60, 130, 70, true, 120, 60)]
        [InlineData(0, 0, 99, 200, false, 0, 0)]
        [InlineData(0, 200, 200, 200, false, 0, 0)]
        public void LinesHitRectanglesWhereTheyEnter(float x1, float y1, float x2, float y2, bool hit, float pointX, float pointY)
        {
            CollisionMath.CircleLineCollisionResult result = new CollisionMath.CircleLineCollisionResult();
            Assert.Equal(hit, CollisionMath.RectangleLineCollide(new Rectangle(100, 0, 50, 100), new Vector2(x1, y1), new Vector2(x2, y2), ref result));
            if (hit)
                Assert.Equal(new Vector2(pointX, pointY), result.Point);
        }
    }
}
