/*
 * Exercises the bots, path planning and mission rules on the DeathLoop arena. NewArena builds a
 * local one-gamer session and the world, loads the world's graphics step by step, starts the game
 * and generates the world. Tests then run world.Update, session.Update and world.Update again,
 * because the world is Initialized only once the session has delivered what generation sent. The
 * session field holds the session so that Dispose can close it. WorldRules and World.localShips
 * are static and shared by every test, so each test sets what it reads or restores what it swaps.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using DalvaVo;
using Xunit;

namespace Tests
{
    [Collection("Game")]
    public class AITests : IDisposable
    {
        readonly Game game;
        NetworkSession session;

        /// <summary>
        /// The fixture's game is shared by every test in the Game collection, so graphics and
        /// content are loaded only once.
        /// </summary>
        public AITests(GameFixture fixture)
        {
            game = fixture.Game;
        }

        /// <summary>
        /// Only tests that called NewArena have a session to close.
        /// </summary>
        public void Dispose()
        {
            if (session != null)
                session.Dispose();
        }

        /// <summary>
        /// The DeathLoop arena on a local session of one gamer, as the main menu's single player
        /// entry and its lobby build it, started and generated; the WorldSetup packet is not yet
        /// read back.
        /// </summary>
        World NewArena(int bots)
        {
            // WorldRules is static and outlives each test, so the arena sets the values it relies
            // on before building anything.
            WorldRules.MaxPlayers = 2;
            // Signs in one gamer, so that SignedInGamers[PlayerIndex.One] exists for the next
            // line.
            Guide.ShowSignIn(1, false);
            // BeginCreate and EndCreate back to back create the session synchronously; the 1 after
            // World.MaximumPlayers is the number of private slots.
            session = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.Local,
                new[] { SignedInGamer.SignedInGamers[PlayerIndex.One] }, World.MaximumPlayers, 1, null, null, null));
            // PlayerShip reads the gamer's ship back through this tag.
            session.AllGamers[0].Tag = new PlayerData();
            // With bots = 2, the first test finds two entries in world.botShips.
            WorldRules.totalBotShips = bots;
            World world = new World(game.GraphicsDevice, game.Content, session, "DeathLoop");
            // Each call passes the current loadProgress back in and must raise it, or the loop
            // never reaches 100.
            while (world.loadProgress < 100)
                world.loadGameplayGraphics(game.Content, world.loadProgress);
            session.StartGame();
            world.GenerateWorld();
            return world;
        }

        /// <summary>
        /// Moves the baubles, which GenerateWorld places at random, out of the way of the lines
        /// these tests draw.
        /// </summary>
        static void ParkBaubles(World world)
        {
            foreach (Bauble bauble in world.baubles)
                bauble.Position = new Vector2(100, 1200);
        }

        Ship PlayerShip()
        {
            return ((PlayerData)session.AllGamers[0].Tag).Ship;
        }

        [Fact]
        public void GenerateWorldAndItsPacketsInitialiseTheArena()
        {
            World world = NewArena(2);
            // Without session.Update the setup packet is not delivered, so an Update on its own
            // leaves the world uninitialised.
            world.Update(0.01f, false);
            Assert.False(world.Initialized);

            // Delivers the packet; the Update that follows reads it and sets the arena up.
            session.Update();
            world.Update(0.01f, false);

            Assert.True(world.Initialized);
            Ship ship = PlayerShip();
            Assert.True(ship.Active);
            // The ship's spawn point, truncated to whole pixels, must lie inside no barrier.
            Assert.DoesNotContain(CollisionManager.Barriers, barrier =>
                barrier.Contains((int)ship.Position.X, (int)ship.Position.Y));
            Assert.All(world.baubles, bauble => Assert.True(bauble.Active));
            Assert.Equal(2, world.botShips.Length);
            // The player's ship fills the first local slot.
            Assert.Same(ship, World.localShips[0]);
        }

        /// <summary>
        /// The rows check each bound. Three kills reach KillsRequired and win. Three deaths pass a
        /// maxDeaths of 2 and lose, while two do not. 180 seconds reach secondsAllowed and lose.
        /// </summary>
        [Theory]
        [InlineData(3, 0, 0, true, false)]
        [InlineData(2, 0, 0, false, false)]
        [InlineData(0, 3, 0, true, true)]
        [InlineData(0, 2, 0, false, false)]
        [InlineData(0, 0, 180, true, true)]
        public void AMissionIsWonAtTheKillsRequiredAndFailedPastMaxDeathsOrTime(
            int kills, int deaths, int seconds, bool over, bool lost)
        {
            WorldRules.KillsRequired = 3;
            WorldRules.maxDeaths = 2;
            WorldRules.secondsAllowed = 180;
            // With both indexes at 0 there is a single mission, yet a win still moves
            // currentMissionIndex on to 1, as the last assert expects.
            WorldRules.currentMissionIndex = 0;
            WorldRules.maxMissionIndex = 0;
            World world = NewArena(0);
            session.Update();
            world.Update(0.01f, false);

            PlayerShip().Score = kills;
            PlayerShip().Deaths = deaths;
            // Total and elapsed time are both the row's seconds, so the 180 row sits exactly at
            // secondsAllowed.
            world.updateTimer(new GameTime(TimeSpan.FromSeconds(seconds), TimeSpan.FromSeconds(seconds)));
            // There is one world update on each side of session.Update, so whatever the first
            // update sends is delivered and read by the second before the asserts.
            world.Update(0.01f, false);
            session.Update();
            world.Update(0.01f, false);

            Assert.Equal(over, world.GameWon);
            Assert.Equal(lost, world.GameLost);
            // A won mission opens the next one.
            Assert.Equal(over && !lost ? 1 : 0, WorldRules.currentMissionIndex);
        }

        [Fact]
        public void PathPlannerFindsAPathAcrossTheArenaAndNoneToAnUnlinkedNode()
        {
            World world = NewArena(0);
            // A node over the arena's top-left wall, linked to nothing.
            MeshNode unlinked = new MeshNode(new Polygon(new Vector2(0, 0), new Vector2(0, 32),
                new Vector2(32, 32), new Vector2(32, 0)), world.NavigationMesh.Meshes.Count);
            world.NavigationMesh.AddNode(unlinked);
            ParkBaubles(world);
            BotShip bot = new BotShip(world, 1, 1, 0);
            bot.Position = new Vector2(1000, 300);
            // The flag is static and may still be set by an earlier test, so it is cleared before
            // the planner is built.
            WorldRules.PlannedPathsAssigned = false;
            PathPlanner planner = new PathPlanner(bot, world);

            // From above the middle bar to below it: the path passes round the bar's end.
            Vector2 goal = new Vector2(1000, 550);
            planner.SetGoal(goal);
            Assert.True(planner.IsGoalDefined);
            // The first sub-goal is a waypoint rather than the goal, and the bot can see it in a
            // straight line from where it stands.
            Vector2 subGoal = planner.GetSubGoal();
            Assert.NotEqual(goal, subGoal);
            Assert.True(world.IsInLineOfSight(bot.Position, subGoal));

            // Following a path past its second node leaves the shared planned path whole.
            Vector2 farGoal = new Vector2(1000, 1000);
            planner.SetGoal(farGoal);
            // The path for each pair of start and goal nodes lives in the static PlannedPaths
            // table, indexed by the nodes' Index values.
            List<MeshNode> shared = WorldRules.PlannedPaths[
                world.NavigationMesh.FindEnclosingMeshNode(bot.Position).Index,
                world.NavigationMesh.FindEnclosingMeshNode(farGoal).Index];
            int nodes = shared.Count;
            // Points 0 and 2 are opposite corners of a node's rectangle, so their mean is its
            // centre. The bot is put in the second node and then the third, so the path needs at
            // least three nodes.
            for (int i = 1; i < 3; i++)
            {
                bot.Position = (shared[i].Polygon.Points[0] + shared[i].Polygon.Points[2]) / 2;
                planner.GetSubGoal();
            }
            // The planner advances along the path without removing nodes from the shared list.
            Assert.Equal(nodes, shared.Count);

            // (16,16) lies in the unlinked node, so no path exists and the goal stays undefined.
            planner.SetGoal(new Vector2(16, 16));
            Assert.False(planner.IsGoalDefined);
        }

        [Fact]
        public void ABotWithNoEnemyAboutKeepsStillThenMakesForAPowerUp()
        {
            World world = NewArena(1);
            session.Update();
            world.Update(0.01f, false);
            ParkBaubles(world);
            // The fallen player lies beside the bot.
            PlayerShip().Position = new Vector2(1050, 300);
            PlayerShip().Die(null, true);
            for (int i = 0; i < World.powerUps.Length; i++)
                World.powerUps[i] = null;
            BotShip bot = world.botShips[0];
            bot.Position = new Vector2(1000, 300);
            bot.Initialize();

            // With its only enemy dead and no power-ups, the bot's stick stays at zero.
            bot.CaptureInput(0.01f, Vector2.Zero);
            Assert.Equal(Vector2.Zero, bot.ShipInput.LeftStick);

            // The fallen player is moved far off. The power-up is 100 pixels straight above the
            // bot (smaller y), so it draws the stick almost fully to negative Y.
            PlayerShip().Position = new Vector2(1900, 1200);
            World.powerUps[0] = new DoubleLaserPowerUp();
            World.powerUps[0].Position = new Vector2(1000, 200);
            World.powerUps[0].Initialize();
            bot.CaptureInput(0.01f, Vector2.Zero);
            Assert.True(bot.ShipInput.LeftStick.Y < -0.9f);
        }

        [Fact]
        public void ABotTargetsTheNearestOtherShipNotItselfNorAnEmptySlot()
        {
            World world = NewArena(1);
            session.Update();
            world.Update(0.01f, false);
            ParkBaubles(world);
            BotShip bot = world.botShips[0];
            bot.Position = new Vector2(1000, 300);
            bot.Initialize();
            Ship near = PlayerShip();
            near.Position = new Vector2(1300, 300);
            Ship far = new Ship();
            far.Position = new Vector2(1600, 300);
            far.Initialize();
            Ship[] ships = World.localShips;
            // The slots hold nothing, the bot itself, a ship 600 pixels away and one 300 pixels
            // away. Each check must skip the first two and pick the nearer ship.
            World.localShips = new[] { null, bot, far, near };
            // localShips is static; the finally puts the real array back even when an assert
            // fails.
            try
            {
                AttackBehavior attack = new AttackBehavior(bot, world);
                Assert.True(attack.CheckForVisibleEnemy());
                Assert.Same(near, attack.VisibleEnemy);
                Assert.True(attack.CheckForNearestEnemy());
                Assert.Same(near, attack.NearestEnemy);
                Assert.True(attack.CheckForVisibleEnemy2());
                Assert.Same(near, attack.VisibleEnemy);
                Assert.True(attack.CheckForNearestEnemy2());
                Assert.Same(near, attack.NearestEnemy);

                // The bot's own steering passes over the empty slot too.
                bot.CaptureInput(0.01f, Vector2.Zero);
                Assert.True(Vector2.Dot(bot.ShipInput.LeftStick, near.Position - bot.Position) > 0);
            }
            finally
            {
                World.localShips = ships;
            }
        }

        /// <summary>
        /// (1300,300) is 300 pixels right of the bot in the open. (1000,550) lies below the middle
        /// bar, out of sight. The bot turns toward either target but fires only at the first.
        /// </summary>
        [Theory]
        [InlineData(1300, 300, true)]
        [InlineData(1000, 550, false)]
        public void ABotSteersTowardsItsTargetAndFiresWhenInLineOfSight(float x, float y, bool fires)
        {
            World world = NewArena(1);
            session.Update();
            world.Update(0.01f, false);
            ParkBaubles(world);
            Ship target = PlayerShip();
            target.Position = new Vector2(x, y);
            BotShip bot = world.botShips[0];
            bot.Position = new Vector2(1000, 300);
            bot.Initialize();

            bot.CaptureInput(0.01f, target.Position);

            Assert.True(Vector2.Dot(bot.ShipInput.LeftStick, target.Position - bot.Position) > 0);
            Assert.Equal(fires, world.IsInLineOfSight(bot, target));
            // A shot fired during this one CaptureInput leaves projectiles on the bot.
            Assert.Equal(fires, bot.Projectiles.Count > 0);
        }
    }
}
