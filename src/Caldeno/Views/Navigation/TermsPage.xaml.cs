/*
 * Shows either the terms and conditions or the privacy policy, chosen by the page type given to
 * the constructor. The page binds to itself, so its properties supply localized title and body
 * text and read login settings to decide whether the tab bar and main button appear. Each
 * appearance logs an analytics event.
 */
using LanbeLia.Helpers;
using LanbeLia.Services;
using Newtonsoft.Json;
using Caldeno.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    public partial class TermsPage : ContentPage
    {
        private ContentPageType _contentPageType;

        public TermsPage(ContentPageType contentPageType)
        {
            InitializeComponent();

            _contentPageType = contentPageType;

            // Binding to the page itself lets the XAML read PageTitle, PageContent and the flags
            // below directly.
            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            FacebookManager.Instance.LogEvent("Pantalla-Terminos-O-Privaciad");
        }

        public string PageTitle
        {
            get
            {
                // Any type other than TermsAndConditions gets the privacy policy title.
                if (_contentPageType == ContentPageType.TermsAndConditions)
                {
                    return AppResources.TermsAndConditionsTitle;
                }
                else
                {
                    return AppResources.PrivacyPolicyTitle;
                }
            }
        }

        /// <summary>
        /// Always false, so the subtitle stays hidden whatever PageSubTitle holds.
        /// </summary>
        public bool ShowSubtitle => false;

        public string PageSubTitle => AppResources.PrivacyPolicySubtitle;

        public string PageContent
        {
            get
            {
                if (_contentPageType == ContentPageType.TermsAndConditions)
                {
                    return AppResources.TermsAndConditionsContent;
                }
                else
                {
                    return AppResources.PrivacyPolicyContent;
                }
            }
        }
        /// <summary>
        /// True for a logged-in user or a guest; both flags are read from settings each time the
        /// property is evaluated.
        /// </summary>
        public bool HasTabBar =>
            AppMobileSettings.IsLogin ||
            AppMobileSettings.IsGuestUser;

        public bool HasMainButton => AppMobileSettings.IsLogin || AppMobileSettings.IsGuestUser;
    }
}
