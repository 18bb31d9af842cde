using System.Collections.Generic;

namespace XnaGameSoupExample
{
    /// <summary>
    /// One fixed room template a RoomType, 8 rows of 10 tiles: '#' metal wall, 'W' background
    /// wall, '.' empty. Openings line up between neighbours: left and right in rows 1 to 6, the
    /// floor of LeftRightBottom and the ceiling of LeftRightTop in columns 3 to 6.
    /// </summary>
    public static class Rooms
    {
        private static readonly Dictionary<RoomType, string[]> Foreground = new Dictionary<RoomType, string[]>
        {
            [RoomType.NoExit] = new[]
            {
                "##########",
                "#........#",
                "#........#",
                "#....##..#",
                "#........#",
                "#..##....#",
                "#........#",
                "##########"
            },
            [RoomType.LeftRight] = new[]
            {
                "##########",
                "..........",
                "..........",
                "..........",
                "......###.",
                "..........",
                "..........",
                "##########"
            },
            [RoomType.LeftRightBottom] = new[]
            {
                "##########",
                "..........",
                "..........",
                "..........",
                "..........",
                "..........",
                "..........",
                "###....###"
            },
            [RoomType.LeftRightTop] = new[]
            {
                "###....###",
                "..........",
                "..........",
                "..........",
                "..........",
                "..........",
                "..........",
                "##########"
            }
        };

        private static readonly string[] Background =
        {
            "WWWWWWWWWW",
            "WWWWWWWWWW",
            "WW......WW",
            "WW......WW",
            "WW......WW",
            "WW......WW",
            "WWWWWWWWWW",
            "WWWWWWWWWW"
        };

        /// <summary>
        /// The room's tiles, [row, column], -1 where empty: its ground with foreground true, its
        /// background walls with false.
        /// </summary>
        public static int[,] GetLevel(RoomType type, bool foreground)
        {
            string[] rows = foreground ? Foreground[type] : Background;
            int[,] room = new int[rows.Length, rows[0].Length];
            for (int row = 0; row < rows.Length; row++)
            {
                for (int column = 0; column < rows[row].Length; column++)
                {
                    char tile = rows[row][column];
                    room[row, column] = tile == '#' ? (int)LevelTiles.MetalWall : tile == 'W' ? (int)LevelTiles.BackWall : -1;
                }
            }
            return room;
        }
    }
}
