/*
 * Hosts a tab bar whose item color is a bindable property, defaulting to black and flowing one
 * way, and which gives itself a new view model on construction.
 */
using Caldeno.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabBarView : ContentView
    {
        /// <summary>
        /// Registered as ItemColor so XAML and bindings can set it; the wrapper property below
        /// reads and writes this store.
        /// </summary>
        public static BindableProperty ItemColorProperty =
            BindableProperty.Create(
                propertyName: "ItemColor",
                returnType: typeof(Color),
                declaringType: typeof(TabBarView),
                defaultValue: Color.Black,
                defaultBindingMode: BindingMode.OneWay);

        public Color ItemColor
        {
            get => (Color)GetValue(ItemColorProperty);
            set => SetValue(ItemColorProperty, value);
        }

        public TabBarView()
        {
            InitializeComponent();
            // Set after InitializeComponent, so each instance's XAML bindings resolve against its
            // own view model rather than an inherited context.
            BindingContext = new TabBarViewModel();
        }

        
    }
}     
