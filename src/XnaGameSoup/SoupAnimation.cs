/*
 * Holds, in order, the sprite-sheet cells that a SoupAnimationPlayer steps through.
 */
namespace XnaGameSoup
{
    public class SoupAnimation
    {
        public SoupAnimationFrame[] frames;

        public SoupAnimation(params SoupAnimationFrame[] frames)
        {
            this.frames = frames;
        }
    }
}
