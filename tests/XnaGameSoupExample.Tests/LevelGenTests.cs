/*
 * Tests level generation and the room templates it draws from. The first test generates a full
 * level, filling a walls grid alongside the returned ground grid and placing the player, then
 * checks the border, the background and the player's spawn area. The second test reads single
 * rooms from Rooms.GetLevel and checks that each room type's edge openings line up with the rooms
 * next to it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using XnaGameSoupExample;
using Xunit;

public class LevelGenTests
{
    [Fact]
    public void LevelHasAMetalBorderABackgroundAndThePlayerInTheOpenTopRow()
    {
        Player player = new Player(null, Vector2.Zero, null, null);
        // The sizes agree with 16 rooms of 8 rows and 10 columns plus a one-tile border:
        // 16*8+2=130 and 16*10+2=162.
        int[,] walls = new int[130, 162];
        int[,] ground = new LevelGen().GenerateLevel(16, 16, player, walls);
        Assert.Equal(130, ground.GetLength(0));
        Assert.Equal(162, ground.GetLength(1));
        for (int y = 0; y < 130; y++)
            for (int x = 0; x < 162; x++)
                if (y == 0 || x == 0 || y == 129 || x == 161)
                {
                    Assert.Equal((int)LevelTiles.MetalWall, ground[y, x]);
                    // -1 marks an empty cell, the same value the opening checks below look for, so
                    // the border has nothing in the walls layer.
                    Assert.Equal(-1, walls[y, x]);
                }
        Assert.Contains((int)LevelTiles.BackWall, walls.Cast<int>());
        Rectangle body = player.collider.rectangle;
        // At 8 pixels a tile, the border row plus one room of 8 rows ends at 8+64=72, so the
        // player must start inside the top row of rooms.
        Assert.True(body.Bottom <= 8 + 64);
        // Pixel edges become tile indices by dividing by 8. Bottom and Right are exclusive, so 1
        // is subtracted first: a body ending exactly at y=72 covers tile rows up to 8, not 9.
        for (int y = body.Top / 8; y <= (body.Bottom - 1) / 8; y++)
            for (int x = body.Left / 8; x <= (body.Right - 1) / 8; x++)
                Assert.Equal(-1, ground[y, x]);
    }

    [Fact]
    public void RoomOpeningsLineUpWithTheirNeighbours()
    {
        // Open lists the indices along one edge whose cell is -1; cell maps an index to its (row,
        // column) in the room.
        int[] Open(int[,] room, Func<int, (int, int)> cell, int length) =>
            Enumerable.Range(0, length).Where(i => room[cell(i).Item1, cell(i).Item2] == -1).ToArray();
        int[,] flat = Rooms.GetLevel(RoomType.LeftRight, true);
        int[] sideRows = Open(flat, row => (row, 0), 8);
        Assert.True(sideRows.Length >= 2);
        foreach (RoomType type in new[] { RoomType.LeftRight, RoomType.LeftRightBottom, RoomType.LeftRightTop })
        {
            int[,] room = Rooms.GetLevel(type, true);
            // Every side-open type must open the same rows on its left column 0 and right column
            // 9, so any two of them placed side by side join up.
            Assert.Equal(sideRows, Open(room, row => (row, 0), 8));
            Assert.Equal(sideRows, Open(room, row => (row, 9), 8));
            // Only LeftRightTop may open its top row, and only LeftRightBottom its bottom row 7.
            Assert.Equal(type == RoomType.LeftRightTop, Open(room, column => (0, column), 10).Any());
            Assert.Equal(type == RoomType.LeftRightBottom, Open(room, column => (7, column), 10).Any());
        }
        int[,] corner = Rooms.GetLevel(RoomType.LeftRightBottom, true), fork = Rooms.GetLevel(RoomType.LeftRightTop, true);
        // The bottom openings of LeftRightBottom must sit in the same columns as the top openings
        // of LeftRightTop, so the first stacked above the second makes a through passage.
        Assert.Equal(Open(corner, column => (7, column), 10), Open(fork, column => (0, column), 10));
        int[,] closed = Rooms.GetLevel(RoomType.NoExit, true);
        // A NoExit room has no open cell on any of its four edges.
        Assert.Empty(Open(closed, row => (row, 0), 8).Concat(Open(closed, row => (row, 9), 8)).Concat(Open(closed, column => (0, column), 10)).Concat(Open(closed, column => (7, column), 10)));
    }
}
