/*
 * Shows a popup for picking a recipe category by passing the current selection, the category list
 * and the selection callback into a new view model that becomes the page's binding source.
 */
using Caldeno.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Alerts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectRecipeCategoryPopupPage : PopupPage
    {
        public SelectRecipeCategoryPopupPage(string selcat, List<Category> list, Action<string, string> OnSelectedItem)
        {
            InitializeComponent();
            // The page keeps none of these arguments itself, so the callback reaches the caller
            // only through this view model.
            BindingContext = new SelectRecipeCategoryPopupViewModel(selcat, list, OnSelectedItem);
        }
    }
}
