/*
 * Six x/y positions, paired by index in two rows of three, and a 384x216 size.
 */
namespace BDWriter
{
    class MenuCoordinates
    {
        static public int[] xLocation = { 231, 773, 1314, 231, 773, 1314 };
        static public int[] yLocation = { 293, 293, 293, 583, 583, 583 };

        static public int videoWidth = 384;
        static public int videoHeight = 216;
    }
}
