/*
 * Starts the example game with a variable time step and steps it one RunOneFrame at a time,
 * reading private fields by reflection to check the player, bullets, sparks and the F1 level
 * change. Pixels read back from a render target check the lighting buffer and the animation
 * player. Tests run one after another, never in parallel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XnaGameSoup;
using XnaGameSoupExample;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as Program starts it, one frame a RunOneFrame, with keys fed to its SoupKeyboard
/// the way GameSoup feeds it. Needs a display (xvfb-run).
/// </summary>
public class GameTests
{
    public static Game1 Start()
    {
        Game1 game = new Game1();
        // Each RunOneFrame runs one Update and Draw; the first also initialises the game and loads
        // its content, so the fields the tests read exist.
        game.IsFixedTimeStep = false;
        game.RunOneFrame();
        return game;
    }

    /// <summary>Runs a frame whose Update sees the keys just pressed.</summary>
    static void Press(Game1 game, params Keys[] keys)
    {
        // Injected before the frame, these keys become the current state while the previous one is
        // the last real keyboard read, so the game sees each as newly pressed.
        game.SoupKeyboard.Update(new KeyboardState(keys));
        game.RunOneFrame();
    }

    public static T Get<T>(object owner, string field)
    {
        // The field is found by name whether public or not; a list comes back as the game's own
        // instance, so changes made in later frames show in it.
        return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
    }

    /// <summary>Draws into a white target of the given size and reads its pixels back.</summary>
    public static Color[] Render(Game game, int width, int height, Action draw)
    {
        using RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, width, height);
        game.GraphicsDevice.SetRenderTarget(target);
        // White makes the Multiply-blended result equal the light itself.
        game.GraphicsDevice.Clear(Color.White);
        draw();
        game.GraphicsDevice.SetRenderTarget(null);
        Color[] pixels = new Color[width * height];
        target.GetData(pixels);
        return pixels;
    }

    [Fact]
    public void StartsAndRunsFrames()
    {
        using Game1 game = Start();
        for (int i = 0; i < 5; i++)
            game.RunOneFrame();
        Assert.True(Get<Player>(game, "player").collider.position.Y > 32);
    }

    [Fact]
    public void SpaceFiresOneBulletThatBurstsIntoSparksAtAWall()
    {
        using Game1 game = Start();
        List<SoupDynamicCollider> bullets = Get<List<SoupDynamicCollider>>(game, "bullet_colliders");
        // Particle is private, so the spark list is read as a non-generic IList.
        IList sparks = Get<IList>(Get<SoupParticleSystem>(game, "bullet_particles"), "particles");
        Press(game, Keys.Space);
        Assert.Single(bullets);
        float x = bullets[0].position.X;
        game.RunOneFrame();
        Assert.Single(bullets);
        Assert.Equal(x + 4, bullets[0].position.X);
        // Capped at 400 frames, so a bullet that never hits ends the loop and fails the assertion
        // rather than hanging.
        for (int frame = 0; frame < 400 && bullets.Count > 0; frame++)
            game.RunOneFrame();
        Assert.Empty(bullets);
        Assert.Equal(50, sparks.Count);
    }

    [Fact]
    public void F1MakesANewLevelWithThePlayerInTheTopRow()
    {
        using Game1 game = Start();
        Player player = Get<Player>(game, "player");
        for (int i = 0; i < 60; i++)
            game.RunOneFrame();
        SoupTileMap before = Get<SoupTileMap>(game, "tileMapGround");
        Press(game, Keys.F1);
        Assert.NotSame(before, Get<SoupTileMap>(game, "tileMapGround"));
        Assert.InRange(player.collider.position.Y, 32, 33);
    }

    [Fact]
    public void LightIsBlockedByCastersAndFadesWithDistance()
    {
        using Game1 game = Start();
        SoupLightingBuffer light = new SoupLightingBuffer(game, 60, 40);
        light.Begin();
        light.ClearShadowCasters();
        light.AddShadowCaster(new Vector2(20, 0), new Vector2(4, 16));
        light.ClearLighting(new Color(0.5f, 0.5f, 0.5f, 0f));
        light.RenderLight(new Vector2(10, 10), 30, Color.White * 0.5f);
        light.End();
        Color[] pixels = Render(game, 60, 40, light.Apply);
        // Hidden (30, 10) is 20 pixels right of the light, but the ray at angle 0 stops at 9.5,
        // where x rounds into the caster, so only the 0.5 ambient stays, 127 or 128 as a byte.
        // Open (10, 30) at distance 20 gains about 0.5 × (1 − 20/30) ≈ 0.17, and near (10, 20) at
        // distance 10 gains about 0.33.
        int hidden = pixels[10 * 60 + 30].R, open = pixels[30 * 60 + 10].R, near = pixels[20 * 60 + 10].R;
        Assert.InRange(hidden, 127, 128);
        Assert.True(open > hidden);
        Assert.True(near > open);
    }

    [Fact]
    public void AnimationHoldsEachCellForItsDurationAndLoops()
    {
        using Game1 game = Start();
        SpriteBatch batch = new SoupSpriteBatch(game.GraphicsDevice);
        SoupAnimationPlayer animation = new SoupAnimationPlayer(game.Content.Load<Texture2D>("player"), 10, 15);
        animation.Play(new SoupAnimation(new SoupAnimationFrame(0, 1, 5), new SoupAnimationFrame(1, 1, 3)), true);
        // Only the top-left pixel of each drawn cell is compared.
        Color Cell() => Render(game, 10, 15, () =>
        {
            batch.Begin();
            animation.Draw(batch, new Rectangle(0, 0, 10, 15), Color.White);
            batch.End();
        })[0];
        Color first = Cell();
        // Four updates leave frameTime at 4, under 5, so the first cell stays; the fifth reaches 5
        // and moves to the second, and three more reach 3 on the last cell, which loops back to
        // the first.
        for (int i = 0; i < 4; i++)
            animation.Update();
        Assert.Equal(first, Cell());
        animation.Update();
        Color second = Cell();
        Assert.NotEqual(first, second);
        for (int i = 0; i < 3; i++)
            animation.Update();
        Assert.Equal(first, Cell());
    }
}
