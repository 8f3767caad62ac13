/*
 * Atom stores one gene: a type and a dictionary of named integer ratings that weapon constructors
 * read by key. Spawn picks the type, either at random or as given, and FillValues then fills in
 * that type's keys with random ratings. Mutate copies an atom and re-rolls each rating on its own,
 * with probability mutationRate. Write and Read use one binary layout, so Read can only consume
 * what Write produced. AtomValue wraps an int and converts both ways implicitly, so ratings read
 * directly as ints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Primeval {
    class AtomValue {
        public int value;

        public static implicit operator int(AtomValue av) {
            return av.value;
        }

        public static implicit operator AtomValue(int val) {
            return new AtomValue(val);
        }

        public AtomValue() {
            // Random.Next(100) returns 0 to 99, so a fresh rating lies between 2 and 101, and
            // Math.Log(rating, 8) in the weapon stats is then at least one third.
            this.value = Game1.random.Next(100) + 2;
        }
        public AtomValue(int val) {
            this.value = val;
        }
    }

    struct Atom {
        const int atomCount = 8;
        const int mandatoryAtomCount = 5;
        public const float mutationRate = 0.1f;

        public AtomType type;
        public Dictionary<string, AtomValue> values;

        /// <summary>
        /// Atom is a struct, so Spawn overwrites the fields of the variable it is called on and
        /// returns a copy. Both copies refer to the same values dictionary.
        /// </summary>
        public Atom Spawn() {
            values = new Dictionary<string, AtomValue>();
            // Random.Next(8) yields 0 to 7, so this overload can only pick the AtomType members
            // with those numeric values.
            type = (AtomType)Game1.random.Next(atomCount);
            FillValues();
            return this;
        }

        public Atom Spawn(AtomType type)
        {
            values = new Dictionary<string, AtomValue>();
            this.type = type;
            FillValues();
            return this;
        }

        public void FillValues()
        {

            // Each case adds fresh random ratings under fixed keys that weapon constructors look
            // up by name. Gun, for example, needs all six GUN keys. Any other type gets an empty
            // dictionary. Dictionary.Add throws on a key that is already present, so calling
            // FillValues twice on one atom fails.
            switch (type)
            {
                case AtomType.SPEED:
                case AtomType.HEALTH:
                case AtomType.AGILITY:
                case AtomType.SMALLNESS:
                    values.Add("value", new AtomValue());
                    break;
                case AtomType.ARMOR:
                    values.Add("size", new AtomValue());
                    values.Add("thickness", new AtomValue());
                    values.Add("health", new AtomValue());
                    values.Add("armor", new AtomValue());
                    values.Add("direction", new AtomValue());
                    values.Add("distance", new AtomValue());
                    break;
                case AtomType.GUN:
                    values.Add("spread", new AtomValue());
                    values.Add("fspeed", new AtomValue());
                    values.Add("pspeed", new AtomValue());
                    values.Add("damage", new AtomValue());
                    values.Add("clipsize", new AtomValue());
                    values.Add("reloadspeed", new AtomValue());
                    break;
                    case AtomType.LASER:
                    values.Add("duration", new AtomValue());
                    values.Add("cooldown", new AtomValue());
                    values.Add("damage", new AtomValue());
                    values.Add("arcstart", new AtomValue());
                    values.Add("arcend", new AtomValue());
                    values.Add("r", new AtomValue());
                    values.Add("g", new AtomValue());
                    values.Add("b", new AtomValue());
                    break;
                    case AtomType.ROCKET:
                    values.Add("fspeed", new AtomValue());
                    values.Add("maxspeed", new AtomValue());
                    values.Add("agility", new AtomValue());
                    values.Add("damage", new AtomValue());
                    values.Add("direction", new AtomValue());
                    values.Add("pollution", new AtomValue());
                    break;
                case AtomType.COLOR:
                    values.Add("r", new AtomValue());
                    values.Add("g", new AtomValue());
                    values.Add("b", new AtomValue());
                    break;
                        case AtomType.AGGRO:
                    values.Add("value", new AtomValue());
                    break;
                        case AtomType.JINK:
                    values.Add("value", new AtomValue());
                    break;
                        case AtomType.FREQ:
                    values.Add("value", new AtomValue());
                    break;
                        case AtomType.AMP:
                    values.Add("value", new AtomValue());
                    break;
                default:
                    break;
            }
        }

        public void AddValue(string key, AtomValue value) {
            values.Add(key, value);
        }

        /// <summary>
        /// The child keeps the parent's type and keys. Each key re-rolls when NextDouble() is at
        /// most 0.1. A key that is not re-rolled shares the parent's AtomValue object, so changing
        /// its value field affects both atoms.
        /// </summary>
        public Atom Mutate() {
            Atom c = new Atom();
            c.values = new Dictionary<string, AtomValue>();
            c.type = type;
            foreach (string s in values.Keys) {
                if (Game1.random.NextDouble() <= Atom.mutationRate) {
                    c.AddValue(s, new AtomValue());
                } else {
                    c.AddValue(s, values[s]);
                }
            }
            return c;
        }

        /// <summary>
        /// Layout: int type, int count, then for each entry a length-prefixed string key followed
        /// by an int rating, in dictionary enumeration order.
        /// </summary>
        public void Write(BinaryWriter writer) {
            writer.Write((int)type);
            writer.Write(values.Count);
            foreach (KeyValuePair<string, AtomValue> pair in values) {
                writer.Write(pair.Key);
                writer.Write((int)pair.Value);
            }
        }

        public static Atom Read(BinaryReader reader) {
            Atom n = new Atom();
            n.values = new Dictionary<string, AtomValue>();
            n.type = (AtomType)reader.ReadInt32();
            int c = reader.ReadInt32();
            for (int i = 0; i < c; i++) {
                // The implicit int-to-AtomValue conversion wraps each rating. A key repeated in
                // the stream makes Add throw.
                n.AddValue(reader.ReadString(), reader.ReadInt32());
            }
            return n;
        }
    }
}
