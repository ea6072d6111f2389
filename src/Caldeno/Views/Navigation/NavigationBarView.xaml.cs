/*
 * The view wraps a private NavigationBarViewModel behind bindable properties. Each property's
 * change callback pushes the new value into that view model, and the bar's controls bind to the
 * view model. The back button's command is instead set directly in code, both at construction and
 * whenever OnBackCommand changes.
 */
using System.Windows.Input;
using Caldeno.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    /// <summary>
    /// Top bar of the pages. The bar's buttons bind to its own NavigationBarViewModel; the view's
    /// properties, set by the page, are handed on to it. Without an OnBackCommand the back button
    /// pops the page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationBarView : ContentView
    {
        /// <summary>
        /// The change callback runs only when a value differs from the default, so a page leaving
        /// false here, or true for the menu button, never pushes it to the view model.
        /// </summary>
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.Create(
            nameof(HasBackButton), typeof(bool), typeof(NavigationBarView), false,
            propertyChanged: (bindable, oldValue, newValue) => ((NavigationBarView)bindable).viewModel.HasBackButton = (bool)newValue);

        public static readonly BindableProperty HasMenuButtonProperty = BindableProperty.Create(
            nameof(HasMenuButton), typeof(bool), typeof(NavigationBarView), true,
            propertyChanged: (bindable, oldValue, newValue) => ((NavigationBarView)bindable).viewModel.HasMenuButton = (bool)newValue);

        public static readonly BindableProperty OnBackCommandProperty = BindableProperty.Create(
            nameof(OnBackCommand), typeof(ICommand), typeof(NavigationBarView), null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var view = (NavigationBarView)bindable;
                // A null command falls back to the view model's own back command, so the button is
                // never left without one.
                view.backButton.Command = (ICommand)newValue ?? view.viewModel.OnBackCommand;
            });

        readonly NavigationBarViewModel viewModel = new NavigationBarViewModel();

        public NavigationBarView()
        {
            InitializeComponent();
            // Only the inner bar gets the view model as its context, so the view itself keeps the
            // page's context for the bindings the page sets on it.
            bar.BindingContext = viewModel;
            backButton.Command = viewModel.OnBackCommand;
        }

        public bool HasBackButton
        {
            get => (bool)GetValue(HasBackButtonProperty);
            set => SetValue(HasBackButtonProperty, value);
        }

        public bool HasMenuButton
        {
            get => (bool)GetValue(HasMenuButtonProperty);
            set => SetValue(HasMenuButtonProperty, value);
        }

        public ICommand OnBackCommand
        {
            get => (ICommand)GetValue(OnBackCommandProperty);
            set => SetValue(OnBackCommandProperty, value);
        }
    }
}
