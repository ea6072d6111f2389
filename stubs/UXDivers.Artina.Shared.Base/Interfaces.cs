// Stand-in for UXDivers.Artina.Shared.Base (Grial): the app imports
// UXDivers.Artina.Shared.Base.Interfaces but uses nothing from it; this type only makes the
// namespace exist.
namespace UXDivers.Artina.Shared.Base.Interfaces
{
    public static class Placeholder
    {
    }
}
