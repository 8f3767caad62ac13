/*
 * Short-lived sprite effects such as smoke, flame, fragments and sparks, kept in one static list.
 * Every constructor registers the new particle, so creating one is enough to make it live.
 * UpdateAll moves each particle by its velocity and acceleration and removes those whose life has
 * run out, and DrawAll renders the rest faded by their remaining life. The overloaded constructors
 * chain to the first, which sets a random spin and drift, and then override motion, colour, fade
 * mode or a trail of child particles.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Primeval
{
    class Particle
    {
        static List<Particle> particles = new List<Particle>();
        public static void Add(Particle p) { particles.Add(p); }
        public static void Reset() { particles.Clear(); }

        public static void UpdateAll(GameTime gameTime)
        {
            // Walking backward lets RemoveAt drop the current particle without skipping one, and
            // particles created during this pass land past the starting index, so they first
            // update on the next frame.
            for (int n = particles.Count - 1; n >= 0; n--)
            {
                particles[n].Update(gameTime);
                if (particles[n].Die)
                {
                    particles.RemoveAt(n);
                }
            }
        }

        public static void DrawAll(SpriteBatch spriteBatch)
        {
            for (int n = particles.Count - 1; n >= 0; n--)
            {
                particles[n].Draw(spriteBatch);
            }
        }

        public bool Die { get { return lifeTime <= TimeSpan.Zero; } }

        TimeSpan lifeTime, totalLifeTime;
        bool fadeInOut;
        ParticleType type;
        Vector2 position, velocity, acceleration;
        float rotation, rotationVelocity;
        bool spawns;
        ParticleType spawn;
        TimeSpan spawnInterval, currentSpawnInterval;

        Color color = Color.White;
        private static Texture2D[] image;
        float scale = 1;
        
        public Particle(ParticleType type, Vector2 position, TimeSpan lifeTime)
        {
            this.type = type;
            this.position = position;

            totalLifeTime = lifeTime;
            this.lifeTime = totalLifeTime;

            // The start angle is random in [0, 2π), and the spin is random in [-1.5, 1.5) radians
            // per second.
            rotation = (float)(Game1.random.NextDouble() * Math.PI * 2);
            rotationVelocity = ((float)Game1.random.NextDouble() - 0.5f) * 3;

            // Each component of the default drift is in [0, 25) and never negative; constructors
            // that take a velocity replace it.
            velocity = new Vector2((float)Game1.random.NextDouble() * 25, (float)Game1.random.NextDouble() * 25);

            Add(this);
        }

        public Particle(ParticleType type, Vector2 position, TimeSpan lifeTime, TimeSpan initLife)
            : this(type, position, lifeTime)
        {
            // Starting with less life than the total makes the particle begin part-faded; e.g.
            // with a total of 2 s and initLife of 1 s, it starts at half alpha under the linear
            // fade.
            this.lifeTime = initLife;
        }

        public Particle(ParticleType type, Vector2 position, Vector2 velocity, Vector2 gravity, TimeSpan lifeTime)
            : this(type, position, lifeTime)
        {
            // Set the properties of this particle's motion
            this.velocity = velocity;
            this.acceleration = gravity;
        }

        public Particle(ParticleType type, Vector2 position, Vector2 velocity, Vector2 gravity, TimeSpan lifeTime, float spin, Color color)
            : this(type, position, velocity, gravity, lifeTime)
        {
            rotationVelocity = spin;
            this.color = color;
        }

        public Particle(ParticleType type, Vector2 position, Vector2 velocity, Vector2 gravity, TimeSpan lifeTime, float spin, Color color, ParticleType spawns, TimeSpan interval, float scale) : 
            this(type, position, velocity, gravity, lifeTime, spin, color)
        {
            this.scale = scale;
            // currentSpawnInterval starts at zero, so the first child appears on the first Update.
            this.spawns = true;
            this.spawn = spawns;
            this.spawnInterval = interval;
        }

        public Particle(ParticleType type, Vector2 position, Vector2 velocity, Vector2 gravity, TimeSpan lifeTime, bool fadeInOut)
            : this(type, position, velocity, gravity, lifeTime)
        {
            this.fadeInOut = fadeInOut;
        }

        public static void LoadContent()
        {
            // Seven slots, indexed by the ParticleType value cast to int.
            image = new Texture2D[7];
            image[(int)ParticleType.SMOKE] = Game1.content.Load<Texture2D>("smoke");
            image[(int)ParticleType.FLAME] = Game1.content.Load<Texture2D>("flame");
            image[(int)ParticleType.FRAG1] = Game1.content.Load<Texture2D>("frag1");
            image[(int)ParticleType.FRAG2] = Game1.content.Load<Texture2D>("frag2");
            image[(int)ParticleType.FRAG3] = Game1.content.Load<Texture2D>("frag3");
            image[(int)ParticleType.SHARD] = Game1.content.Load<Texture2D>("shard");
            image[(int)ParticleType.SPARK] = Game1.content.Load<Texture2D>("spark");

        }

        public void Update(GameTime gameTime)
        {
            lifeTime -= gameTime.ElapsedGameTime;

            rotation += rotationVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Velocity is updated before position, so acceleration already affects this frame's
            // movement.
            velocity += acceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;
            position += velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

            currentSpawnInterval -= gameTime.ElapsedGameTime;
            if (currentSpawnInterval <= TimeSpan.Zero && spawns)
            {
                // Children use the basic constructor: 1 second of life, random drift and spin,
                // white, and a linear fade.
                new Particle(spawn, position, TimeSpan.FromSeconds(1));
                currentSpawnInterval = spawnInterval;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            float alpha;
            if (fadeInOut)
            {
                // Fade-in-out rises over the first half of life and falls over the second; e.g.
                // with 2 s total, alpha is 0.5 at 1.5 s left, 1 at 1 s and 0.5 at 0.5 s.
                if (lifeTime.TotalSeconds < totalLifeTime.TotalSeconds / 2)
                {
                    alpha = (float)(lifeTime.TotalSeconds / (totalLifeTime.TotalSeconds / 2));
                }
                else
                {
                    alpha = 1 - (float)((lifeTime.TotalSeconds - (totalLifeTime.TotalSeconds / 2)) / (totalLifeTime.TotalSeconds / 2));
                }
            }
            else
            {
                // The plain fade runs linearly from 1 at full life to 0 at death.
                alpha = (float)(lifeTime.TotalSeconds / totalLifeTime.TotalSeconds);
            }

            spriteBatch.Draw(
                image[(int)type], 
                Game1.TransformToDraw(position), 
                null, 
                new Color(color.R, color.G, color.B, (byte)(255f * alpha)),
                rotation, 
                new Vector2(image[(int)type].Width, image[(int)type].Height) / 2, 
                scale, 
                0, 
                1);
        }
    }
}
