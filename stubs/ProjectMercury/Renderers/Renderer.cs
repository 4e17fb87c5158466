// Stands in for ProjectMercury's Renderer (a particle engine): with no particles to draw,
// rendering an effect draws nothing.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace ProjectMercury.Renderers
{
    public abstract class Renderer
    {
        public virtual void LoadContent(ContentManager content)
        {
        }

        public virtual void RenderEffect(ParticleEffect effect)
        {
        }

        public virtual void RenderEffect(ParticleEffect effect, ref Matrix transform)
        {
        }
    }
}
