/*
 * Declares an empty class with no fields or methods.
 */
namespace Pelranix.BelteDex.parts
{
    class BelteDexHomePage
    {
    }
}
