/*
 * Names eleven greenhouse sockets, Entry1 as zero through Fertelizer as ten, so reordering members
 * changes each one's value.
 */
namespace Freeplay
{
    internal enum SocketsGreenhouse
    {
        Entry1,
        Entry2,
        Hydrophonic1,
        Hydrophonic2,
        Hydrophonic3,
        SeedMachine,
        SamplingMachine,
        Field1,
        Field2,
        Field3,
        Fertelizer,
    }
}
