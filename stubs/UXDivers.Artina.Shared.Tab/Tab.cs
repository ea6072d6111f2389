// Stand-in for UXDivers.Artina.Shared.Tab (Grial): the app imports UXDivers.Artina.Shared.Tab
// but uses nothing from it; this type only makes the namespace exist.
namespace UXDivers.Artina.Shared.Tab
{
    public static class Placeholder
    {
    }
}
