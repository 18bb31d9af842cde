/*
 * Checks how the player moves on a real generated level. xUnit builds a fresh fixture for each
 * test. The constructor generates a level from a seeded random source, turns its ground tiles into
 * a collision map at 8 pixels a tile, and lets the player settle for 60 idle frames. Frames then
 * simulates input one frame at a time: it feeds a keyboard state into SoupKeyboard and updates the
 * player against the map. The tests judge running, jumping and the jetpack from the player's
 * collider and flags.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XnaGameSoup;
using XnaGameSoupExample;
using Xunit;

/// <summary>
/// The player on the collision map of a generated level, joined as Game1 joins them.
/// </summary>
public class PlayerTests
{
    readonly Player player = new Player(null, new Vector2(20, 20), null, null);
    readonly SoupKeyboard keyboard = new SoupKeyboard();
    readonly SoupCollisionMap map = new SoupCollisionMap();

    public PlayerTests()
    {
        // The fixed seed 7 produces the same layout on every run, so the wall and floor positions
        // the tests depend on stay put.
        LevelGen levelGen = new LevelGen { rand = new Random(7) };
        SoupTileMap ground = new SoupTileMap(levelGen.GenerateLevel(16, 16, player, new int[130, 162]));
        ground.SetTexture(null, 8);
        ground.CreateCollisionMapInside(map);
        // Asserting a grounded player here means every test starts standing on the floor.
        Frames(60);
        Assert.True(player.collider._touchingBottom);
    }

    void Frames(int count, params Keys[] keys)
    {
        for (int i = 0; i < count; i++)
        {
            // The keyboard is updated before the player each frame, so a key held across calls
            // counts as pressed only in its first frame, as SoupTests checks.
            keyboard.Update(new KeyboardState(keys));
            player.Update(null, keyboard, map);
        }
    }

    [Fact]
    public void RunsTheWayItIsHeldAndStopsAtAWall()
    {
        float x = player.collider.position.X;
        Frames(30, Keys.Right);
        Assert.True(player.collider.position.X > x + 10);
        Assert.True(player.lookRight);
        // 1000 frames is taken as long enough to reach a wall. Five more frames to the left must
        // then leave X unchanged.
        Frames(1000, Keys.Left);
        Assert.False(player.lookRight);
        x = player.collider.position.X;
        Frames(5, Keys.Left);
        Assert.Equal(x, player.collider.position.X);
        Assert.True(player.collider._touchingLeft);
    }

    [Fact]
    public void JumpsOnlyFromTheGroundAndFallsBack()
    {
        float ground = player.collider.position.Y, top = ground;
        // Up is pressed for one frame only and the next 60 frames are idle. Y grows downward, so
        // the minimum Y is the highest point reached, which must be more than one tile above the
        // start.
        Frames(1, Keys.Up);
        for (int i = 0; i < 60; i++)
        {
            Frames(1);
            top = Math.Min(top, player.collider.position.Y);
        }
        Assert.True(top < ground - 8);
        Assert.Equal(ground, player.collider.position.Y);
        Assert.True(player.collider._touchingBottom);
    }

    [Fact]
    public void JetpackThrustsWhileFuelLastsAndRefillsOnLanding()
    {
        float ground = player.collider.position.Y, top = ground;
        for (int round = 0; round < 2; round++)
        {
            // The idle frame releases Up so the next Up is a fresh press. That frame jumps, then 5
            // idle frames pass before Up is held for 400 frames.
            Frames(1);
            Frames(1, Keys.Up);
            Frames(5);
            int thrust = 0;
            for (int i = 0; i < 400; i++)
            {
                Frames(1, Keys.Up);
                thrust += player.JetPackOn ? 1 : 0;
                top = Math.Min(top, player.collider.position.Y);
            }
            // The thrust count must stay near 200 frames within the 400, and the player must land
            // again. The second round repeating this shows the fuel was refilled on landing.
            Assert.InRange(thrust, 199, 201);
            Assert.True(player.collider._touchingBottom);
        }
        Assert.True(top < ground - 20);
    }
}
