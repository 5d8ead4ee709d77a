/*
 * Declares an empty Program class with no members and no entry point.
 */
namespace FMiTunesLib
{
    class Program
    {
    }
}
