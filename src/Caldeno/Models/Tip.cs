/*
 * Bindable tip that FromTipModel builds from a TipModel, copying each field and an optional
 * margin. The text, image and rating fields raise PropertyChanged through SetProperty, while Id
 * and Url are plain properties. IsFavorite is derived from IdFavorite, and the IdFavorite setter
 * raises IsFavorite too, so a favorite indicator refreshes when the id is set or cleared.
 */
using System.Threading;
using Xamarin.Forms;

namespace Caldeno.Models
{
    public class Tip : BaseItem
    {
        public string Id { get; set; }
        string _title = "";
        public string Title 
        {
            get
            {
                return _title;
            }
            set
            {
                SetProperty(ref _title, value, nameof(Title), null);
            }
        }

        string _content="";
        public string Content 
        {
            get
            {
                return _content;
            }
            set
            {
                SetProperty(ref _content, value, nameof(Content), null);
            }
        }
        string _image = "";
        public string Image 
        {
            get
            {
                return _image;
            }
            set
            {
                SetProperty(ref _image, value, nameof(Image), null);
            }
        }

        /// <summary>
        /// Comes from FromTipModel's optional margin argument, which is zero on every side by
        /// default.
        /// </summary>
        Thickness _margin;
        public Thickness Margin 
        {
            get
            {
                return _margin;
            }
            set
            {
                SetProperty(ref _margin, value, nameof(Margin), null);
            }
        }

        /// <summary>
        /// Descripcion and Content are separate fields, filled from the model's Descripcion and
        /// ContenidoDeTip.
        /// </summary>
        string _descripcion = "";
        public string Descripcion 
        {
            get
            {
                return _descripcion;
            }
            set
            {
                SetProperty(ref _descripcion, value, nameof(Descripcion), null);
            }
        }

        string _bannerImagen = "";
        public string BannerImagen 
        {
            get
            {
                return _bannerImagen;
            }
            set
            {
                SetProperty(ref _bannerImagen, value, nameof(BannerImagen), null);
            }
        }

        string _imagenMiniatura = "";
        public string ImagenMiniatura 
        {
            get
            {
                return _imagenMiniatura;
            }
            set
            {
                SetProperty(ref _imagenMiniatura, value, nameof(ImagenMiniatura), null);
            }
        }

        /// <summary>
        /// The average rating is kept as the string received and is not parsed here.
        /// </summary>
        string _calificacionPromedio = "";
        public string CalificacionPromedio
        {
            get
            {
                return _calificacionPromedio;
            }
            set
            {
                SetProperty(ref _calificacionPromedio, value, nameof(CalificacionPromedio), null);
            }
        }
        public string Url { get; set; }
        /// <summary>
        /// True when IdFavorite is not blank, so "42" gives true, while null or whitespace gives
        /// false.
        /// </summary>
        public bool IsFavorite 
        { 
            get
            {
                return !string.IsNullOrWhiteSpace(IdFavorite);
            }
        }
        string _idFavorite = "";
        public string IdFavorite
        {
            get
            {
                return _idFavorite;
            }
            set
            {
                if (SetProperty(ref _idFavorite, value, nameof(IdFavorite), null))
                {
                    OnPropertyChanged(nameof(IsFavorite));
                }
            }
        }

        /// <summary>
        /// Held per tip; nothing in this class creates, replaces or cancels these sources.
        /// </summary>
        public CancellationTokenSource FavCancellationTokenSource { get; set; }
        public CancellationTokenSource RatingCancellationTokenSource { get; set; }
        /// <summary>
        /// t must not be null, because its members are read without a check. Null fields on t are
        /// stored as null and replace the empty-string defaults.
        /// </summary>
        public static Tip FromTipModel(LanbeLia.Models.Api.TipModel t , Thickness margin = default(Thickness))
        {
            return new Tip
            {
                Id = t.Id,
                Title = t.Titulo,
                Image = t.Imagen,
                Descripcion = t.Descripcion,
                Content = t.ContenidoDeTip,
                ImagenMiniatura = t.ImagenMiniatura,
                BannerImagen = t.Banner,
                Url = t.Url,
                IdFavorite = t.IdTipFavorito,
                CalificacionPromedio = t.CalifPromedio,
                Margin = margin
            };
        }

    }
}
