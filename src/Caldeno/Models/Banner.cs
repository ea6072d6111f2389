/*
 * Builds a display Banner from a BannerModel, copying only Id and UrlImagen into Image, so Name
 * stays null.
 */
namespace Caldeno.Models
{
    public class Banner
    {
        public string Id { get; set; }
        public string Image { get; set; }
        public string Name { get; set; }
        public static Banner FromBannerModel(LanbeLia.Models.BannerModel b)
        {
            return new Banner
            {
                Id = b.Id,
                Image = b.UrlImagen
            };
        }

    }
}
