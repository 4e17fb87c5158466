using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DalvaVo
{
    /// <summary>
    /// A pick-up floating in the arena. The first ship to touch it takes it, and Collect gives
    /// that ship what the power-up is named after.
    /// </summary>
    public abstract class PowerUp : GameplayObject
    {
        const float rotationRadiansPerSecond = 1f;

        /// <summary>
        /// One texture per kind, named Textures/Powerups/ and the kind's World.PowerupIndex.
        /// </summary>
        static Texture2D[] textures = new Texture2D[Enum.GetValues(typeof(World.PowerupIndex)).Length];

        readonly World.PowerupIndex kind;

        protected PowerUp(World.PowerupIndex kind)
        {
            this.kind = kind;
            radius = 20;
            mass = 1;
        }

        protected static void LoadContent(ContentManager contentManager, World.PowerupIndex kind)
        {
            if (contentManager == null)
            {
                throw new ArgumentNullException("contentManager");
            }
            textures[(int)kind] = contentManager.Load<Texture2D>("Textures/Powerups/" + kind);
        }

        protected static void UnloadContent(World.PowerupIndex kind)
        {
            textures[(int)kind] = null;
        }

        public override void Update(float elapsedTime)
        {
            rotation += elapsedTime * rotationRadiansPerSecond;
            base.Update(elapsedTime);
        }

        public override void Draw(float elapsedTime, SpriteBatch spriteBatch)
        {
            base.Draw(elapsedTime, spriteBatch, textures[(int)kind], null, Color.White);
        }

        /// <summary>
        /// Only ships pick power-ups up, and nothing bounces off them.
        /// </summary>
        public override bool Touch(GameplayObject target)
        {
            Ship ship = target as Ship;
            if (active == true && ship != null)
            {
                Collect(ship);
                AudioManager.PlaySoundEffect("pickup", Position);
                TriggerPooledEffect(WorldRules.PowerUpVFX, ref WorldRules.PowerUpVFXFiredThisFrame);
                Die(ship, false);
            }
            return false;
        }

        protected abstract void Collect(Ship ship);
    }
}
