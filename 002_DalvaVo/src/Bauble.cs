/*
 * A drifting, spinning collectible. Initialize sets it moving in a random direction at 20 to 60
 * units per second, and Update turns it half a radian per second before the base update. Draw
 * layers the sphere and then the hanger texture of its Variation, from static arrays that
 * LoadContent fills for all instances. Touching a ship raises the ship's count, capped, and moves
 * the bauble to a fresh clear spot.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DalvaVo
{
    /// <summary>
    /// A drifting sphere. A ship that touches it adds it to its baubles, and the bauble floats
    /// on from a new place in the arena.
    /// </summary>
    public class Bauble : GameplayObject
    {
        /// <summary>
        /// The number of sphere colours.
        /// </summary>
        public const int Variations = 18;

        const float minimumSpeed = 20f;
        const float maximumSpeed = 60f;
        const float rotationRadiansPerSecond = .5f;

        /// <summary>
        /// Shared by every bauble: LoadContent must run before any Draw, and Variation must lie
        /// from 0 to 17 to index them.
        /// </summary>
        static Texture2D[] textures = new Texture2D[Variations];
        static Texture2D[] hangerTextures = new Texture2D[Variations];

        public int Variation { get; set; }

        public Bauble(float radius)
        {
            this.radius = radius;
            // Mass grows with the square of the radius: radius 20 gives mass 4, which weights how
            // CollisionManager's Bounce splits an impulse.
            mass = radius * radius / 100f;
        }

        public static void LoadContent(ContentManager contentManager)
        {
            if (contentManager == null)
            {
                throw new ArgumentNullException("contentManager");
            }
            for (int i = 0; i < Variations; i++)
            {
                textures[i] = contentManager.Load<Texture2D>("Textures/Spheres/Sphere" + i);
                hangerTextures[i] = contentManager.Load<Texture2D>("Textures/Spheres/hanger" + i);
            }
        }

        public static void UnloadContent()
        {
            for (int i = 0; i < Variations; i++)
            {
                textures[i] = null;
                hangerTextures[i] = null;
            }
        }

        /// <summary>
        /// Sets the bauble drifting in a random direction.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            float angle = (float)RandomMath.Random.NextDouble() * MathHelper.TwoPi;
            // Lerp with t in [0,1) gives a speed from 20 up to just under 60; t = 0.5 gives 40.
            float speed = MathHelper.Lerp(minimumSpeed, maximumSpeed, (float)RandomMath.Random.NextDouble());
            velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed;
        }

        public override void Update(float elapsedTime)
        {
            rotation += elapsedTime * rotationRadiansPerSecond;
            base.Update(elapsedTime);
        }

        public override void Draw(float elapsedTime, SpriteBatch spriteBatch)
        {
            base.Draw(elapsedTime, spriteBatch, textures[Variation], null, Color.White);
            // Drawn second, so the hanger lies over the sphere.
            base.Draw(elapsedTime, spriteBatch, hangerTextures[Variation], null, Color.White);
        }

        /// <summary>
        /// A ship collects the bauble; anything else bounces off it.
        /// </summary>
        public override bool Touch(GameplayObject target)
        {
            Ship ship = target as Ship;
            if (ship == null)
            {
                // Agrees to bounce; CollisionManager bounces only when the other object agrees
                // too.
                return true;
            }
            ship.BaubleCount = Math.Min(ship.BaubleCount + 1f, Ship.MaximumBaubleCount);
            AudioManager.PlaySoundEffect("pickup", Position);
            // The spot is searched with a radius 40% larger, so radius 20 keeps 28 clear of
            // barriers and active objects.
            Position = CollisionManager.FindSpawnPoint(this, radius * 1.4f);
            // Refusing the bounce keeps the ship from being pushed off the bauble it just
            // collected.
            return false;
        }
    }
}
