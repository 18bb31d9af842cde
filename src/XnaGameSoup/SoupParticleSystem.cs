/*
 * Spawn adds particles, each owning a SoupDynamicCollider of size by size pixels with a random
 * spot, velocity, life and rotation. Update accelerates each one, moves it through the collision
 * map or straight by its velocity, ages it and drops it once its age reaches its life. Draw
 * centres each on its collider, with scale and alpha interpolated from start to end by age over
 * life.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGameSoup
{
    /// <summary>
    /// Short-lived square particles of one texture that move, may collide with the collision map,
    /// and scale and fade over their life.
    /// </summary>
    public class SoupParticleSystem
    {
        private class Particle
        {
            public SoupDynamicCollider collider;
            public bool collide;
            public int life;
            public int age;
            public float rotation;
            public Vector2 startScale, endScale;
            public float startAlpha, endAlpha;
        }

        /// <summary>
        /// Static, so every particle system draws from one shared sequence.
        /// </summary>
        private static readonly Random random = new Random();

        private readonly Texture2D texture;
        private readonly int size;
        private readonly List<Particle> particles = new List<Particle>();

        public SoupParticleSystem(Texture2D texture, int size)
        {
            this.texture = texture;
            this.size = size;
        }

        /// <summary>
        /// Spawns count particles centred on random points of area, each with a random velocity, life in
        /// frames and rotation in degrees between the given bounds.
        /// </summary>
        public void Spawn(int count, Rectangle area, Vector2 minVelocity, Vector2 maxVelocity, Vector2 maxSpeed, int minLife, int maxLife,
            float minRotation, float maxRotation, bool collide, Vector2 startScale, Vector2 endScale, float startAlpha, float endAlpha)
        {
            for (int i = 0; i < count; i++)
            {
                // Between(0, Width) lies in [0, Width), so the point is inside area, and
                // subtracting half of size makes it the centre: area (10, 20, 4, 4), size 2 and
                // point (12, 21) give top-left (11, 20).
                Vector2 position = new Vector2(area.X + Between(0, area.Width), area.Y + Between(0, area.Height)) - new Vector2(size / 2f);
                Vector2 velocity = new Vector2(Between(minVelocity.X, maxVelocity.X), Between(minVelocity.Y, maxVelocity.Y));
                // The Rectangle casts away the fraction, so the initializer sets the exact
                // position back; zero acceleration still runs ApplyAcceleration, clamping the
                // random velocity to plus or minus maxSpeed. Life includes maxLife, and
                // Random.Next throws if maxLife is below minLife; the rotation stays fixed for the
                // particle's life.
                particles.Add(new Particle
                {
                    collider = new SoupDynamicCollider(new Rectangle((int)position.X, (int)position.Y, size, size), maxSpeed, velocity, Vector2.Zero) { position = position },
                    collide = collide,
                    life = random.Next(minLife, maxLife + 1),
                    rotation = MathHelper.ToRadians(Between(minRotation, maxRotation)),
                    startScale = startScale,
                    endScale = endScale,
                    startAlpha = startAlpha,
                    endAlpha = endAlpha
                });
            }
        }

        /// <summary>
        /// Moves and ages every particle by one frame, and removes those whose life is over.
        /// </summary>
        public void Update(SoupCollisionMap collisionMap, Vector2 acceleration)
        {
            foreach (Particle particle in particles)
            {
                // Acceleration is applied before moving, so it already counts in this frame's
                // step.
                particle.collider.ApplyAcceleration(acceleration);
                // Colliding particles stop flush at static rectangles and lose that axis's
                // velocity; the others pass through everything.
                if (particle.collide)
                    collisionMap.UpdateDynamicCollider(particle.collider);
                else
                    particle.collider.position += particle.collider.velocity;
                particle.age++;
            }
            // Removal waits until after the loop, as changing a List during foreach throws; a life
            // of 0 or 1 is gone after one Update.
            particles.RemoveAll(particle => particle.age >= particle.life);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 offset)
        {
            Vector2 origin = new Vector2(texture.Width, texture.Height) / 2;
            // Maps the texture onto size pixels, e.g. a 16-pixel texture with size 4 gives 0.25
            // before the particle's own scale.
            Vector2 textureScale = new Vector2(size / (float)texture.Width, size / (float)texture.Height);
            foreach (Particle particle in particles)
            {
                // After an Update, age stays below life, so progress runs from 0 up to just under
                // 1.
                float progress = particle.age / (float)particle.life;
                Vector2 scale = Vector2.Lerp(particle.startScale, particle.endScale, progress) * textureScale;
                float alpha = MathHelper.Clamp(MathHelper.Lerp(particle.startAlpha, particle.endAlpha, progress), 0, 1);
                Vector2 centre = particle.collider.position + new Vector2(size / 2f) + offset;
                spriteBatch.Draw(texture, centre, null, Color.White * alpha, particle.rotation, origin, scale, SpriteEffects.None, 0);
            }
        }

        private static float Between(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }
}
