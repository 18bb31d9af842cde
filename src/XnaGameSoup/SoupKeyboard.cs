using Microsoft.Xna.Framework.Input;

namespace XnaGameSoup
{
    /// <summary>
    /// Keeps this frame's and the last frame's keyboard state, so a key press can be told from a
    /// held key.
    /// </summary>
    public class SoupKeyboard
    {
        private KeyboardState previous;
        private KeyboardState current;

        public void Update(KeyboardState state)
        {
            previous = current;
            current = state;
        }

        public bool isKeyDown(Keys key)
        {
            return current.IsKeyDown(key);
        }

        /// <summary>
        /// True only in the frame the key went down.
        /// </summary>
        public bool isKeyPressed(Keys key)
        {
            return current.IsKeyDown(key) && !previous.IsKeyDown(key);
        }
    }
}
