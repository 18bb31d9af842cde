using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGameSoup
{
    /// <summary>
    /// Light over a buffer the size of the colour buffer, computed on the CPU each frame: ambient
    /// light plus point lights that shadow casters block. Apply() multiplies what has been drawn
    /// into the current target by it.
    /// </summary>
    public class SoupLightingBuffer
    {
        public readonly int width;
        public readonly int height;

        private readonly Vector3[] light;
        private readonly bool[] casters;
        private readonly Color[] pixels;
        private readonly Texture2D texture;
        private readonly SpriteBatch spriteBatch;

        private readonly BlendState Multiply = new BlendState
        {
            ColorSourceBlend = Blend.DestinationColor,
            ColorDestinationBlend = Blend.Zero,
            AlphaSourceBlend = Blend.Zero,
            AlphaDestinationBlend = Blend.One
        };

        public SoupLightingBuffer(GameSoup game, int width, int height)
        {
            this.width = width;
            this.height = height;
            light = new Vector3[width * height];
            casters = new bool[width * height];
            pixels = new Color[width * height];
            texture = new Texture2D(game.GraphicsDevice, width, height);
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
        }

        /// <summary>
        /// Starts a frame's lighting. The work is done by the calls that follow, on the CPU.
        /// </summary>
        public void Begin()
        {
        }

        public void ClearShadowCasters()
        {
            Array.Clear(casters);
        }

        /// <summary>
        /// Marks as blocking light the buffer pixels whose top-left corner lies in the rectangle.
        /// </summary>
        public void AddShadowCaster(Vector2 position, Vector2 size)
        {
            int left = Math.Max(0, (int)Math.Ceiling(position.X));
            int top = Math.Max(0, (int)Math.Ceiling(position.Y));
            int right = Math.Min(width, (int)Math.Ceiling(position.X + size.X));
            int bottom = Math.Min(height, (int)Math.Ceiling(position.Y + size.Y));
            for (int y = top; y < bottom; y++)
                for (int x = left; x < right; x++)
                    casters[y * width + x] = true;
        }

        public void ClearLighting(Color ambient)
        {
            Array.Fill(light, ambient.ToVector3());
        }

        /// <summary>
        /// Adds the colour, intensity times, to every pixel within the radius that the light sees,
        /// fading from full at the centre to nothing at the radius. Rays cast around the light
        /// find how far it reaches in each direction before a shadow caster.
        /// </summary>
        public void RenderLight(Vector2 position, float radius, Color colour, int intensity = 1)
        {
            int rays = Math.Max(64, (int)(MathHelper.TwoPi * radius * 2));
            float[] reach = new float[rays];
            for (int i = 0; i < rays; i++)
            {
                float angle = i * MathHelper.TwoPi / rays;
                Vector2 step = new Vector2(MathF.Cos(angle), MathF.Sin(angle)) * 0.5f;
                float distance = 0;
                Vector2 point = position;
                while (distance < radius && !IsCaster(point))
                {
                    point += step;
                    distance += 0.5f;
                }
                reach[i] = distance;
            }

            Vector3 add = colour.ToVector3() * intensity;
            int left = Math.Max(0, (int)(position.X - radius)), right = Math.Min(width - 1, (int)(position.X + radius) + 1);
            int top = Math.Max(0, (int)(position.Y - radius)), bottom = Math.Min(height - 1, (int)(position.Y + radius) + 1);
            for (int y = top; y <= bottom; y++)
            {
                for (int x = left; x <= right; x++)
                {
                    float dx = x - position.X, dy = y - position.Y;
                    float distance = MathF.Sqrt(dx * dx + dy * dy);
                    if (distance >= radius)
                        continue;
                    float angle = MathF.Atan2(dy, dx);
                    if (angle < 0)
                        angle += MathHelper.TwoPi;
                    if (distance > reach[(int)MathF.Round(angle * rays / MathHelper.TwoPi) % rays])
                        continue;
                    light[y * width + x] += add * (1 - distance / radius);
                }
            }
        }

        private bool IsCaster(Vector2 point)
        {
            int x = (int)MathF.Round(point.X), y = (int)MathF.Round(point.Y);
            return x >= 0 && y >= 0 && x < width && y < height && casters[y * width + x];
        }

        /// <summary>
        /// Puts the frame's light into the texture that Apply() draws.
        /// </summary>
        public void End()
        {
            for (int i = 0; i < light.Length; i++)
                pixels[i] = new Color(light[i]);
            texture.SetData(pixels);
        }

        /// <summary>
        /// Multiplies the colours drawn so far into the current target by the light.
        /// </summary>
        public void Apply()
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, Multiply, SamplerState.PointClamp);
            spriteBatch.Draw(texture, Vector2.Zero, Color.White);
            spriteBatch.End();
        }
    }
}
