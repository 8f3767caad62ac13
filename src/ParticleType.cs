/*
 * Enumerates seven particle kinds, SMOKE through SPARK, valued zero to six by declaration order.
 */
namespace Primeval
{
    enum ParticleType
    {
        SMOKE,
        FLAME,
        FRAG1,
        FRAG2,
        FRAG3,
        SHARD,
        SPARK
    };
}
