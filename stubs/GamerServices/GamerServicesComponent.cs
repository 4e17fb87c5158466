// Stand-in for XNA 4.0 Microsoft.Xna.Framework.GamerServices.GamerServicesComponent: the
// component a game adds to pump the gamer services; these stand-ins need no pumping.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
