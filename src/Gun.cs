/*
 * Gun turns six ratings into firing stats through log-scaled properties and shoots bursts from its
 * owner toward the player. Each Update counts down both the shot cooldown and the reload timer,
 * and it fires only when both have run out. A burst fans SpreadCount bullets around the aim line
 * and uses one round from the clip. An empty clip is refilled at once, but the reload delay then
 * blocks firing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace Primeval
{
    class Gun : Weapon {
        private int spreadRating, fspeedRating, pspeedRating, damageRating, clipRating, reloadRating;
        private TimeSpan currentCooldown, currentReloadTime;
        private int currentClip;

        public int SpreadCount {
            // A rating of 2 to 101 divided by 20 gives 0 to 5 bullets. With a rating under 20 a
            // shot spawns no bullets but still uses a round and restarts the cooldown.
            get { return spreadRating / 20; }
        }
        public float SpreadDist {
            // The remainder, 0 to 19, divided by 30 gives an angle step of 0 to about 0.63 radians
            // between neighbouring bullets.
            get { return (spreadRating % 20) / 30.0f; }
        }
        public TimeSpan Cooldown {
            // Example: fspeed 64 gives log8 = 2, so the cooldown is 0.3 s.
            get { return TimeSpan.FromSeconds(0.6f / (float)Math.Log(fspeedRating, 8)); } //low fspeed -> long cooldown!!
        }
        public float ProjectileVelocity {
            get { return 350 * (float)Math.Log(pspeedRating, 8); }
        }
        public float ProjectileDamage {
            get { return 2.0f * (float)Math.Log(damageRating, 8); }
        }
        public int ClipSize { //from 1 to 10.
            // Ceiling of rating/11. For example, 50/11 ≈ 4.55 gives a clip of 5.
            get { return (int)Math.Ceiling(clipRating / 11.0f); }
        }
        public TimeSpan ReloadTime {
            get { return TimeSpan.FromSeconds(5.0f / (float)Math.Log(reloadRating, 8)); }
        }

        public float Radius {
            // Radius grows with damage. Damage rating 64 gives damage 2·2 = 4, and log9(4) ≈ 0.63
            // gives a radius of about 10.1.
            get { return (float)Math.Log(ProjectileDamage, 9) * 16; }
        }


        public Gun(Bot owner, Dictionary<string, AtomValue> values)
            : base(owner) {
            spreadRating = values["spread"];
            fspeedRating = values["fspeed"];
            pspeedRating = values["pspeed"];
            damageRating = values["damage"];
            clipRating = values["clipsize"];
            reloadRating = values["reloadspeed"];
            currentClip = ClipSize;
        }

        public override void Update(GameTime gameTime) {
            currentCooldown -= gameTime.ElapsedGameTime;
            currentReloadTime -= gameTime.ElapsedGameTime;
            if (currentCooldown <= TimeSpan.Zero && currentReloadTime <= TimeSpan.Zero) {
                // The aim angle is taken toward the player's position at the moment of firing, in
                // world coordinates.
                float d = (float)Math.Atan2(Game1.player.position.Y - owner.position.Y, Game1.player.position.X - owner.position.X);
                int o = 0;
                // o runs 0, -1, 1, -2, 2, …, so bullets alternate sides of the aim line. Three
                // bullets go at d, d−s and d+s, where s is SpreadDist.
                for (int r = 0; r < SpreadCount; r++)
                {
                    new Bullet(ProjectileVelocity, ProjectileDamage, Radius, new Vector2((float)Math.Cos(d + (o * SpreadDist)), (float)Math.Sin(d + (o * SpreadDist))), owner);
                    if (o == 0)
                        o = -1;
                    else if (o < 0)
                        o = -o;
                    else
                        o = -o - 1;
                }

                // One round is used per burst, whatever the bullet count.
                currentClip--;
                if (currentClip <= 0) {
                    currentClip = ClipSize;
                    currentReloadTime = ReloadTime;
                }

                currentCooldown = Cooldown;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
        }
    }
}
