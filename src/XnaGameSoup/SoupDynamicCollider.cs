using Microsoft.Xna.Framework;

namespace XnaGameSoup
{
    /// <summary>
    /// A moving rectangle that a SoupCollisionMap moves by its velocity and stops at static
    /// colliders. The position keeps sub-pixel precision; the rectangle is in whole pixels.
    /// </summary>
    public class SoupDynamicCollider
    {
        public Vector2 position;
        public Vector2 velocity;
        public Vector2 maxVelocity;
        public int width;
        public int height;

        public bool _touchingBottom;
        public bool _touchingLeft;
        public bool _touchingRight;

        public SoupDynamicCollider(Rectangle rectangle, Vector2 maxVelocity)
            : this(rectangle, maxVelocity, Vector2.Zero, Vector2.Zero)
        {
        }

        public SoupDynamicCollider(Rectangle rectangle, Vector2 maxVelocity, Vector2 velocity, Vector2 acceleration)
        {
            position = new Vector2(rectangle.X, rectangle.Y);
            width = rectangle.Width;
            height = rectangle.Height;
            this.maxVelocity = maxVelocity;
            this.velocity = velocity;
            ApplyAcceleration(acceleration);
        }

        public Rectangle rectangle
        {
            get { return new Rectangle((int)System.Math.Floor(position.X), (int)System.Math.Floor(position.Y), width, height); }
        }

        public Vector2 rectanglePosition
        {
            get { Rectangle r = rectangle; return new Vector2(r.X, r.Y); }
        }

        /// <summary>
        /// Adds to the velocity, which stays within plus or minus maxVelocity on each axis.
        /// </summary>
        public void ApplyAcceleration(Vector2 acceleration)
        {
            velocity = Vector2.Clamp(velocity + acceleration, -maxVelocity, maxVelocity);
        }

        public void ApplyResistance(float resistance)
        {
            velocity *= resistance;
        }

        public void ApplyResistanceX(float resistance)
        {
            velocity.X *= resistance;
        }
    }
}
