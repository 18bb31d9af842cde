using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XnaGameSoup
{
    /// <summary>
    /// Static rectangles in world pixels, and the movement of dynamic colliders against them.
    /// </summary>
    public class SoupCollisionMap
    {
        public readonly List<Rectangle> staticColliders = new List<Rectangle>();

        public void AddStaticCollider(Rectangle rectangle)
        {
            staticColliders.Add(rectangle);
        }

        public void ClearStaticColliders()
        {
            staticColliders.Clear();
        }

        /// <summary>
        /// Moves the collider by its velocity, first along x, then along y. A move that would run
        /// into a static rectangle ends flush against it, that axis's velocity becomes 0 and the
        /// touching flag of that side is set.
        /// </summary>
        public void UpdateDynamicCollider(SoupDynamicCollider collider)
        {
            collider._touchingBottom = collider._touchingLeft = collider._touchingRight = false;
            float x = collider.position.X, y = collider.position.Y;
            float w = collider.width, h = collider.height;
            float vx = collider.velocity.X, vy = collider.velocity.Y;

            float newX = x + vx;
            foreach (Rectangle r in staticColliders)
            {
                if (y >= r.Bottom || y + h <= r.Top)
                    continue;
                if (vx > 0 && r.Left >= x + w && r.Left < newX + w)
                {
                    newX = r.Left - w;
                    collider._touchingRight = true;
                }
                else if (vx < 0 && r.Right <= x && r.Right > newX)
                {
                    newX = r.Right;
                    collider._touchingLeft = true;
                }
            }
            if (collider._touchingLeft || collider._touchingRight)
                collider.velocity.X = 0;

            bool blockedY = false;
            float newY = y + vy;
            foreach (Rectangle r in staticColliders)
            {
                if (newX >= r.Right || newX + w <= r.Left)
                    continue;
                if (vy > 0 && r.Top >= y + h && r.Top < newY + h)
                {
                    newY = r.Top - h;
                    collider._touchingBottom = blockedY = true;
                }
                else if (vy < 0 && r.Bottom <= y && r.Bottom > newY)
                {
                    newY = r.Bottom;
                    blockedY = true;
                }
            }
            if (blockedY)
                collider.velocity.Y = 0;

            collider.position = new Vector2(newX, newY);
        }
    }
}
