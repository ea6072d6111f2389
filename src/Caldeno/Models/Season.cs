/*
 * Plain season record with display fields, a Banner image string, Url, and meta title, description
 * and keywords; none of these raise PropertyChanged.
 */
namespace Caldeno.Models
{
    public class Season : BaseItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Descripcion { get; set; }
        public string Banner { get; set; }
        public string Url { get; set; }

        public string MetaTitle { get; set; }
        public string MetaDescription { get; set; }
        public string MetaKeywords { get; set; }
    }
}
