/*
 * Content page kinds, where TermsAndConditions aliases the first member's value 0.
 */
namespace Caldeno.Views.Navigation
{
    public enum ContentPageType
    {
        TermsAndCOnditions,
        PrivacyPolicy,
        TermsAndConditions = TermsAndCOnditions
    }
}
