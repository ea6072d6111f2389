namespace LanbeLia.Services
{
    /// <summary>
    /// Platform service that removes a shown notification from the device's notification center.
    /// </summary>
    public interface IPushNotificationService
    {
        void DeleteNotificationFromNotificationCenter(string id);
    }
}
