using System.Runtime.CompilerServices;
using Caldeno.Controls;
using Caldeno.Models;
using Caldeno.Services;
using Caldeno.VM;
using Plugin.FirebasePushNotification;
using UXDivers;
using UXDivers.Artina.Shared.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarians.MediaPlayer;
using FFImageLoading;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Contracts;
using Caldeno.View;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Acr.UserDialogs;
using System.Net.Http;
using DLToolkit.Forms.Controls;


namespace Caldeno
{
	public partial class App : Application
	{
		/// <summary>
		/// Static, so one value is shared app-wide and kept across page changes; every field starts
		/// at Home, so the first screen shown matches before any selection is made.
		/// </summary>
		public static Models.Tabs TabSelected = Models.Tabs.Home;
		/// <summary>
		/// Holds the tab selected before TabSelected, also starting at Home.
		/// </summary>
		public static Models.Tabs PrevTabSelected = Models.Tabs.Home;
		public static Models.Menus MenuSelected = Models.Menus.Home;
	}
}
