namespace XnaGameSoupExample
{
    /// <summary>
    /// Tile indices into the tile map texture, 8x8 pixels each, left to right.
    /// </summary>
    public enum LevelTiles
    {
        MetalWall,
        BackWall
    }
}
