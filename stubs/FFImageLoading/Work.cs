// Stand-in for FFImageLoading (core): the work types the app names. TaskParameter is only
// aliased by the app; ITransformation is the element type of CachedImage.Transformations.
namespace FFImageLoading.Work
{
    public class TaskParameter
    {
    }

    // A change applied to a loaded image (e.g. a circle crop).
    public interface ITransformation
    {
    }
}
