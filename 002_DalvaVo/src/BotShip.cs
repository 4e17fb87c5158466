using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace DalvaVo
{
  /// <summary>
  /// A Ship whose input is computed each frame by its path planner and its steering, armor and
  /// attack behaviors, rather than read from a controller.
  /// </summary>
  public class BotShip : Ship
  {
    /// <summary>
    /// Indexed by the unique index, so that index must be 0 to 19 or the constructor and
    /// CaptureInput throw IndexOutOfRangeException.
    /// </summary>
    string[] BotShipNames = new string[] { "SimDrone01","SimDrone02","SimDrone03","SimDrone04","SimDrone05","SimDrone06","SimDrone07",
      "SimDrone08","SimDrone09", "SimDrone10","SimDrone11","SimDrone12","SimDrone13","SimDrone14","SimDrone15","SimDrone16","SimDrone17",
      "SimDrone18","SimDrone19","SimDrone20"
    };

    // Artificial Intelligence state
    readonly PathPlanner pathPlanner;
    readonly SteeringBehavior steering;
    readonly ArmorBehavior armor;
    readonly AttackBehavior attack;

    /// <summary>
    /// botShipColor must be a valid index into Ship.ShipColors. The behaviors receive this ship
    /// before its properties below are set.
    /// </summary>
    public BotShip(World world, int botShipColor, int botShipType, int uniqueIndex)
    {
      pathPlanner = new PathPlanner(this, world);
      steering = new SteeringBehavior(this, world);
      armor = new ArmorBehavior(this);
      attack = new AttackBehavior(this, world);

      Color = Ship.ShipColors[botShipColor];
      IsArtificial = true;
      IsAttacking = true;
      Variation = botShipType;
      UniqueIndex = uniqueIndex;
      Spawnable = true;
      ShipString = BotShipNames[uniqueIndex];
    }

    /// <summary>
    /// Re-colours an existing bot and marks it not spawnable, leaving its name and unique index
    /// unchanged.
    /// </summary>
    public void SetProperties(int botShipColor, int botShipType)
    {
      Color = Ship.ShipColors[botShipColor];
      Variation = botShipType;
      Spawnable = false;
    }

    /// <summary>
    /// Captures the current artificial intelligence control input.
    /// Call this instead of Ship.CaptureInput when computing input
    /// to control this bot ship.
    /// </summary>
    /// <param name="elapsedTime">The amount of elapsed game time since the last update</param>
    /// <param name="LocalShipPosition">Position of the non-artificial, human-controlled ship</param>
    public void CaptureInput(float elapsedTime, Vector2 LocalShipPosition)
    {
      // Indicate that we're controlling this Ship 
      IsArtificial = true;
      // Can't forget to reset mine firing to false!
      shipInput.MineFired = false;

      //////////////////////////////////////////////////////////////////
      // Use ArmorBehavior and AttackBehavior to find a destination   // 
      //////////////////////////////////////////////////////////////////
      Vector2? goal = null;

      // find the nearest powerup
      if (armor.CheckForPowerUps())
      {
        // A power-up is the default destination; a nearby enemy below can still replace it.
        goal = armor.PowerUpLocation.Value;
      }

      // find the nearest enemy
      if (attack.CheckForNearestEnemy2())
      {
        //if ship is close to an enemy, then the enemy becomes the goal
        if (!goal.HasValue || attack.IsEnemyClose)
        {
          // The enemy wins only when no power-up was found or the enemy is close. Otherwise the
          // power-up stays the goal.
          goal = attack.NearestEnemy.Position;
        }
      }

      //////////////////////////////////////////////////////////////////
      // Compute control instructions using computed destination //
      //////////////////////////////////////////////////////////////////
      if (goal.HasValue)
      {
        // Use the path planner to make our way there
        pathPlanner.SetGoal(goal.Value);
      }
      else
      {
        // We have nothing better to do... so let's just toodle around
        pathPlanner.CancelGoal();
      }

      ////////////////////////////////////////////////////////
      // Use PathPlanner to compute subgoal / for moving around        //
      ////////////////////////////////////////////////////////
      if (pathPlanner.IsGoalDefined)
      {
        // The planner hands back an intermediate point on the way to the goal, and the ship seeks
        // that point rather than the goal itself.
        Vector2 subgoal = pathPlanner.GetSubGoal();

        // Apply most basic steering behavior, which is just "seek"
        Vector2 separation = subgoal-Position;
        separation.Normalize();
        // The normalised direction gives a full-deflection stick toward the subgoal whatever the
        // distance.
        shipInput.LeftStick = separation;
      } 
      else
      {
        
        // Toodle!
        pathPlanner.SetRandomGoal(Position);
      }

      ////////////////////////////////////////////////////
      // Use SteeringBehavior to avoid nearby boundaries such as objects //
      ////////////////////////////////////////////////////
      Vector2 boundaries = steering.AvoidObstacles2(shipInput.LeftStick);

      // apply a percentage of the steering adjustment
      shipInput.LeftStick += boundaries * 0.9f;
        
      
      ///////////////////////////////////////////
      // Use AttackBehavior to aim at any visible enemies         //
      ///////////////////////////////////////////
      if (attack.CheckForVisibleEnemy2())
      {
        // The right stick aims and fires. Zero is assigned whenever no enemy is visible, so the
        // ship stops firing.
        shipInput.RightStick = attack.AimAtVisibleEnemy;
      }
      else
        shipInput.RightStick = Vector2.Zero;

      ////////////////////////////////////////////////
      // Use ArmorBehavior to shoot mines behind ship         //
      ////////////////////////////////////////////////
      if (Shield < 25.0f)
      {
        // Below 25 shield the bot drops mines every frame. The flag was cleared at the top of this
        // method, so it stays set only while the shield is low.
        shipInput.MineFired = true;
      }

      // The name is reassigned every frame from the unique index.
      ShipString = BotShipNames[UniqueIndex];

      // Ship.Update runs after all input is written, so this frame's stick and mine values take
      // effect.
      base.Update(elapsedTime);

    }

    /// <summary>
    /// Draws our little artificial guy.
    /// </summary>
    /// <param name="elapsedTime">Time passed since the last call to Draw.</param>
    /// <param name="spriteBatch">SpriteBatch instance to perform drawing</param>
    public void Draw(float elapsedTime, SpriteBatch spriteBatch)
    {
      // Let Ship do its thang
      base.Draw(elapsedTime, spriteBatch);
    }

    /// <summary>
    /// Determines if the NetworkGamer in question has a unique color index within the current session.
    /// </summary>
    /// <param name="networkGamer">The NetworkGamer to check for unique color index.</param>
    /// <param name="networkSession">The NetworkSession in which to check for unique color index.</param>
    /// <returns>True if the NetworkGamer has a unique color index. False otherwise.</returns>
    public static bool HasUniqueColorIndex(NetworkGamer networkGamer, NetworkSession networkSession)
    {
      // Verify all of our parameters
      if (networkGamer == null)
      {
          throw new ArgumentNullException("networkGamer");
      }
      if (networkSession == null)
      {
          throw new ArgumentNullException("networkSession");
      }

      // Retrieve the player data for our network gamer
      PlayerData players = networkGamer.Tag as PlayerData;
      // The gamer's Tag must hold PlayerData. Other gamers without PlayerData are skipped in the
      // loop rather than rejected.
      if (players == null)
      {
          throw new ArgumentNullException("networkGamer.Tag as PlayerData");
      }

      // Loop through each gamer in all of the gamers session
      foreach (NetworkGamer currentGamer in networkSession.AllGamers)
      {
        // Check that we do not check against ourselves
        if (currentGamer == networkGamer)
        {
          // Without this skip the gamer would always match its own colour.
          continue;
        }

        // Retrieve this gamers player data
        PlayerData otherPlayer = currentGamer.Tag as PlayerData;

        // Check other gamer data not being null, as it is local gamer and also if the other player has the same 
        // color index as us
        if ((otherPlayer != null) && (otherPlayer.ShipColor == players.ShipColor))
        {
          // Same, return false for not having a unique color index
          return false;
        }
      }

      // We have a unique color index, return true
      return true;
    }

    /// <summary>
    /// Get the next color index no other player are using.
    /// </summary>
    /// <param name="currentColorIndex">The current color index to search after a next unique color index.</param>
    /// <param name="networkSession">The NetworkSession in which to check for unique color index.</param>
    /// <returns>A new color index.</returns>
    public static byte GetNextUniqueColorIndex(byte currentColorIndex, NetworkSession networkSession)
    {
      // Validate our values
      if ((currentColorIndex < 0) || (currentColorIndex >= Ship.ShipColors.Length))
      {
        throw new ArgumentOutOfRangeException("currentColorIndex");
      }
      if (networkSession == null)
      {
        throw new ArgumentNullException("networkSession");
      }

      // At most one colour per gamer; a session larger than the palette is rejected.
      if (networkSession.AllGamers.Count > Ship.ShipColors.Length)
      {
        throw new InvalidOperationException("There are more gamers than there are colors.");
      }

      // Every colour is taken, so no other colour can be free and the current one is kept.
      if (networkSession.AllGamers.Count == Ship.ShipColors.Length)
      {
        return currentColorIndex;
      }

      bool containsPlayers;
      byte nextColor = currentColorIndex;

      do
      {
        // Increment and wrap around if needed
        nextColor++;
        // Wraps past the last colour. For example, index Length-1 steps to 0.
        if (nextColor >= Ship.ShipColors.Length)
        {
          nextColor = 0;
        }

        // Reset for each candidate colour, because the flag from the previous candidate must not
        // carry over.
        containsPlayers = false;

        // All gamers are checked, including the caller, so the caller's own colour counts as
        // taken.
        foreach (NetworkGamer networkGamer in networkSession.AllGamers)
        {
          // Retrieve this gamers player data
          PlayerData players = networkGamer.Tag as PlayerData;

          // Check other gamer data not being null, as it is local gamer and also if the other player has the same 
          // color index as us
          if ((players != null) && (players.ShipColor == nextColor))
          {
            // Found player, do not use
            containsPlayers = true;
            break;
          }
        }

      // Use the next color if we found no gamer using the color and it is not the same as the color index
      // we started out with
      }
      while (containsPlayers && (nextColor != currentColorIndex));

      // The result is either a colour no gamer uses, or currentColorIndex after a full cycle with
      // none free.
      return nextColor;
    }

    /// <summary>
    /// Get the previous color index no other player are using.
    /// </summary>
    /// <param name="currentColorIndex">The current color index to search after a next unique color index.</param>
    /// <param name="networkSession">The NetworkSession in which to check for unique color index.</param>
    /// <returns>A new color index.</returns>
    public static byte GetPreviousUniqueColorIndex(byte currentColorIndex, NetworkSession networkSession)
    {
      // Validate our values
      if ((currentColorIndex < 0) || (currentColorIndex >= Ship.ShipColors.Length))
      {
        throw new ArgumentOutOfRangeException("currentColorIndex");
      }
      if (networkSession == null)
      {
        throw new ArgumentNullException("networkSession");
      }

      if (networkSession.AllGamers.Count > Ship.ShipColors.Length)
      {
        throw new InvalidOperationException("There are more gamers than there are colors.");
      }

      if (networkSession.AllGamers.Count == Ship.ShipColors.Length)
      {
        return currentColorIndex;
      }

      bool containsPlayers;
      byte previousColor = currentColorIndex;

      do
      {
        // Decrement and wrap around if needed
        if (previousColor == 0)
        {
          // Stepping back from 0 wraps to the last colour index.
          previousColor = (byte)(Ship.ShipColors.Length - 1);
        }
        else
        {
          previousColor--;
        }

        containsPlayers = false;

        foreach (NetworkGamer networkGamer in networkSession.AllGamers)
        {
          // Retrieve this gamers player data
          PlayerData players = networkGamer.Tag as PlayerData;

          // Check other gamer data not being null, as it is local gamer and also if the other player has the same 
          // color index as us
          if ((players != null) && (players.ShipColor == previousColor))
          {
            // Found player, do not use
            containsPlayers = true;
            break;
          }
        }

        // Use the previous color if we found no gamer using the color and it is not the same as the color index
        // we started out with
      }
      while (containsPlayers && (previousColor != currentColorIndex));

      // The result is either a colour no gamer uses, or currentColorIndex after a full cycle with
      // none free.
      return previousColor;
    }
  }
}
