// Stands in for TiledLib's Map (a map library): a map loaded from content (XML through
// XmlImporter), whose tile layers are rows of characters, each naming one of the map's tiles.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TiledLib
{
    public class Map
    {
        /// <summary>
        /// Size in tiles, and the size of one tile in pixels.
        /// </summary>
        public int Width;
        public int Height;
        public int TileWidth;
        public int TileHeight;

        /// <summary>
        /// The map's kinds of tile: the digit '0' in a layer's rows stands for Tiles[0], and so on.
        /// </summary>
        public List<Tile> Tiles = new List<Tile>();
        public List<TileLayer> Layers = new List<TileLayer>();

        private bool layersBuilt;
        private Texture2D tileTexture;

        public TileLayer GetLayer(string name)
        {
            BuildLayers();
            return Layers.Find(layer => layer.Name == name);
        }

        /// <summary>
        /// Draws the tiles of the visible layers that fall in the area, given in map pixels, each as
        /// a square of its tile's colour.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Rectangle area)
        {
            BuildLayers();
            if (tileTexture == null)
            {
                tileTexture = new Texture2D(spriteBatch.GraphicsDevice, 1, 1);
                tileTexture.SetData(new[] { Color.White });
            }

            int left = Math.Max(0, area.Left / TileWidth);
            int top = Math.Max(0, area.Top / TileHeight);
            int right = Math.Min(Width - 1, area.Right / TileWidth);
            int bottom = Math.Min(Height - 1, area.Bottom / TileHeight);

            foreach (TileLayer layer in Layers)
            {
                if (!layer.Visible)
                    continue;

                for (int y = top; y <= bottom; y++)
                {
                    for (int x = left; x <= right; x++)
                    {
                        Tile tile = layer.Tiles[x, y];
                        if (tile != null)
                            spriteBatch.Draw(tileTexture, new Rectangle(x * TileWidth, y * TileHeight, TileWidth, TileHeight), tile.Color);
                    }
                }
            }
        }

        /// <summary>
        /// Fills each layer's Tiles from its rows; '.' and anything past a row's end is no tile.
        /// </summary>
        private void BuildLayers()
        {
            if (layersBuilt)
                return;
            layersBuilt = true;

            foreach (TileLayer layer in Layers)
            {
                layer.Tiles = new Tile[Width, Height];
                string[] rows = (layer.Data ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

                for (int y = 0; y < Math.Min(Height, rows.Length); y++)
                {
                    for (int x = 0; x < Math.Min(Width, rows[y].Length); x++)
                    {
                        if (rows[y][x] != '.')
                            layer.Tiles[x, y] = Tiles[rows[y][x] - '0'];
                    }
                }
            }
        }
    }
}
