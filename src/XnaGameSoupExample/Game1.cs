using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XnaGameSoup;

namespace XnaGameSoupExample
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Game1 : GameSoup
    {
        GraphicsDeviceManager graphics;
        SoupSpriteBatch spriteBatch;

        System.Random rand;

        //IMPORTANT!
        //Define the ideal framebuffer horizontal and vertical resolution here.
        const int ScreenPixelsHorizontal = 300;
        const int LevelWidth = 10;
        const int LevelHeight = 8;
        const int LevelTilemapTileSize = 8;

        SoupColourBuffer colourBuffer;
        SoupLightingBuffer lightingBuffer;

        SoupTileMap tileMapGround;
        SoupTileMap tileMapWalls;
        SoupCollisionMap worldCollision;
        Texture2D tilemapTexture;
        Texture2D background;
        
        int scaleFactor;
        int bufferResolutionWidth;
        int bufferResolutionHeight;
        Vector2 topLeft = Vector2.Zero;

        Color ambientLight;

        LevelGen levelGenerator;

        Player player;

        Texture2D bullet;
        SoupDynamicCollider bullet_collider;
        bool bullet_active;
        SoupParticleSystem bullet_particles;
        Texture2D spec;
        

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        List<SoupDynamicCollider> bullet_colliders;

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            //These are the core components, and need to be initialized here in LoadContent(), because some of them access the graphics device to determine how to initialize.
            base.LoadContent();
            spriteBatch = new SoupSpriteBatch(GraphicsDevice);

            //Initializing our Random if we want to use it
            rand = new System.Random();

            //Initializing these values so we can reference them without calling potentially costly functions multiple times
            scaleFactor = (int)Math.Ceiling((float)GraphicsDevice.Viewport.Width / ScreenPixelsHorizontal);
            // The extra pixel leaves the buffer one column wider than the visible area, so scaling
            // never exposes an uncovered edge.
            bufferResolutionWidth = ScreenPixelsHorizontal + 1;
            // Example: a 720-pixel-high viewport with a scale factor of 5 gives 720 / 5 + 1 = 145
            // rows.
            bufferResolutionHeight = (GraphicsDevice.Viewport.Height / scaleFactor) + 1;

            //Initializing our Soup classes so we can use them
            colourBuffer = new SoupColourBuffer(this, bufferResolutionWidth, bufferResolutionHeight);
            lightingBuffer = new SoupLightingBuffer(this, bufferResolutionWidth, bufferResolutionHeight);
            worldCollision = new SoupCollisionMap();
            tilemapTexture = Content.Load<Texture2D>("tileMapTexture");
            background = Content.Load<Texture2D>("space");
            //Defining some globals
            ambientLight = new Color(0.5f, 0.5f, 0.5f, 0.0f);

            levelGenerator = new LevelGen();

            player = new Player(Content.Load<Texture2D>("player"), new Vector2(20, 20), Content.Load<Texture2D>("fire"), Content.Load<Texture2D>("smoke"));
            bullet = Content.Load<Texture2D>("bullet");
            spec = Content.Load<Texture2D>("Spec");
            bullet_collider = new SoupDynamicCollider(new Rectangle(0, 0, 4, 2), Vector2.One * 4);
            bullet_active = false;
            bullet_particles = new SoupParticleSystem(spec, 2);
            bullet_colliders = new List<SoupDynamicCollider>();

            //Generating and loading the level
            GenerateLevel();
            
           
        }

        public void GenerateLevel()
        {
            bullet_colliders.Clear();
            // This array is passed into the level generator to be filled with the wall tiles, so
            // its size sets the largest wall map the generator can write into.
            int[,] walls = new int[130, 162];
            int[,] ground = levelGenerator.GenerateLevel(16, 16, player, walls);
            // Only the ground map feeds collision and shadow casting below, so walls neither block
            // movement nor cast shadows.
            tileMapGround = new SoupTileMap(ground);
            tileMapGround.SetTexture(tilemapTexture, LevelTilemapTileSize);
            tileMapWalls = new SoupTileMap(walls);
            tileMapWalls.SetTexture(tilemapTexture, LevelTilemapTileSize);

            ground = null;

            //This will just clear out the level for regenerating it
            worldCollision.ClearStaticColliders();

            //This uses the tile data in our tilemap to create a static collision mesh. It will only create the largest possible rectangles to keep this number low.
            tileMapGround.CreateCollisionMapInside(worldCollision);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            
            //This will close the game if the user presses Back on the controller
            if(GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                this.Exit();

            //This will regenerate the level every time the user presses F1.
            if (SoupKeyboard.isKeyPressed(Keys.F1))
            {
                GenerateLevel();
            }

            player.Update(this, SoupKeyboard, worldCollision);

            //This will set the top-left of the camera so that it's centered on the player
            topLeft = player.collider.rectanglePosition - new Vector2(bufferResolutionWidth / 2, bufferResolutionHeight / 2);

            if (SoupKeyboard.isKeyPressed(Keys.Space))
            {
                bullet_active = true;
                // A new collider is created for every shot so earlier bullets already in the list
                // keep their own state.
                bullet_collider = new SoupDynamicCollider(new Rectangle(0, 0, 4, 2), Vector2.One * 4);
                bullet_collider.position = player.collider.position + new Vector2(4, 8);

                if (player.lookRight)
                    bullet_collider.ApplyAcceleration(new Vector2(10, 0));
                else
                    bullet_collider.ApplyAcceleration(new Vector2(-10, 0));

                bullet_colliders.Add(bullet_collider);

                
            }
            // Bullets move only horizontally, so touching a wall on the left or right is the only
            // hit that removes one.
            for (int iteration = 0; iteration < bullet_colliders.Count; iteration ++)
            {
                worldCollision.UpdateDynamicCollider(bullet_colliders[iteration]);
                if (bullet_colliders[iteration]._touchingLeft || bullet_colliders[iteration]._touchingRight)
                {
                    bullet_active = false;
                    Vector2 bpos = bullet_colliders[iteration].rectanglePosition;
                    // The spark burst is centred on the bullet's last position, offset by one
                    // pixel to sit roughly in its middle.
                    bullet_particles.Spawn(50, new Rectangle((int)bpos.X + 1, (int)bpos.Y, 2, 2), new Vector2(-2, -2), new Vector2(2, 2), new Vector2(5, 5), 8, 10, 0, 180, true, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), 1.5f, 0);
                    // Removing an item shifts the later items down one place, so the index steps
                    // back to avoid skipping the next bullet.
                    bullet_colliders.RemoveAt(iteration);
                    iteration -= 1;
                }
                
            }
            bullet_particles.Update(worldCollision, Vector2.Zero);

           

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            //This will clear the data in the lightingBuffer, and build the occlusion data for lights
            lightingBuffer.Begin();
            lightingBuffer.ClearShadowCasters();
            // Shadow casters are placed in buffer space by subtracting the camera position; the
            // extra offset of just under one pixel lines them up with the drawn tiles.
            tileMapGround.CreateShadowCasters(lightingBuffer, -topLeft - new Vector2(0.99f,0.99f));

            //This draws all of the lights on the screen
            lightingBuffer.ClearLighting(ambientLight);

            // The light is placed roughly at the centre of the player sprite and converted from
            // world to buffer coordinates.
            lightingBuffer.RenderLight(player.collider.rectanglePosition + new Vector2(3.5f, 6) - topLeft, 100, Color.White * 0.5f);
            if (player.JetPackOn)
            {
                // The radius varies randomly between 20 and 50 each frame, so the jetpack glow
                // flickers.
                lightingBuffer.RenderLight(player.collider.rectanglePosition + new Vector2(3.5f, 6) - topLeft, 20 + (float)rand.NextDouble() * 30f, Color.Orange, 2);
            }
            // Lighting must be finished before the colour buffer is drawn, because Apply uses this
            // frame's result.
            lightingBuffer.End();

            //This prepares the screenbuffer for drawing our scene to it.
            colourBuffer.Begin();
            GraphicsDevice.Clear(Color.Black);

            //Draws the player and the tilemap to the scene.
            spriteBatch.Begin();
            //Draw background
            spriteBatch.Draw(background, Vector2.Zero, Color.White);
            // Only the background and the wall tiles are drawn before the lighting is applied, so
            // they are the only layers it darkens.
            tileMapWalls.Draw(topLeft, spriteBatch, Color.White);
                        
            spriteBatch.End();

            //Apply lighting buffer after we've drawn entities on, but before we draw entities we don't want lit...
            lightingBuffer.Apply();  

            //...like the particle system
            spriteBatch.Begin();
            tileMapGround.Draw(topLeft, spriteBatch, Color.White);
            bullet_particles.Draw(spriteBatch, -topLeft);
            for (int iteration = 0; iteration < bullet_colliders.Count; iteration++)
            {
                spriteBatch.Draw(bullet, bullet_colliders[iteration].rectanglePosition - topLeft, Color.White);
            }
            spriteBatch.End();

            // This batch sorts back-to-front and blends without premultiplied alpha, so the
            // player's sprite textures must not be premultiplied.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
            player.Draw(this, topLeft, spriteBatch);
            spriteBatch.End();

            

            //This puts our scene on the screen. The "scale" drawing effect will magnify our colourBuffer and stretch it out to the size of the real screen.
            colourBuffer.End();
            // The low-resolution buffer is drawn at the top-left and stretched by the whole-number
            // scale factor to fill the window.
            colourBuffer.Draw(Vector2.Zero, scaleFactor, Color.White);



            base.Draw(gameTime);
        }
    }
}
