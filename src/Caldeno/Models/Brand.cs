using Xamarin.Forms;

namespace Caldeno.Models
{
    public class Brand
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public string Url { get; set; }

        /// <summary>
        /// Default left inset of 20 keeps brand tiles spaced in a horizontal list.
        /// </summary>
        public Thickness Margin { get; set; } = new Thickness(20, 0, 0, 0);

        /// <summary>
        /// A blank thumbnail falls back to the bundled "icon_dorvafen" image so the brand tile
        /// never renders empty.
        /// </summary>
        public static Brand FromCategoriaModel(LanbeLia.Models.Api.CategoriaModel m)
        {
            return new Brand
            {
                Image =  string.IsNullOrWhiteSpace(m.ImagenMiniatura) ? "icon_dorvafen" :  m.ImagenMiniatura,
                Id = m.Id,
                Name = m.Nombre,
                Url = m.Url
            };
        }
    }

}
