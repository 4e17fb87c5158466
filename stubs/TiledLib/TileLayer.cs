// Stands in for TiledLib's TileLayer (a map library): one named layer of a Map.
using Microsoft.Xna.Framework.Content;

namespace TiledLib
{
    public class TileLayer
    {
        public string Name;
        public bool Visible;

        /// <summary>
        /// The layer's rows, top first, one character per tile (see Map.Tiles).
        /// </summary>
        public string Data;

        /// <summary>
        /// Tiles[x, y] is null where the layer has no tile. The Map fills it from Data.
        /// </summary>
        [ContentSerializerIgnore]
        public Tile[,] Tiles;

        [ContentSerializerIgnore]
        public int Width { get { return Tiles.GetLength(0); } }

        [ContentSerializerIgnore]
        public int Height { get { return Tiles.GetLength(1); } }
    }
}
