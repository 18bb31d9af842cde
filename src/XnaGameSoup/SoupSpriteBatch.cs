using Microsoft.Xna.Framework.Graphics;

namespace XnaGameSoup
{
    /// <summary>
    /// The SpriteBatch that the soup's drawing calls take.
    /// </summary>
    public class SoupSpriteBatch : SpriteBatch
    {
        public SoupSpriteBatch(GraphicsDevice graphicsDevice) : base(graphicsDevice)
        {
        }
    }
}
