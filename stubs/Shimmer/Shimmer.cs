// Stand-in for Shimmer: the app imports the namespace but uses nothing from it; this type only
// makes the namespace exist.
namespace Shimmer
{
    public static class Placeholder
    {
    }
}
