// Stand-in for JsonApiSerializer: the app imports JsonApiSerializer.JsonApi but uses nothing
// from it; this type only makes the namespace exist.
namespace JsonApiSerializer.JsonApi
{
    public static class Placeholder
    {
    }
}
