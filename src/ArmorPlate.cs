using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Primeval
{
    class ArmorPlate
    {
        //The different stats of the plate. I feel that these variable names are fairly self explanatory.
        int sizeRating;
        int thicknessRating;
        int healthRating;
        int armorRating;
        int directionRating;
        int distanceRating;

        Bot owner;
        int currentHealth;
        
        public int Width
        {
            get{return sizeRating;}
        }

        //Yes I'm overriding the value. Deal with it.
        public int Thickness
        {
            // Integer division truncates toward zero, so a rating of 12 gives 2 and anything under
            // 5 gives 0.
            get { return thicknessRating / 5; }
        }

        public int Health
        {
            get{return healthRating;}
        }

        //Again, overriding the value.
        public int Armor
        {
            // Truncating division: a rating of 79 gives 1, and anything under 40 gives 0.
            get { return armorRating / 40; }
        }

        //This stuff is all relative to the owner's angle.
        public float Direction
        {
            // The rating is a fraction of a full turn in hundredths, so 25 gives a quarter turn
            // (Pi/2 radians).
            get { return (directionRating / 100f) * MathHelper.TwoPi; }
        }

        public float Distance
        {
            get { return distanceRating; }
        }

        /// <summary>
        /// All six keys must be present, or the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        public ArmorPlate(Bot owner, Dictionary<string, AtomValue> values)
        {
            this.owner = owner;
            //All data is sotred in the armor plates, which means that getting the stats when a plate is destroyed is very easy. It also means that I was lazy, 
            //but we didn't know that yet.
            sizeRating = values["size"];
            thicknessRating = values["thickness"];
            healthRating = values["health"];
            armorRating = values["armor"];
            directionRating = values["direction"];
            distanceRating = values["distance"];

            // A plate always starts at full health.
            currentHealth = Health;
        }

        public void Update(GameTime gameTime)
        {
        }

        public void Draw(SpriteBatch spriteBatch)
        {
        }
    }
}
