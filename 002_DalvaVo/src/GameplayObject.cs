using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury;

namespace DalvaVo
{
    /// <summary>
    /// Anything in the arena that moves and collides. Initialize puts it into the
    /// CollisionManager, which moves it by its velocity; Die takes it out again.
    /// </summary>
    public abstract class GameplayObject
    {
        #region Fields

        protected bool active = false;
        protected Vector2 position = Vector2.Zero;
        protected Vector2 velocity = Vector2.Zero;
        protected float rotation = 0f;
        protected float radius = 1f;
        protected float mass = 1f;

        public bool Active
        {
            get { return active; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector2 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public float Radius
        {
            get { return radius; }
            set { radius = value; }
        }

        public float Mass
        {
            get { return mass; }
        }

        #endregion

        #region Initialization

        public virtual void Initialize()
        {
            if (active == false)
            {
                active = true;
                CollisionManager.Collection.Add(this);
            }
        }

        #endregion

        #region Updating

        public virtual void Update(float elapsedTime)
        {
        }

        #endregion

        #region Drawing

        public virtual void Draw(float elapsedTime, SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// Draws the sprite centered on the object, turned by its rotation, as wide as the object.
        /// </summary>
        protected void Draw(float elapsedTime, SpriteBatch spriteBatch, Texture2D sprite, Rectangle? sourceRectangle, Color color)
        {
            DrawFixedRotationScaled(elapsedTime, spriteBatch, sprite, sourceRectangle, rotation, 1f, color);
        }

        /// <summary>
        /// Draws the sprite centered on the object with the given rotation, scale times as wide as
        /// the object.
        /// </summary>
        protected void DrawFixedRotationScaled(float elapsedTime, SpriteBatch spriteBatch, Texture2D sprite, Rectangle? sourceRectangle, float fixedRotation, float scale, Color color)
        {
            if (spriteBatch == null)
            {
                throw new ArgumentNullException("spriteBatch");
            }
            if (sprite == null)
            {
                return;
            }
            int width = sourceRectangle.HasValue ? sourceRectangle.Value.Width : sprite.Width;
            int height = sourceRectangle.HasValue ? sourceRectangle.Value.Height : sprite.Height;
            spriteBatch.Draw(sprite, position, sourceRectangle, color, fixedRotation,
                new Vector2(width / 2f, height / 2f), scale * 2f * radius / width, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Triggers the next free effect of a pool of WorldRules at the object, when it is on
        /// screen and the pool has one left this frame.
        /// </summary>
        protected void TriggerPooledEffect(ParticleEffect[] pool, ref int firedThisFrame)
        {
            if (WorldRules.IsOnScreen(Position) && firedThisFrame < pool.Length)
            {
                pool[firedThisFrame].Trigger(Position);
                firedThisFrame++;
            }
        }

        #endregion

        #region Interaction

        /// <summary>
        /// Called by the CollisionManager when this object overlaps the target. Returns whether
        /// the two should bounce off each other.
        /// </summary>
        public virtual bool Touch(GameplayObject target)
        {
            return true;
        }

        /// <summary>
        /// Takes the object out of the arena. The source is what killed it; cleanupOnly is set
        /// when it is only being cleared away, so no game event follows.
        /// </summary>
        public virtual void Die(GameplayObject source, bool cleanupOnly)
        {
            if (active == true)
            {
                active = false;
                CollisionManager.Collection.QueuePendingRemoval(this);
            }
        }

        #endregion
    }
}
