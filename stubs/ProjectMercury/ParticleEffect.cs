// Stands in for ProjectMercury's ParticleEffect (a particle engine): loaded from content (XML
// through XmlImporter) as an effect that makes no particles, so triggering and updating it do
// nothing.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace ProjectMercury
{
    public class ParticleEffect
    {
        public ParticleEffect DeepCopy()
        {
            return new ParticleEffect();
        }

        public void LoadContent(ContentManager content)
        {
        }

        public void Initialise()
        {
        }

        public void Trigger(Vector2 position)
        {
        }

        public void Trigger(Vector2 position, Color colour, float angle, float speed)
        {
        }

        public void Trigger(Vector2 position, Color colour, Vector2 velocity)
        {
        }

        public void Update(float deltaSeconds)
        {
        }
    }
}
