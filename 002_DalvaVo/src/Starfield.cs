using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DalvaVo
{
    /// <summary>
    /// A field of stars in layers of depth, drawn over the viewport: nearer stars move further
    /// when the eye position moves, and stars that leave one edge come back at the other.
    /// </summary>
    public class Starfield : IDisposable
    {
        #region Fields

        private const int numberOfStars = 256;
        private const int numberOfLayers = 8;
        private const float maximumDepth = 0.5f;

        private readonly Vector2[] stars = new Vector2[numberOfStars];
        private readonly float[] depths = new float[numberOfStars];
        private readonly Color[] colors = new Color[numberOfStars];

        private Vector2 position;
        private GraphicsDevice graphicsDevice;
        private ContentManager contentManager;
        private SpriteBatch spriteBatch;
        private Texture2D starTexture;

        #endregion

        /// <summary>
        /// Scatters the stars over the viewport, seen from the given eye position.
        /// </summary>
        public Starfield(Vector2 position, GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
            if (graphicsDevice == null)
                throw new ArgumentNullException("graphicsDevice");
            if (contentManager == null)
                throw new ArgumentNullException("contentManager");

            this.position = position;
            this.graphicsDevice = graphicsDevice;
            this.contentManager = contentManager;

            Random random = new Random();
            Viewport viewport = graphicsDevice.Viewport;
            for (int i = 0; i < numberOfStars; i++)
            {
                // Layer 0 is the farthest and dimmest.
                int layer = i % numberOfLayers;
                stars[i] = new Vector2(random.Next(viewport.Width), random.Next(viewport.Height));
                depths[i] = maximumDepth * (layer + 1) / numberOfLayers;
                colors[i] = Color.White * ((layer + 1f) / numberOfLayers);
            }
        }

        public void LoadContent()
        {
            starTexture = contentManager.Load<Texture2D>("Textures/Star");
            spriteBatch = new SpriteBatch(graphicsDevice);
        }

        public void UnloadContent()
        {
            starTexture = null;
            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }
        }

        /// <summary>
        /// Moves the eye to the given position and draws the stars.
        /// </summary>
        public void Draw(Vector2 position)
        {
            Vector2 movement = position - this.position;
            this.position = position;

            if (spriteBatch == null || starTexture == null)
                return;

            Viewport viewport = graphicsDevice.Viewport;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            for (int i = 0; i < numberOfStars; i++)
            {
                stars[i] -= movement * depths[i];
                stars[i].X = Wrap(stars[i].X, viewport.Width);
                stars[i].Y = Wrap(stars[i].Y, viewport.Height);
                // Nearer stars are drawn larger, one to three pixels across.
                int size = 1 + (i % numberOfLayers) / 3;
                spriteBatch.Draw(starTexture, new Rectangle((int)stars[i].X, (int)stars[i].Y, size, size), colors[i]);
            }
            spriteBatch.End();
        }

        private static float Wrap(float value, int size)
        {
            value %= size;
            return value < 0 ? value + size : value;
        }

        public void Dispose()
        {
            UnloadContent();
        }
    }
}
