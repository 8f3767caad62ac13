using System.IO;
using System.Linq;
using Primeval;
using Xunit;

namespace Primeval.Tests
{
    public class ProductFileTests
    {
        [Fact]
        public void A_product_written_and_read_back_keeps_its_atoms_and_takes_its_name_from_the_file()
        {
            Assert.NotNull(Lab.Game);
            Genome genome = new Genome().Spawn();
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Frame Bot Cyan.product");

            genome.Write(file);
            Genome read = Genome.Read(file);

            Assert.Equal("Frame Bot Cyan", read.name);
            Assert.Equal(genome.atoms.Select(Describe), read.atoms.Select(Describe));
            Assert.Equal(genome.mandatoryAtoms.Select(Describe), read.mandatoryAtoms.Select(Describe));
        }

        static string Describe(Atom atom)
        {
            return atom.type + ":" + string.Join(",", atom.values.Select(v => v.Key + "=" + (int)v.Value));
        }
    }
}
