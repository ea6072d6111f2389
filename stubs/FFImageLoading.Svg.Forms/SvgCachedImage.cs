// Stand-in for FFImageLoading.Svg.Forms: SvgCachedImage, the CachedImage the app uses for .svg
// assets. With no renderer nothing is drawn, so it adds nothing to CachedImage.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
