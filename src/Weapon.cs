/*
 * Weapon is the base for bot weapons. It keeps the owning Bot for subclasses to aim and spawn
 * from, requires Update and Draw, and offers an optional Kill hook that does nothing by default.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Primeval {
    abstract class Weapon {
        protected Bot owner;

        public abstract void Update(GameTime gameTime);
        public abstract void Draw(SpriteBatch spriteBatch);

        public Weapon(Bot owner) {
            this.owner = owner;
        }

        public virtual void Kill() {
        }
    }
}
