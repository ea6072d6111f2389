/*
 * Apple sign-in contract: an async sign-in plus a read-only availability flag.
 */
using LanbeLia.Models;
using System.Threading.Tasks;

namespace LanbeLia.Services
{
    public interface IAppleManager
    {
        Task<AppleLoginResponse> SignInAsync();
        bool IsAppleNativeAvailable { get; }
    }
}
