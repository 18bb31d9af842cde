/*
 * Tests the engine parts on their own: keyboard edge detection, a dynamic collider falling and
 * hitting a wall, merging of solid tiles into collision rectangles, and particle lifetime and
 * floor collision. Room builds the shared test map: a tile of 0 is solid and -1 is empty, and
 * SoupTileMap turns the solid tiles into static colliders at 8 pixels a tile.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XnaGameSoup;
using Xunit;

public class SoupTests
{
    /// <summary>A 6x6 tile room, 8 pixels a tile, with a solid floor (row 5) and right wall (column 5).</summary>
    static SoupCollisionMap Room()
    {
        int[,] tiles = new int[6, 6];
        for (int i = 0; i < 6; i++)
            for (int j = 0; j < 6; j++)
                tiles[i, j] = i == 5 || j == 5 ? 0 : -1;
        SoupTileMap tileMap = new SoupTileMap(tiles);
        tileMap.SetTexture(null, 8);
        SoupCollisionMap map = new SoupCollisionMap();
        tileMap.CreateCollisionMapInside(map);
        return map;
    }

    [Fact]
    public void KeyIsPressedOnlyInTheFrameItGoesDown()
    {
        SoupKeyboard keyboard = new SoupKeyboard();
        // A key going down after an empty state counts as pressed. Holding it on the next update
        // keeps it down but not pressed. Releasing it and pressing again counts as pressed once
        // more.
        keyboard.Update(new KeyboardState(Keys.Space));
        Assert.True(keyboard.isKeyPressed(Keys.Space));
        keyboard.Update(new KeyboardState(Keys.Space));
        Assert.False(keyboard.isKeyPressed(Keys.Space));
        Assert.True(keyboard.isKeyDown(Keys.Space));
        keyboard.Update(new KeyboardState());
        Assert.False(keyboard.isKeyDown(Keys.Space));
        keyboard.Update(new KeyboardState(Keys.Space));
        Assert.True(keyboard.isKeyPressed(Keys.Space));
    }

    [Fact]
    public void ColliderFallsOntoTheFloorAndStaysTouchingIt()
    {
        SoupCollisionMap map = Room();
        SoupDynamicCollider collider = new SoupDynamicCollider(new Rectangle(8, 0, 10, 15), new Vector2(2.5f, 2.5f), Vector2.Zero, Vector2.Zero);
        for (int frame = 0; frame < 60; frame++)
        {
            // A downward acceleration of 0.1 is applied before each map update, acting as gravity.
            collider.ApplyAcceleration(new Vector2(0, 0.1f));
            map.UpdateDynamicCollider(collider);
            if (frame >= 30)
            {
                Assert.True(collider._touchingBottom);
                // The floor top is 5*8=40, so the 15-pixel-tall body rests with its top at 25. By
                // frame 30 it must be resting there with its vertical velocity cleared.
                Assert.Equal(40 - 15, collider.position.Y);
                Assert.Equal(0, collider.velocity.Y);
            }
        }
    }

    [Fact]
    public void BulletStopsFlushAgainstAWall()
    {
        SoupCollisionMap map = Room();
        SoupDynamicCollider bullet = new SoupDynamicCollider(new Rectangle(0, 0, 4, 2), Vector2.One * 4);
        bullet.ApplyAcceleration(new Vector2(10, 0));
        // An acceleration of 10 leaves the velocity at 4, so the second constructor argument caps
        // the speed.
        Assert.Equal(4, bullet.velocity.X);
        int frames = 0;
        // The frame counter stops the loop after 20 updates in case the bullet never touches the
        // wall.
        while (!bullet._touchingRight && frames++ < 20)
            map.UpdateDynamicCollider(bullet);
        // The wall starts at x=40 and the bullet is 4 pixels wide, so it stops flush at 36. Moving
        // 4 a frame from 0, it reaches 36 exactly after 9 frames.
        Assert.Equal(new Vector2(36, 0), bullet.position);
        Assert.Equal(0, bullet.velocity.X);
    }

    [Fact]
    public void SolidBlockBecomesOneRectangle()
    {
        int[,] tiles = new int[5, 5];
        for (int i = 0; i < 5; i++)
            for (int j = 0; j < 5; j++)
                tiles[i, j] = i > 0 && i < 4 && j > 0 && j < 4 ? 0 : -1;
        SoupTileMap tileMap = new SoupTileMap(tiles);
        tileMap.SetTexture(null, 8);
        SoupCollisionMap map = new SoupCollisionMap();
        tileMap.CreateCollisionMapInside(map);
        Assert.Equal(new[] { new Rectangle(8, 8, 24, 24) }, map.staticColliders);
    }

    [Fact]
    public void ParticlesLiveTheirFramesAndCollidingOnesStopAtTheFloor()
    {
        SoupCollisionMap map = Room();
        SoupParticleSystem particles = new SoupParticleSystem(null, 2);
        particles.Spawn(20, new Rectangle(0, 0, 30, 10), new Vector2(0, 1), new Vector2(0, 2), Vector2.One * 5, 40, 40, 0, 180, true, Vector2.One, Vector2.One, 1, 0);
        // The list is read once, so the asserts below depend on the particle system keeping and
        // changing this same list object rather than replacing it.
        IList living = GameTests.Get<IList>(particles, "particles");
        for (int frame = 0; frame < 39; frame++)
            particles.Update(map, Vector2.Zero);
        // After 39 updates all 20 particles are still alive. Each one rests with its Y at 38,
        // which is the floor top at 40 minus 2.
        Assert.Equal(20, living.Count);
        foreach (object particle in living)
            Assert.Equal(40 - 2, GameTests.Get<SoupDynamicCollider>(particle, "collider").position.Y);
        // The 40th update removes every particle.
        particles.Update(map, Vector2.Zero);
        Assert.Empty(living);
    }
}
