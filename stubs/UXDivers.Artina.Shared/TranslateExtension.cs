// Stand-in for UXDivers.Artina.Shared (Grial): the {artina:Translate Key} markup extension. It
// reads the string named Key from the object stored in Application resources under
// "DefaultStringResources" (the app stores its AppResources there, whose strings are static
// properties). An unknown key, or no such object, gives the key itself.
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UXDivers.Artina.Shared
{
    [ContentProperty("Key")]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public const string ResourcesKey = "DefaultStringResources";

        public string Key { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrEmpty(Key))
            {
                return string.Empty;
            }

            var resources = Application.Current?.Resources;
            if (resources == null || !resources.TryGetValue(ResourcesKey, out var strings) || strings == null)
            {
                return Key;
            }

            var property = strings.GetType().GetProperty(Key,
                BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
            if (property == null || property.PropertyType != typeof(string) || property.GetIndexParameters().Length > 0)
            {
                return Key;
            }

            var getter = property.GetGetMethod();
            var value = (string)property.GetValue(getter != null && getter.IsStatic ? null : strings);
            return value ?? Key;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
