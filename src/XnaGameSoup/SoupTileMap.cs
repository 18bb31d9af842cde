using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGameSoup
{
    /// <summary>
    /// A grid of tile indices, [row, column], -1 where empty. Tile index i is the i-th tileSize
    /// square of the texture, left to right, then down.
    /// </summary>
    public class SoupTileMap
    {
        private readonly int[,] tiles;
        private Texture2D texture;
        private int tileSize;
        private List<Rectangle> solidRectangles;

        public SoupTileMap(int[,] tiles)
        {
            this.tiles = tiles;
        }

        public void SetTexture(Texture2D texture, int tileSize)
        {
            this.texture = texture;
            this.tileSize = tileSize;
        }

        /// <summary>
        /// Adds the solid tiles to the map as static colliders, merged into as few rectangles as
        /// it can.
        /// </summary>
        public void CreateCollisionMapInside(SoupCollisionMap collisionMap)
        {
            foreach (Rectangle r in SolidRectangles())
                collisionMap.AddStaticCollider(new Rectangle(r.X * tileSize, r.Y * tileSize, r.Width * tileSize, r.Height * tileSize));
        }

        /// <summary>
        /// Hands the lighting buffer the solid rectangles that reach into it, placed at their
        /// world position plus offset.
        /// </summary>
        public void CreateShadowCasters(SoupLightingBuffer lightingBuffer, Vector2 offset)
        {
            foreach (Rectangle r in SolidRectangles())
            {
                Vector2 position = new Vector2(r.X * tileSize, r.Y * tileSize) + offset;
                Vector2 size = new Vector2(r.Width * tileSize, r.Height * tileSize);
                if (position.X < lightingBuffer.width && position.Y < lightingBuffer.height && position.X + size.X > 0 && position.Y + size.Y > 0)
                    lightingBuffer.AddShadowCaster(position, size);
            }
        }

        /// <summary>
        /// Draws the tiles that fall inside the drawing target; topLeft is the world pixel drawn
        /// at the target's top-left corner.
        /// </summary>
        public void Draw(Vector2 topLeft, SpriteBatch spriteBatch, Color colour)
        {
            Viewport view = spriteBatch.GraphicsDevice.Viewport;
            int columnsInTexture = texture.Width / tileSize;
            int firstColumn = Math.Max(0, (int)Math.Floor(topLeft.X / tileSize));
            int firstRow = Math.Max(0, (int)Math.Floor(topLeft.Y / tileSize));
            int lastColumn = Math.Min(tiles.GetLength(1) - 1, (int)Math.Floor((topLeft.X + view.Width) / tileSize));
            int lastRow = Math.Min(tiles.GetLength(0) - 1, (int)Math.Floor((topLeft.Y + view.Height) / tileSize));
            for (int row = firstRow; row <= lastRow; row++)
            {
                for (int column = firstColumn; column <= lastColumn; column++)
                {
                    int tile = tiles[row, column];
                    if (tile < 0)
                        continue;
                    Rectangle source = new Rectangle(tile % columnsInTexture * tileSize, tile / columnsInTexture * tileSize, tileSize, tileSize);
                    spriteBatch.Draw(texture, new Vector2(column * tileSize, row * tileSize) - topLeft, source, colour);
                }
            }
        }

        /// <summary>
        /// The solid tiles in tile units, merged greedily: each rectangle grows right as far as
        /// it can, then down while the whole row below is solid.
        /// </summary>
        private List<Rectangle> SolidRectangles()
        {
            if (solidRectangles != null)
                return solidRectangles;
            solidRectangles = new List<Rectangle>();
            int rows = tiles.GetLength(0), columns = tiles.GetLength(1);
            bool[,] taken = new bool[rows, columns];
            Func<int, int, bool> free = (row, column) => tiles[row, column] >= 0 && !taken[row, column];
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    if (!free(row, column))
                        continue;
                    int width = 1;
                    while (column + width < columns && free(row, column + width))
                        width++;
                    int height = 1;
                    while (row + height < rows && RowFree(free, row + height, column, width))
                        height++;
                    for (int y = row; y < row + height; y++)
                        for (int x = column; x < column + width; x++)
                            taken[y, x] = true;
                    solidRectangles.Add(new Rectangle(column, row, width, height));
                }
            }
            return solidRectangles;
        }

        private static bool RowFree(Func<int, int, bool> free, int row, int column, int width)
        {
            for (int x = column; x < column + width; x++)
                if (!free(row, x))
                    return false;
            return true;
        }
    }
}
