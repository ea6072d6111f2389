/*
 * Video display states, with None as the zero default.
 */
namespace Caldeno.ViewModels
{
    public enum VideoState
    {
        None,
        Loading,
        Playing,
        Image
    }
}
