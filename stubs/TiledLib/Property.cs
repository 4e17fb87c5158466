// Stands in for TiledLib's Property (a map library): a named property of a Tile.
namespace TiledLib
{
    public class Property
    {
        public string Name;
    }
}
