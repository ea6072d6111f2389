/*
 * Contract for an async picker that yields a string result.
 */
using System.Threading.Tasks;

namespace LanbeLia.Controls
{
    public interface IVideoPicker
    {
        Task<string> GetVideoFileAsync();
    }
}
