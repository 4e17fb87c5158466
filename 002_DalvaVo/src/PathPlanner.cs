using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace DalvaVo
{
/// <summary>
    /// Implements the decision of WHERE to go, comprised by taking an specified/ random goal,
    /// feeding a path finder with it, and obtaining a floating goal based on the path finding.
    /// </summary>
    class PathPlanner
    {
        private World world;
        private Ship entity;
        /// <summary>
        /// Path finder instance.
        /// </summary>
        AStar pathFinder;

        /// <summary>
        /// Path winner (list of MeshNode)
        /// </summary>
        List<MeshNode> plannedPath;

        /// <summary>
        /// Status of the goal, whether it exists or not.
        /// </summary>
        public bool IsGoalDefined
        {
            get;
            private set;
        }

        /// <summary>
        /// The specified goal, assigned or random
        /// </summary>
        public Vector2 Goal
        {
            get;
            private set;
        }

        /// <summary>
        /// That one nearest to the entity in the planned path
        /// </summary>
        public Vector2 SubGoal
        {
            get;
            private set;
        }

        Random random = new Random();

        /// <summary>
        /// Instances the pathplanner.
        /// </summary>
        /// <param name="entity">The body that will be movedin the world, who will have
        /// this behavior attached. Must not be null</param>
        /// <param name="world">world of the game, containing the navigation mesh.</param>
        public PathPlanner(Ship entity, World world) 
        {
            if (entity == null)
                throw new ArgumentNullException("entity");
            if (world == null)
                throw new ArgumentNullException("world");
            this.world = world;
            this.entity = entity;

            // The blended cost is distance times obstacle density over two, so a segment with no
            // obstacles costs 0.
            IPathHeuristic euclidHeur = new EuclideanPathHeuristic(
                new ObstaclesDensityPathHeuristic(world),
                (a,b)=> a*b/2f

            );

            pathFinder = new AStar(euclidHeur);
            // The all-pairs path table is shared through WorldRules and filled once by the first
            // planner built; later planners reuse it.
            if (!WorldRules.PlannedPathsAssigned)
            {
                for (int i = 0; i < world.NavigationMesh.Meshes.Count; i++)
                {
                    for (int j = 0; j < world.NavigationMesh.Meshes.Count; j++)
                    {
                        // Node Index values are used as table coordinates, so they must fall
                        // within the PlannedPaths bounds.
                        WorldRules.PlannedPaths[world.NavigationMesh.Meshes[i].Index, world.NavigationMesh.Meshes[j].Index] = pathFinder.FindPath(world.NavigationMesh.Meshes[i], world.NavigationMesh.Meshes[j]);
                    }
                }
                WorldRules.PlannedPathsAssigned = true;
            }
        }

        /// <summary>
        /// Sets the goal and plans a path to it.
        /// </summary>
        /// <param name="goal"></param>
        public void SetGoal(Vector2 goal)
        {
            Goal = goal;
            IsGoalDefined = true;
            PlanPathToGoal();
        }
        public void SetRandomGoal(Vector2 currentPosition)
        {
            // Takes the first neighbor's first boundary, so this "random" goal depends only on the
            // current node.
            Goal = world.NavigationMesh.FindEnclosingMeshNode(currentPosition).Neighbors[0].Boundaries[0].MidPoint;
            IsGoalDefined = true;
            PlanPathToGoal();
        }
        public void SetRandomGoal2(int botShipUniqueID)
        {
            // The ID is used as an index into the mesh list and must be below the node count.
            Goal = world.NavigationMesh.Meshes[botShipUniqueID].Boundaries[0].MidPoint;
            IsGoalDefined = true;
            PlanPathToGoal();
        }

        /// <summary>
        /// Resets the current goal and planned path.
        /// </summary>
        public void CancelGoal()
        {
            IsGoalDefined = false;
            Goal = Vector2.Zero;
        }

        private void PlanPathToGoal()
        {
            // The goal may lie off the mesh and fall back to a rotating node; the ship itself must
            // be on the mesh.
            int goalMeshNode = world.NavigationMesh.FindEnclosingMeshNode2(Goal).Index;
            int entityMeshNode = world.NavigationMesh.FindEnclosingMeshNode(entity.Position).Index;

            if (goalMeshNode != entityMeshNode)
            {
                // A copy of the shared list, since GetSubGoal removes entries from it in place.
                plannedPath = WorldRules.PlannedPaths[entityMeshNode, goalMeshNode];
                if (plannedPath != null) plannedPath = new List<MeshNode>(plannedPath);
                if (plannedPath == null  )
                {
                    CancelGoal();
                }
            }
            else
            {
                plannedPath = null;
                SubGoal = Goal;
                // Moves the fallback goal node forward so the next off-mesh goal resolves to a
                // different node.
                WorldRules.RandomPathGoalIndex = (WorldRules.RandomPathGoalIndex + 1) % world.NavigationMesh.Meshes.Count;
            }
        }

        /// <summary>
        /// Returns the current subgoal. This vlue will not be ever null.
        /// </summary>
        public Vector2 GetSubGoal()
        {
            // no planning path
            if (plannedPath == null || plannedPath.Count == 0)
            {
                // With no path this returns the last SubGoal, which is Vector2.Zero until one has
                // been set.
                return SubGoal;
            }
                // line of sight between the entity and the goal is clear, just move
            else if(world.IsInLineOfSight(entity.Position, Goal))
            {
                SubGoal = Goal;
                plannedPath = null;
                return Goal;
            }
            else /*path planned, compute subgoal*/
            {
                // The ship has to be inside a mesh polygon here, or this throws.
                MeshNode entityMeshNode = world.NavigationMesh.FindEnclosingMeshNode(entity.Position);
                int indexOfEntityMeshNode = -1;
                for (int i = 0; i < plannedPath.Count; i++)
                {
                    if (plannedPath[i].Equals(entityMeshNode))
                    {
                        indexOfEntityMeshNode = i;
                        break;
                    }
                }

                if(indexOfEntityMeshNode ==-1)
                {// Not planning
                    // The ship left the path, so the path is planned again from its current node.
                    PlanPathToGoal();
                    
                    return SubGoal;
                }
                    // we arrived to the last node in the planned path, but not in the goal yet.
                    // this means the goal is near the currentposition, so just take it as subgoal.
                else if (indexOfEntityMeshNode == this.plannedPath.Count - 1)
                {
                    SubGoal = Goal;
                    this.plannedPath = null;
                    return SubGoal;
                }
                else // Set goal as the boundary between nextNode ad prevNode
                {
                    // Get the next node to the node to where entity is heading.
                    MeshNode nextToEntityMeshNode = plannedPath[indexOfEntityMeshNode + 1];

                    // get the boundary a.b in next, and get the midpoint off thought boundary as the newGoal
                    int indexOfEntityMeshNodeNeighbor = 0;
                    // Finds the shared edge by position, relying on Neighbors and Boundaries
                    // staying aligned; it defaults to 0 if no link exists.
                    for (int i = 0; i < nextToEntityMeshNode.Neighbors.Count; i++)
                    {
                        if (nextToEntityMeshNode.Neighbors[i].Equals(entityMeshNode))
                        {
                            indexOfEntityMeshNodeNeighbor = i;
                            break;
                        }
                    }

                    Vector2 newSubGoal = nextToEntityMeshNode.Boundaries[indexOfEntityMeshNodeNeighbor].MidPoint;

                    // remove nodes we already visisted; the entity's own node stays first
                    if (indexOfEntityMeshNode>0)
                        plannedPath.RemoveRange(0, indexOfEntityMeshNode);

                    SubGoal = newSubGoal;
                    return SubGoal;
                }
            }
        }
    }
}
