using System;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using Caldeno.Models;
using Caldeno.ViewModels;
using LanbeLia.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanbeLia.Helpers;

namespace Caldeno.Views.Navigation
{
	[global::Xamarin.Forms.Xaml.XamlFilePath("Views/Navigation/RecipesPage.xaml")]
	public partial class RecipesPage : ContentPage
	{
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.ContentPage recipesPage;
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::FFImageLoading.Forms.CachedImage bannerRecipes;
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.CollectionView cats;

		public RecipesPage ()
		{
			// Set before InitializeComponent so anything the XAML builds already sees the recipes
			// tab as active.
			App.TabSelected = Models.Tabs.Recipes;
			InitializeComponent ();

			BindingContext = new RecipesViewModel ();

			// Hands the view model delegates for scrolling, so it can move the list without
			// holding a reference to the CollectionView.
			if (BindingContext is RecipesViewModel viewModel)
			{
				viewModel.TapArrow = TapArrow;
				viewModel.ScrollToCatgegory = ScrollToCategory;
			}
		}

		/// <summary>
		/// Clears the search flag and re-marks the recipes tab on every appearance, since another
		/// page may have changed both since the constructor ran.
		/// </summary>
		protected override void OnAppearing ()
		{
			AppMobileSettings.IsSearch = false;
			App.TabSelected = Models.Tabs.Recipes;
			base.OnAppearing ();
			(BindingContext as RecipesViewModel)?.OnAppearing ();
			FacebookManager.Instance.LogEvent ("Pantalla-Recetas");
		}

		void TapArrow(int index, ScrollToPosition scrollToPosition)
		{
			// A group index of -1 means the list is treated as ungrouped.
			cats.ScrollTo (index, -1, scrollToPosition, true);
		}

		void ScrollToCategory(Category  category, ScrollToPosition scrollToPosition, bool animate)
		{
			try
			{
				cats.ScrollTo(category, null, scrollToPosition, animate);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.StackTrace);
			}
		}

		/// <summary>
		/// Keeps the view model's visible range in step with the list on every scroll event.
		/// </summary>
		void cats_Scrolled(System.Object sender, Xamarin.Forms.ItemsViewScrolledEventArgs e)
		{
			if (BindingContext is RecipesViewModel viewModel)
			{
				viewModel.FirstVisibleItemIndex = e.FirstVisibleItemIndex;
				viewModel.LastVisibleItemIndex = e.LastVisibleItemIndex;
			}
		}
	}
}
