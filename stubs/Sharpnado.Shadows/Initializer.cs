// Stand-in for Sharpnado.Shadows: the library start-up call. Nothing needs setting up here, as
// no shadows are drawn.
namespace Sharpnado.Shades
{
    public static class Initializer
    {
        public static void Initialize()
        {
        }
    }
}
