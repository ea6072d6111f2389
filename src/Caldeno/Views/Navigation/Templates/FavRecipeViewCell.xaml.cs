/*
 * Defines a list cell template for favorite recipes that exposes a command parameter and three
 * bindable commands for its XAML layout. Each command starts with a default Command until a
 * consumer binds its own; the tap default opens a details page for the tapped recipe on the
 * current Shell navigation stack.
 */
using System;
using System.CodeDom.Compiler;
using System.Resources;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Caldeno.Models;
using LanbeLia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FavRecipeViewCell : ViewCell
{
	public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(FavRecipeViewCell));

	/// <summary>
	/// Defaults are created once with the static field, so every cell that leaves these commands
	/// unbound shares the same Command object.
	/// </summary>
	public static readonly BindableProperty OnFavCommandProperty = BindableProperty.Create("OnFavCommand", typeof(Command), typeof(FavRecipeViewCell), new Command(ExecuteFavCommand));

	public static readonly BindableProperty OnShareFavCommandProperty = BindableProperty.Create("OnShareFavCommand", typeof(Command), typeof(FavRecipeViewCell), new Command(ExecuteShareCommand));

	public static readonly BindableProperty OnRecipeTapCommandProperty = BindableProperty.Create("OnRecipeTapCommand", typeof(Command), typeof(FavRecipeViewCell), new Command<Recipe>(ExecuteRecipeTapCommand));

	/// <summary>
	/// Read on each access and never raises change notification, so a later change in guest status
	/// does not update existing bindings.
	/// </summary>
	public bool HasFavoriteIcon => !AppMobileSettings.IsGuestUser;

	public object CommandParameter
	{
		get
		{
			return GetValue(CommandParameterProperty);
		}
		set
		{
			SetValue(CommandParameterProperty, value);
		}
	}

	public Command OnFavCommand
	{
		get
		{
			return (Command)GetValue(OnFavCommandProperty);
		}
		set
		{
			SetValue(OnFavCommandProperty, value);
		}
	}

	public Command OnShareFavCommand
	{
		get
		{
			return (Command)GetValue(OnShareFavCommandProperty);
		}
		set
		{
			SetValue(OnShareFavCommandProperty, value);
		}
	}

	public Command OnRecipeTapCommand
	{
		get
		{
			return (Command)GetValue(OnRecipeTapCommandProperty);
		}
		set
		{
			SetValue(OnRecipeTapCommandProperty, value);
		}
	}

	public FavRecipeViewCell()
	{
		InitializeComponent();
	}

	private static void ExecuteFavCommand(object obj)
	{
	}

	private static void ExecuteShareCommand(object obj)
	{
	}

	private static async void ExecuteRecipeTapCommand(Recipe recipe)
	{
		// A null recipe is ignored.
		if (recipe != null)
		{
			// Navigation exceptions are caught here because an async void method has no caller to
			// receive them.
			try
			{
				await Shell.Current.Navigation.PushAsync(new RecipeDetailsPage(recipe));
			}
			catch (Exception)
			{
			}
		}
	}
}
