/*
 * A projectile drawn as a round sprite whose size on screen follows a per-instance radius. The
 * radius is 10 unless it is passed to the constructor that also takes an owner.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Primeval
{
    class Bullet : Projectile
    {
        protected override float radius { get { return gunRadius; } }
        float gunRadius;
        public Bullet(float velocity, float damage, Vector2 direction) : base(velocity, damage, direction)
        {
            gunRadius = 10;
        }

        public Bullet(float velocity, float damage, float radius, Vector2 direction, Bot owner) : base(velocity, damage, direction, owner)
        {
            gunRadius = radius;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The origin is the texture centre, and the scale radius*2/width makes the sprite
            // exactly one diameter wide; e.g. radius 10 on a 40 px texture gives scale 0.5.
            spriteBatch.Draw(bullet, Game1.TransformToDraw(position), null, Color.White, 0, new Vector2(bullet.Width, bullet.Height) / 2, radius * 2 / bullet.Width, 0, 1);
        }
    }
}
