using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGameSoup
{
    /// <summary>
    /// Plays a SoupAnimation from a sprite sheet of equal frameWidth x frameHeight cells.
    /// </summary>
    public class SoupAnimationPlayer
    {
        private readonly Texture2D texture;
        private readonly int frameWidth;
        private readonly int frameHeight;

        private SoupAnimation animation;
        private bool loop;
        private int frameIndex;
        private int frameTime;

        public SoupAnimationPlayer(Texture2D texture, int frameWidth, int frameHeight)
        {
            this.texture = texture;
            this.frameWidth = frameWidth;
            this.frameHeight = frameHeight;
        }

        public void Play(SoupAnimation animation, bool loop)
        {
            this.animation = animation;
            this.loop = loop;
            frameIndex = 0;
            frameTime = 0;
        }

        /// <summary>
        /// Advances one game frame; at the end a looping animation starts again, any other holds
        /// its last cell.
        /// </summary>
        public void Update()
        {
            frameTime++;
            if (frameTime < animation.frames[frameIndex].duration)
                return;
            frameTime = 0;
            if (frameIndex < animation.frames.Length - 1)
                frameIndex++;
            else if (loop)
                frameIndex = 0;
        }

        public void Draw(SpriteBatch spriteBatch, Rectangle destination, Color colour)
        {
            SoupAnimationFrame frame = animation.frames[frameIndex];
            Rectangle source = new Rectangle(frame.column * frameWidth, frame.row * frameHeight, frameWidth, frameHeight);
            spriteBatch.Draw(texture, destination, source, colour);
        }
    }
}
