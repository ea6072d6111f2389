// Stand-in for Forms.Init on the phone: sets Xamarin.Forms up on this machine's stand-in
// platform (Android as the runtime platform, a phone-sized screen, no renderers).
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DeviceStandIn
{
    public static class Platform
    {
        public static MainThread MainThread { get; private set; }

        public static void Init(params string[] flags)
        {
            if (MainThread != null)
            {
                return;
            }
            MainThread = new MainThread();
            Device.PlatformServices = new PlatformServices(MainThread);
            Device.Info = new PhoneInfo();
            Device.SetFlags(flags);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }

        class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

            public override double ScalingFactor => 2.75;
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
