namespace XnaGameSoup
{
    /// <summary>
    /// One cell of a sprite sheet, shown for duration game frames.
    /// </summary>
    public class SoupAnimationFrame
    {
        public int column;
        public int row;
        public int duration;

        public SoupAnimationFrame(int column, int row, int duration)
        {
            this.column = column;
            this.row = row;
            this.duration = duration;
        }
    }
}
