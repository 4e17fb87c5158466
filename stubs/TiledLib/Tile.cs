// Stands in for TiledLib's Tile (a map library): one kind of tile of a Map.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TiledLib
{
    public class Tile
    {
        public List<Property> Properties = new List<Property>();

        /// <summary>
        /// The colour the Map draws the tile in.
        /// </summary>
        public Color Color;
    }
}
