/*
 * RocketLauncher fires one homing Rocket from its owner each time its cooldown expires, launched
 * in a fixed world direction. Its stats come from ratings through log scales. currentCooldown
 * starts at zero, so the first rocket leaves on the first Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Primeval
{
    class RocketLauncher : Weapon {
        private int fspeedRating, maxspeedRating, accelerationRating, damageRating, directionRating, pollutionRating;
        private TimeSpan currentCooldown;

        public TimeSpan Cooldown {
            // Example: rating 64 gives 5/2 = 2.5 s between rockets.
            get { return TimeSpan.FromSeconds(5.0f / (float)Math.Log(fspeedRating, 8)); } //low fspeed -> long cooldown!!
        }
        public float RocketVelocity {
            get { return 300 * (float)Math.Log(maxspeedRating, 8); }
        }
        public float RocketAccel {
            get { return 600 * (float)Math.Log(accelerationRating, 8); }
        }
        public float RocketDamage {
            get { return 8.0f * (float)Math.Log(damageRating, 8); }
        }
        public double RocketDirection {
            // Rating·π/50 maps 2 to 101 onto about 0.13 to 6.35 rad, roughly a full circle. Aiming
            // at the player comes only from the rocket's steering.
            get { return directionRating * Math.PI / 50.0; }
        }
        public int PollutionInterval {
            // Milliseconds between smoke puffs: rating 2 gives 21, and 101 gives 70.
            get { return (int)(pollutionRating/2.0f + 20); }
        }
        public float Radius {
            // Example: damage rating 64 gives damage 16, and log7(16) ≈ 1.42 gives a radius of
            // about 17.1.
            get { return 12.0f * (float)Math.Log(RocketDamage, 7); }
        }

        public RocketLauncher(Bot owner, Dictionary<string, AtomValue> values)
            : base(owner) {
            fspeedRating = values["fspeed"];
            maxspeedRating = values["maxspeed"];
            accelerationRating = values["agility"];
            damageRating = values["damage"];
            directionRating = values["direction"];
            pollutionRating = values["pollution"];
        }

        public override void Update(GameTime gameTime) {
            currentCooldown -= gameTime.ElapsedGameTime;
            if (currentCooldown <= TimeSpan.Zero) {
                new Rocket(RocketVelocity, RocketDamage, Radius, new Vector2((float)Math.Cos(RocketDirection), (float)Math.Sin(RocketDirection)), owner, RocketAccel, PollutionInterval);
                currentCooldown = Cooldown;
            }
                
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
        }
    }
}
