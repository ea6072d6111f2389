// Stand-in for Sharpnado.MaterialFrame: the library start-up call. Nothing needs setting up
// here, as no blur is drawn.
namespace Sharpnado.MaterialFrame
{
    public static class Initializer
    {
        public static void Initialize()
        {
        }
    }
}
