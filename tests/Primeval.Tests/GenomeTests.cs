/*
 * Checks the genome rules on the shared game: a spawned genome's size, atom order and value range,
 * a write and read through a product file, and what Cross and Mutate keep. Atoms and genomes are
 * compared through Describe. It turns each atom into its type and its key=value pairs, and each
 * genome into its atoms, a "|" and its mandatory atoms. Equality therefore means the same content
 * in the same order, not the same objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Primeval;
using Xunit;

namespace Primeval.Tests
{
    // The product file format and the genetic rules that the rounds, the export and the Products screen rest on.
    public class GenomeTests
    {
        static readonly AtomType[] mandatory = { AtomType.COLOR, AtomType.AGGRO, AtomType.JINK, AtomType.FREQ, AtomType.AMP };

        [Fact]
        public void A_product_written_and_read_back_keeps_its_atoms_and_takes_its_name_from_the_file()
        {
            // Reading Lab.Game runs Lab's static constructor, which starts the game in a temporary
            // working directory before anything is spawned.
            Assert.NotNull(Lab.Game);
            Genome genome = new Genome().Spawn();
            // A new temporary directory keeps this file name free on every run; the name has
            // spaces, and the genome read back must keep them.
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Frame Bot Cyan.product");

            genome.Write(file);
            Genome read = Genome.Read(file);

            Assert.Equal("Frame Bot Cyan", read.name);
            Assert.Equal(Describe(genome), Describe(read));
        }

        [Fact]
        public void A_spawned_genome_has_ten_atoms_and_the_five_mandatory_ones_in_order_with_values_from_2_to_101()
        {
            Assert.NotNull(Lab.Game);
            Genome genome = new Genome().Spawn();

            Assert.Equal(10, genome.Length);
            Assert.Equal(mandatory, genome.mandatoryAtoms.Select(a => a.type));
            // Both the ordinary and the mandatory atoms are checked, each value cast to int, so a
            // fractional value is judged by its whole part.
            Assert.All(genome.atoms.Concat(genome.mandatoryAtoms).SelectMany(a => a.values.Values),
                v => Assert.InRange((int)v, 2, 101));
        }

        [Fact]
        public void Cross_takes_each_atom_from_one_parent_at_its_place_and_keeps_the_mandatory_atoms_in_order()
        {
            Assert.NotNull(Lab.Game);
            Genome mother = new Genome().Spawn();
            Genome father = new Genome().Spawn();
            // Two extra atoms make the father the longer parent, which is why the child's length
            // is checked between the mother's and the father's.
            father.AddAtom(new Atom().Spawn());
            father.AddAtom(new Atom().Spawn());

            for (int n = 0; n < 20; n++)
            {
                Genome child = mother.Cross(father);

                Assert.InRange(child.Length, mother.Length, father.Length);
                // Only the places that both parents have are checked; atoms past the mother's
                // length are not.
                for (int i = 0; i < mother.Length; i++)
                    Assert.True(Same(child.atoms[i], mother.atoms[i]) || Same(child.atoms[i], father.atoms[i]));
                Assert.Equal(mandatory, child.mandatoryAtoms.Select(a => a.type));
                for (int i = 0; i < mandatory.Length; i++)
                    Assert.True(Same(child.mandatoryAtoms[i], mother.mandatoryAtoms[i]) || Same(child.mandatoryAtoms[i], father.mandatoryAtoms[i]));
            }
        }

        [Fact]
        public void Mutate_keeps_the_length_or_adds_one_atom_and_keeps_every_atom_type_with_its_own_values()
        {
            Assert.NotNull(Lab.Game);
            Genome genome = new Genome().Spawn();

            for (int n = 0; n < 20; n++)
            {
                Genome mutation = genome.Mutate();

                Assert.InRange(mutation.Length, genome.Length, genome.Length + 1);
                Assert.Equal(mandatory, mutation.mandatoryAtoms.Select(a => a.type));
                foreach (Atom atom in mutation.atoms.Concat(mutation.mandatoryAtoms))
                    Assert.Equal(new Atom().Spawn(atom.type).values.Keys.OrderBy(k => k), atom.values.Keys.OrderBy(k => k));
                Assert.NotNull(new Bot().Spawn(mutation).Genome.name);
            }
            // The bots spawned in the loop stay in Bot's shared list until this reset, and later
            // tests count that list.
            Bot.Reset();
        }

        static bool Same(Atom a, Atom b)
        {
            return Describe(a) == Describe(b);
        }

        static string Describe(Atom atom)
        {
            return atom.type + ":" + string.Join(",", atom.values.Select(v => v.Key + "=" + (int)v.Value));
        }

        internal static List<string> Describe(Genome genome)
        {
            return genome.atoms.Select(Describe).Append("|").Concat(genome.mandatoryAtoms.Select(Describe)).ToList();
        }
    }
}
