using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGameSoup
{
    /// <summary>
    /// A low-resolution screen: the scene is drawn into it, then it is drawn on the window
    /// magnified by a whole number, each pixel a sharp square.
    /// </summary>
    public class SoupColourBuffer
    {
        private readonly GameSoup game;
        private readonly RenderTarget2D target;
        private readonly SpriteBatch spriteBatch;

        public SoupColourBuffer(GameSoup game, int width, int height)
        {
            this.game = game;
            target = new RenderTarget2D(game.GraphicsDevice, width, height);
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
        }

        public void Begin()
        {
            game.GraphicsDevice.SetRenderTarget(target);
        }

        public void End()
        {
            game.GraphicsDevice.SetRenderTarget(null);
        }

        public void Draw(Vector2 position, int scale, Color colour)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp);
            spriteBatch.Draw(target, position, null, colour, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            spriteBatch.End();
        }
    }
}
