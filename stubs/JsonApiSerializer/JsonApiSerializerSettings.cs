// Stand-in for JsonApiSerializer: the serializer settings the app passes to Newtonsoft.Json.
// The app only reads and writes plain JSON with them, so they add nothing to the base settings.
using Newtonsoft.Json;

namespace JsonApiSerializer
{
    public class JsonApiSerializerSettings : JsonSerializerSettings
    {
    }
}
