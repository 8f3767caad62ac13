using System;
using System.IO;
using System.Collections.Generic;

namespace Primeval
{
    class Genome
    {
        /// <summary>
        /// Every fresh genome gets exactly this many regular atoms.
        /// </summary>
        const int spawnAtoms = 10;

        //Atoms in genomes are the things that are randomized at the beginning, that stick around until they die, and mutate in very specific ways when they are inherited
        public List<Atom> atoms;
        //These aren't like the other atoms at all, and represent the color, aggression, jink, and frequency and amplitude of the sine wave that orchestates a very large part
        //of a bot's behavior.
        public List<Atom> mandatoryAtoms;

        public string name;

        public int Length
        {
            get { return atoms.Count; }
        }

        //Higher mutation rate generally means higher disparity between members of a batch, at the cost of having a (much) harder time staying around as the genes go crazy.
        float mutationRate = 0.12f;

        public Genome()
        {
            atoms = new List<Atom>();
            mandatoryAtoms = new List<Atom>();
        }

        //Ideally, you'd want to start with 5-15 atoms and a random distribution of mandatory atoms.
        public Genome Spawn()
        {
            // This appends to the existing lists, so calling Spawn twice doubles both of them.
            for (int i = 0; i < spawnAtoms; i++)
                AddAtom(new Atom().Spawn());
            mandatoryAtoms.Add(new Atom().Spawn(AtomType.COLOR));
            mandatoryAtoms.Add(new Atom().Spawn(AtomType.AGGRO));
            mandatoryAtoms.Add(new Atom().Spawn(AtomType.JINK));
            mandatoryAtoms.Add(new Atom().Spawn(AtomType.FREQ));
            mandatoryAtoms.Add(new Atom().Spawn(AtomType.AMP));

            return this;
        }

        public void AddAtom(Atom atom)
        {
            atoms.Add(atom);
        }

        public void AddMandatoryAtom(Atom atom)
        {
            mandatoryAtoms.Add(atom);
        }

        //Returns a mutated copy of itself.
        public Genome Mutate()
        {
            Genome mutation = new Genome();

            // Replacing an atom keeps its slot, so the regular atom count never shrinks here.
            for (int i = 0; i < atoms.Count; i++)
            {
                if (Game1.random.NextDouble() <= mutationRate) //Every atom has mutationRate of being replaced outright
                    mutation.AddAtom(new Atom().Spawn());
                else
                    mutation.AddAtom(atoms[i].Mutate()); //If that doesn't happen, there's still the chance that it's value and/or type will change
            }

            // The only growth step: at most one extra atom per generation, with mutationRate
            // chance.
            if (Game1.random.NextDouble() <= mutationRate) //This gives the potential for a brand new atom to appear every generation (although it still has mutationRate of sticking around)
                mutation.AddAtom(new Atom().Spawn());

            for (int i = 0; i < mandatoryAtoms.Count; i++) //The mandatory atoms work by the same principle
            {
                // A replacement keeps the old atom's type, so each mandatory slot keeps its
                // meaning and order.
                if (Game1.random.NextDouble() <= mutationRate)
                    mutation.AddMandatoryAtom(new Atom().Spawn(mandatoryAtoms[i].type));
                else
                    mutation.AddMandatoryAtom(mandatoryAtoms[i].Mutate());
            }

            return mutation;
        }

        //Returns a combination of this and another genome
        public Genome Cross(Genome other)
        {
            Genome offspring = new Genome();

            // Past the end of the shorter parent, picking that parent adds nothing. With lengths
            // 10 and 14, each of the last 4 slots survives with even odds, giving 10 to 14 atoms.
            for (int i = 0; i < Math.Max(other.Length, Length); i++)
            {
                if (Game1.random.Next(2) == 0)
                {
                    if (i < other.Length)
                        offspring.AddAtom(other.atoms[i]);
                }
                else
                {
                    if (i < Length)
                        offspring.AddAtom(atoms[i]);
                }
            }
            // Slots are paired by index. The other genome needs at least as many mandatory atoms
            // as this one, or the indexer throws.
            for (int i = 0; i < mandatoryAtoms.Count; i++)
            {
                if (Game1.random.Next(2) == 0)
                    offspring.AddMandatoryAtom(other.mandatoryAtoms[i]);
                else
                    offspring.AddMandatoryAtom(mandatoryAtoms[i]);
            }

            return offspring;
        }

        //Parses a binary .product file
        public static Genome Read(string file)
        {
            Genome r = new Genome();

            r.name = Path.GetFileNameWithoutExtension(file);

            BinaryReader reader = new BinaryReader(new FileStream(file, FileMode.Open));
            // The version is read but ignored. The field order must match Write: version, atom
            // count, atoms, mandatory count, mandatory atoms.
            reader.ReadInt32(); //version

            int atomCount = reader.ReadInt32();
            for (int i = 0; i < atomCount; i++)
                r.AddAtom(Atom.Read(reader));

            int mandCount = reader.ReadInt32();
            for (int i = 0; i < mandCount; i++)
                r.AddMandatoryAtom(Atom.Read(reader));

            reader.Close();

            return r;
        }

        //Exports to .product
        public void Write(string file)
        {
            BinaryWriter writer = new BinaryWriter(new FileStream(file, FileMode.Create));
            // Format version, skipped by Read.
            writer.Write(1);
            writer.Write(atoms.Count);

            for (int i = 0; i < atoms.Count; i++)
                atoms[i].Write(writer);

            writer.Write(mandatoryAtoms.Count);
            for (int i = 0; i < mandatoryAtoms.Count; i++)
                mandatoryAtoms[i].Write(writer);

            writer.Close();
        }
    }
}
