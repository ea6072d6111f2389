/*
 * Displays the results of a wizard: the constructor hands the collected items and a restart
 * callback to a view model, and each time the page appears it logs an analytics event and then
 * forwards the appearance to that view model.
 */
using System;
using System.Collections.Generic;

using UXDivers.Artina.Shared;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using Caldeno.Models;
using Caldeno.ViewModels;
using LanbeLia.Services;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardResultPage : ContentPage
    {
        public WizardResultPage (List<WizardItemModel> wizardItemsList, Action OnRestart)
		{
			InitializeComponent ();
            // The page passes the callback along without invoking it itself.
            BindingContext = new WizardResultsViewModel(wizardItemsList, OnRestart);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The event is logged on every appearance, not only the first.
            FacebookManager.Instance.LogEvent("Pantalla-TeSugieroResultados");
            (BindingContext as WizardResultsViewModel)?.OnAppearing();
        }
    }
}
