namespace LanbeLia.Controls
{
    /// <summary>
    /// Where a recipe's video comes from: a web address or a bundled resource.
    /// </summary>
    public class VideoSource
    {
        public string Uri { get; private set; }
        public string Resource { get; private set; }

        public static VideoSource FromUri(string uri) => new VideoSource { Uri = uri };

        public static VideoSource FromResource(string path) => new VideoSource { Resource = path };
    }
}
