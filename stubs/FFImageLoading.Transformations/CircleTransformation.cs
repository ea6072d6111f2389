// Stand-in for FFImageLoading.Transformations: the circle crop with an optional border that the
// app adds to CachedImage.Transformations.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        // Border width, in the image's pixels; 0 draws no border.
        public double BorderSize { get; set; }

        // Border colour as "#RRGGBB" or "#AARRGGBB".
        public string BorderHexColor { get; set; }
    }
}
