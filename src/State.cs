/*
 * Enumerates four states, BREED, SPAWN, BATTLE and WAIT, valued zero to three in order.
 */
namespace Primeval
{
    enum State
    {
        BREED,
        SPAWN,
        BATTLE,
        WAIT
    };
}
