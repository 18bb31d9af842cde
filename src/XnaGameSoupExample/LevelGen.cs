using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XnaGameSoup;

namespace XnaGameSoupExample
{
    /// <summary>
    /// Builds a level as a grid of RoomWidth x RoomHeight tile rooms, with one random path that
    /// always reaches the bottom row, then wraps it in a one-tile wall.
    /// </summary>
    public class LevelGen
    {
        private const int RoomWidth = 10;
        private const int RoomHeight = 8;

        public Random rand;

        public LevelGen()
        {
            rand = new Random();
        }

        public int[,] GenerateLevel(int rooms_wide, int rooms_high, Player player, int[,] levelBg)
        {
            int levelWidthTiles = rooms_wide * RoomWidth;   //convert from room width to tile width
            int levelHeightTiles = rooms_high * RoomHeight;   //convert from room height to tile height

            //create a grid of tiles, size levelHeightTiles high by levelWidthTiles wide
            int[,] levelGrid = new int[levelHeightTiles, levelWidthTiles];
            // Local background grid; it is copied into the caller's levelBg, which must already be
            // at least (tiles high + 2) by (tiles wide + 2) or the border loop throws.
            int[,] backgroundGrid = new int[levelHeightTiles, levelWidthTiles];

            //create a grid of rooms, with size rooms_high rooms tall by rooms_wide rooms wide
            int[,] roomsGrid = new int[rooms_high, rooms_wide];
            int x, y;

            //fill the grid with the side branch up/down room
            for (y = 0; y < rooms_high; y++)
            {
                for (x = 0; x < rooms_wide; x++)
                {
                    // Every room starts as a branch room, so any cell the path never visits keeps
                    // this type.
                    roomsGrid[y, x] = (int)RoomType.NoExit;
                }
            }

            //generate the room layout, starting from the top row and working down

            //select a random x coordinate to start - which column
            int currentX = rand.Next(rooms_wide);

            int currentY = 0; //start at the top
            int startX = currentX; //record the starting x position here for later

            int direction;

            //stop when we run out of rows (y position = tall)
            while (currentY < rooms_high)
            {
                //decide if we're going horizontal or vertical next
                direction = rand.Next(1, 6);
                // Values 1-2 move left, 3-4 move right and 5 drops down, so each step has a one in
                // five chance of descending.
                switch (direction)
                {
                    // A flat room directly below a corner becomes a fork, so it has an opening up
                    // to the room that dropped into it.
                    case 1:
                    case 2:
                        //left, straight corner, or fork
                        if (currentY > 0 && roomsGrid[currentY-1, currentX] == (int)RoomType.LeftRightBottom)
                        {
                            roomsGrid[currentY, currentX] = (int)RoomType.LeftRightTop; //fork
                            currentX--;
                        }
                        else
                        {
                            roomsGrid[currentY, currentX] = (int)RoomType.LeftRight;
                            currentX--;
                        }

                        // Stepping past the left edge clamps back to column 0 and turns that room
                        // into a corner going down; this keeps the walk inside the grid and always
                        // moving toward the bottom.
                        if (currentX < 0)
                        {
                            currentX = 0;
                            roomsGrid[currentY, currentX] = (int)RoomType.LeftRightBottom; //corner
                            currentY++;
                        }

                        break;

                    case 3:
                    case 4:
                        //right, straight corner, or fork
                        if (currentY > 0 && roomsGrid[currentY-1, currentX] == (int)RoomType.LeftRightBottom)
                        {
                            roomsGrid[currentY, currentX] = (int)RoomType.LeftRightTop; //fork
                            currentX++;
                        }
                        else
                        {
                            roomsGrid[currentY, currentX] = (int)RoomType.LeftRight;
                            currentX++;
                        }

                        // Right-edge version of the same clamp, mirroring the left case.
                        if (currentX == rooms_wide)
                        {
                            currentX = rooms_wide - 1;
                            roomsGrid[currentY, currentX] = (int)RoomType.LeftRightBottom; //corner
                            currentY++;
                        }

                        break;

                    case 5:
                        // A corner always moves down a row, so the loop ends after the corner
                        // placed in the last row.
                        roomsGrid[currentY, currentX] = (int)RoomType.LeftRightBottom;
                        currentY++;
                        break;
                }
            }

            // copy the 2d layout of rooms into the final level grid

            for (y = 0; y < rooms_high; y++)
            {
                for (x = 0; x < rooms_wide; x++)
                {
                    // The true and false calls fetch the foreground and background tiles for the
                    // same room type, so both grids stay aligned room by room.
                    int[,] room = Rooms.GetLevel((RoomType)roomsGrid[y, x], true);
                    CopyRoom(levelGrid, room, x, y);

                    room = Rooms.GetLevel((RoomType)roomsGrid[y, x], false);
                    CopyRoom(backgroundGrid, room, x, y);
                }
            }

            // position the player in the level

            //place the player at the start of the first room
            player.collider.position = (new Vector2(startX * RoomWidth * 8, 0)) + (new Vector2(32, 32));

            // add a 1-tile border around the whole level

            int[,] finalLevel = new int[levelHeightTiles+2, levelWidthTiles+2];

            // create full border
            for (y = 0; y < levelHeightTiles+2; y++)
            {
                for (x = 0; x < levelWidthTiles+2; x++)
                {
                    // The whole padded grid is filled with wall first, and the inner copy then
                    // overwrites all but the outer ring.
                    finalLevel[y, x] = ((int)LevelTiles.MetalWall);
                    levelBg[y, x] = -1; //empty bg
                }
            }

            //copy in the actual level
            for (y = 0; y < levelHeightTiles; y++)
            {
                for (x = 0; x < levelWidthTiles; x++)
                {
                    // Offset by one so the level sits inside the border ring.
                    finalLevel[y+1, x+1] = levelGrid[y, x];
                    levelBg[y+1, x+1] = backgroundGrid[y, x];
                }
            }

            //return the actual level
            return finalLevel;
        }

        //copy the tiles of one room into the level at room position x, y
        public void CopyRoom(int[,] level, int[,] room, int x, int y)
        {
            // Converts room coordinates to tile coordinates, e.g. room (2,1) starts at tile row 8,
            // column 20.
            int basey = y * RoomHeight;
            int basex = x * RoomWidth;

            for (int row = 0; row < RoomHeight; row++)
            {
                for (int col = 0; col < RoomWidth; col++)
                {
                    // The room array must be at least RoomHeight x RoomWidth, indexed [row, col].
                    level[basey + row, basex + col] = room[row, col];
                }
            }
        }
    }
}
