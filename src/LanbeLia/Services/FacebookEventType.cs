/*
 * Facebook analytics event kinds passed to IFacebookManager.LogEvent. With no explicit values,
 * each member's number follows declaration order from 0, so inserting a member shifts every later
 * value wherever these are stored as integers.
 */
namespace LanbeLia.Services
{
    public enum FacebookEventType
    {
        AchievedLevel,
        AddedPaymentInfo,
        AddedToCart,
        AddedToWishlist,
        CompletedRegistration,
        CompletedTutorial,
        InitiatedCheckout,
        Purchased,
        Rated,
        Searched,
        SpentCredits,
        UnlockedAchievement,
        ViewedContent,
        Contact,
        CustomizeProduct,
        Donate,
        FindLocation,
        Schedule,
        SubscriptionHeartbeat,
        StartTrial,
        SubmitApplication,
        Subscribe,
        AdImpression,
        AdClick
    }
}
