/*
 * Tweens a visual element's background colour through the Forms animation system and exposes the
 * run as an awaitable task.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caldeno.Services
{
    public static class ViewExtensions
    {
        /// <summary>
        /// Animates the background colour to the given one; completes with true when the animation
        /// was cancelled.
        /// </summary>
        public static Task<bool> ChangeBackgroundColorTo(this VisualElement self, Color toColor, uint length = 250, Easing easing = null)
        {
            Color fromColor = self.BackgroundColor;
            var done = new TaskCompletionSource<bool>();
            // The start colour is read once, so each frame moves every channel in a straight line
            // between fixed ends: from black to white at t = 0.5, each channel is 0.5.
            var animation = new Animation(t => self.BackgroundColor = new Color(
                fromColor.R + t * (toColor.R - fromColor.R),
                fromColor.G + t * (toColor.G - fromColor.G),
                fromColor.B + t * (toColor.B - fromColor.B),
                fromColor.A + t * (toColor.A - fromColor.A)));
            // The finish callback completes the task with the cancelled flag, so an awaiting
            // caller learns whether the tween ran to its end. 16 is the milliseconds between
            // frames and length is the total milliseconds.
            animation.Commit(self, nameof(ChangeBackgroundColorTo), 16, length, easing, (v, cancelled) => done.SetResult(cancelled));
            return done.Task;
        }
    }
}
