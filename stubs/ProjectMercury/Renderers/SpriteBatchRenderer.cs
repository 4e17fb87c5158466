// Stands in for ProjectMercury's SpriteBatchRenderer (a particle engine): a Renderer given the
// game's graphics device service.
using Microsoft.Xna.Framework.Graphics;

namespace ProjectMercury.Renderers
{
    public class SpriteBatchRenderer : Renderer
    {
        public IGraphicsDeviceService GraphicsDeviceService { get; set; }
    }
}
