using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XnaGameSoup
{
    /// <summary>
    /// A Game that keeps a SoupKeyboard up to date for the game deriving from it.
    /// </summary>
    public class GameSoup : Game
    {
        public SoupKeyboard SoupKeyboard = new SoupKeyboard();

        /// <summary>
        /// Hands the keyboard this frame's state; derived games call it last, so the state is
        /// read in the next frame's Update.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            SoupKeyboard.Update(Keyboard.GetState());
            base.Update(gameTime);
        }
    }
}
