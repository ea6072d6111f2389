using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Caldeno.Views.Navigation.Templates;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        private DataTemplate CreateTipItemTemplate()
        {
            // The factory runs once per realized item, so each tip view gets its own recognizer;
            // sharing one recognizer across views would not work.
            return new DataTemplate(() =>
            {
                var tipView = new TipTemplate();

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(
                    TapGestureRecognizer.CommandProperty,
                    new Binding(
                        "BindingContext.OnTipTapCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));
                // Binding "." passes the tapped tip itself as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                tipView.GestureRecognizers.Add(tapGesture);
                return tipView;
            });
        }
    }
}
