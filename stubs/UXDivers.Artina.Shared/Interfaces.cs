// Stand-in for UXDivers.Artina.Shared (Grial): the app imports this namespace but uses nothing
// from it; this type only makes the namespace exist.
namespace UXDivers.Artina.Shared.Interfaces
{
    public static class Placeholder
    {
    }
}
