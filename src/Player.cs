/*
 * A keyboard-driven platformer character. Each frame Update builds one acceleration from gravity,
 * left/right input, a grounded jump and a fuel-limited jetpack, applies it to the dynamic
 * collider, and lets the collision map move and resolve that collider. Afterwards it picks one of
 * eight animations from ground contact, the held direction keys and vertical velocity. Jetpack
 * thrust also spawns fire and smoke particles, which Update advances and Draw renders under the
 * sprite, all shifted by the camera offset. When alive is false, Update only damps and collides
 * the body and shows a fall pose.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XnaGameSoup;

public class Player
{
    public bool JetPackOn;

    public Texture2D texture;

    public SoupDynamicCollider collider;

    public SoupAnimationPlayer animPlayer;

    public bool lookRight;

    public SoupAnimation animRunLeft;
    public SoupAnimation animRunRight;
    public SoupAnimation animStandLeft;
    public SoupAnimation animStandRight;
    public SoupAnimation animJumpLeft;
    public SoupAnimation animJumpRight;
    public SoupAnimation animFallLeft;
    public SoupAnimation animFallRight;

    private SoupAnimation currentAnimation;

    public SoupParticleSystem particles;
    public SoupParticleSystem smokeParticles;

    public bool alive = true;

    public float deadfall;
    /// <summary>
    /// Becomes true only in a frame where isKeyPressed(Up) is true, and is cleared in any frame
    /// where the jetpack branch is not taken.
    /// </summary>
    private bool offground = false;
    /// <summary>
    /// Drains 0.005 per thrust frame, so a full tank gives about 200 frames of thrust. It regains
    /// 0.0025 per idle frame, capped at 1, and refills completely while grounded.
    /// </summary>
    private float fuel = 1.0f;

    public Player(Texture2D texture, Vector2 startPosition, Texture2D fire, Texture2D smoke)
    {
        particles = new SoupParticleSystem(fire, 2);
        smokeParticles = new SoupParticleSystem(smoke, 4);

        this.texture = texture;
        // The 10x15 body matches the 10x15 frame size given to the animation player below, so the
        // sprite is drawn exactly over the collision box.
        collider = new SoupDynamicCollider(new Rectangle((int)startPosition.X, (int)startPosition.Y, 10, 15),
            new Vector2(1.25f, 5), Vector2.Zero, Vector2.Zero);
        lookRight = true;

        animPlayer = new SoupAnimationPlayer(texture, 10, 15);

        // create the animations

        animRunLeft = new SoupAnimation(new SoupAnimationFrame(0, 1, 5), new SoupAnimationFrame(1, 1, 5),
                                                   new SoupAnimationFrame(2, 1, 5), new SoupAnimationFrame(3, 1, 5),
                                                   new SoupAnimationFrame(4, 1, 5), new SoupAnimationFrame(5, 1, 5));
        animRunRight = new SoupAnimation(new SoupAnimationFrame(0, 2, 5), new SoupAnimationFrame(1, 2, 5),
                                                   new SoupAnimationFrame(2, 2, 5), new SoupAnimationFrame(3, 2, 5),
                                                   new SoupAnimationFrame(4, 2, 5), new SoupAnimationFrame(5, 2, 5));
        animStandLeft = new SoupAnimation(new SoupAnimationFrame(1, 0, 10));
        animStandRight = new SoupAnimation(new SoupAnimationFrame(0, 0, 10));
        animJumpLeft = new SoupAnimation(new SoupAnimationFrame(3, 0, 10));
        animJumpRight = new SoupAnimation(new SoupAnimationFrame(2, 0, 10));
        animFallLeft = new SoupAnimation(new SoupAnimationFrame(5, 0, 10));
        animFallRight = new SoupAnimation(new SoupAnimationFrame(4, 0, 10));

        // Must name the animation passed to Play, or PlayAnimation's comparison would skip or
        // repeat a switch wrongly.
        currentAnimation = animRunRight;

        animPlayer.Play(animRunRight, true);

        // Caps speed at 2.5 on each axis, whatever acceleration the input adds.
        collider.maxVelocity = new Vector2(2.5f, 2.5f);
    }

    public void PlayAnimation(SoupAnimation anim)
    {
        // Update calls this every frame, so the guard calls Play only when the chosen animation
        // actually changes.
        if (currentAnimation != anim)
        {
            currentAnimation = anim;
            animPlayer.Play(anim, true);
        }
    }

    public void Update(GameSoup game, SoupKeyboard keyboard, SoupCollisionMap collisionMap)
    {
        //accelerate the character left or right
        //pressing Left will give a negative vector on the x axis

        if (alive)
        {
            // Ground and air acceleration are currently equal, so steering works the same mid-air.
            Vector2 accel = new Vector2(0.15f, 0);
            Vector2 accelInAir = new Vector2(0.15f, 0);
            Vector2 jumpImpulse = new Vector2(0, -1.5f);
            float airResistance = 0.8f;

            //the input acceleration - starts with gravity pulling down
            Vector2 inputAcceleration = new Vector2(0, 0.1f);

            // Holding both Left and Right adds and subtracts the same amount, giving no horizontal
            // push.
            if (keyboard.isKeyDown(Keys.Left))
            {
                if (collider._touchingBottom)
                {
                    inputAcceleration -= accel;
                }
                else
                {
                    inputAcceleration -= accelInAir;
                }
            }

            if (keyboard.isKeyDown(Keys.Right))
            {
                if (collider._touchingBottom)
                {
                    inputAcceleration += accel;
                }
                else
                {
                    inputAcceleration += accelInAir;
                }
            }

            if (keyboard.isKeyPressed(Keys.Up))
            {
                //jump if we're on the ground
                if (collider._touchingBottom)
                {
                    // Added on top of gravity, so a jump frame's vertical acceleration is 0.1 -
                    // 1.5 = -1.4.
                    inputAcceleration += jumpImpulse;
                }
            }

            //detect if we're not on grond on our own, so we don't allow double jumps. 
            //don't allow jetpack until we take off, otherwise double jump!
            if (!offground && keyboard.isKeyPressed(Keys.Up))
            {
                offground = true;
            }

            // If offground is set while still on the ground, this test fails and the else branch
            // clears it in the same frame. Thrust therefore needs a frame where isKeyPressed(Up)
            // is true while airborne, then Up held.
            if (keyboard.isKeyDown(Keys.Up) && !collider._touchingBottom && offground && fuel > 0)
            {
                inputAcceleration += new Vector2(0, -0.2f); //for jetpack
                fuel -= 0.005f;

                Rectangle flamepos = collider.rectangle;
                // Shrinking the 10x15 body by 4 on every side leaves a 2x7 box; moving it down 6
                // puts the emitter near the bottom centre.
                flamepos.Inflate(-4, -4);
                flamepos.Y += 6;
                particles.Spawn(1, flamepos, new Vector2(-0.3f, 1f), new Vector2(0.3f, 1f), Vector2.One * 5, 5, 10, 0, 180, true, Vector2.One * 0.5f, Vector2.One, 1.0f, 0.0f);

                // Rebuilt from the collider because the previous copy was already adjusted;
                // Rectangle is a struct, so the collider's own rectangle is untouched.
                flamepos = collider.rectangle;
                flamepos.Inflate(-4, -4);
                flamepos.Y += 6;
                smokeParticles.Spawn(1, flamepos, new Vector2(-0.3f, 1.2f), new Vector2(0.3f, 1.2f), Vector2.One * 5, 8, 13, 0, 180, true, Vector2.One * 0.5f, Vector2.One, 0.5f, 0.0f);
                
                JetPackOn = true;
            }
            else
            {
                offground = false; //after jump and land, clear it
                // Regeneration runs at half the drain rate and is clamped so fuel never exceeds 1.
                fuel += 0.0025f;
                if (fuel > 1)
                {
                    fuel = 1;
                }
                JetPackOn = false;
            }

            // Checked after the regen step, so landing restores full fuel at once rather than
            // gradually.
            if (collider._touchingBottom)
            {
                fuel = 1.0f;
            }

            // update our physics

            //slow the character down in the x direction
            collider.ApplyResistanceX(airResistance);

            //apply gravity and input
            collider.ApplyAcceleration(inputAcceleration);

            //update the player's physics, and all collisions
            collisionMap.UpdateDynamicCollider(collider);

            // update our animations

            if (keyboard.isKeyDown(Keys.Left) || keyboard.isKeyDown(Keys.Right))
            {
                //if we're going right, look right
                if (collider.velocity.X > 0)
                {
                    // Facing changes only while a direction key is held and the body is actually
                    // moving, so a stop against a wall keeps the previous facing.
                    lookRight = true;
                }
                else if (collider.velocity.X < 0)
                {
                    lookRight = false;
                }
            }

            // Uses the contact flag produced by the collision update above, so the pose reflects
            // this frame's resolved position.
            if (collider._touchingBottom)
            {
                //if grounded
                if (keyboard.isKeyDown(Keys.Left) && !keyboard.isKeyDown(Keys.Right))
                {
                    //moving left
                    PlayAnimation(animRunLeft);
                }
                else if (keyboard.isKeyDown(Keys.Right) && !keyboard.isKeyDown(Keys.Left))
                {
                    PlayAnimation(animRunRight);
                }
                else
                {
                    //not moving
                    if (lookRight)
                    {
                        // The standing branch also covers both direction keys held together, using
                        // the last facing.
                        PlayAnimation(animStandRight);
                    }
                    else
                    {
                        PlayAnimation(animStandLeft);
                    }
                }
            }
            else
            {
                //in the air
                if (collider.velocity.Y < 0)
                {
                    //going up
                    if (lookRight)
                    {
                        // Negative Y velocity means moving up the screen; zero velocity counts as
                        // falling.
                        PlayAnimation(animJumpRight);
                    }
                    else
                    {
                        PlayAnimation(animJumpLeft);
                    }
                }
                else
                {
                    //going down
                    if (lookRight)
                    {
                        PlayAnimation(animFallRight);
                    }
                    else
                    {
                        PlayAnimation(animFallLeft);
                    }
                }
            }

            // Particles advance only while alive; after death they stay frozen but Draw still
            // renders them.
            smokeParticles.Update(collisionMap, Vector2.Zero);
            particles.Update(collisionMap, Vector2.Zero);
            
            // update the animation player
            animPlayer.Update();
        }
        else
        {
            // set the player to play its death animation

            //slow him down
            collider.ApplyResistance(0.9f);

            // The dead branch adds no gravity or input, so the body only slows under the 0.9
            // resistance while still colliding with the map.
            collisionMap.UpdateDynamicCollider(collider);

            //update his animation
            if (lookRight)
            {
                PlayAnimation(animFallRight);
            }
            else
            {
                PlayAnimation(animFallLeft);
            }
        }
    }

    public void Draw(GameSoup game, Vector2 offset, SpriteBatch spriteBatch)
    {
        // Collider coordinates are in world space; subtracting the offset converts them to screen
        // space.
        Rectangle rect = collider.rectangle;

        // Both particle systems are drawn before the sprite, so the character appears on top of
        // the flame and smoke.
        smokeParticles.Draw(spriteBatch, -offset);
        particles.Draw(spriteBatch, -offset);
        
        // Each offset component is truncated toward zero before the integer position is added, so
        // fractional camera offsets snap to whole pixels.
        animPlayer.Draw(spriteBatch,
            new Rectangle(
                (int)(-offset.X) + rect.X,
                (int)(-offset.Y) + rect.Y,
                rect.Width,
                rect.Height),
            Color.White);
    }
}
