/*
 * Converts API recipe models into bindable Recipe objects for display. Four FromRecipeModel
 * overloads accept different source types but copy the same fields, and each passes raw strings
 * through private parsers: ingredients and steps are split on newlines, tags on newlines, spaces
 * and commas, and product lists are flattened into Products. The favorite state comes from the
 * app-wide Caldeno.App.Favs list, matched by recipe Id, or for FavRecipeDataResponse from the
 * payload first. The FavoriteId setter also raises IsFavorite. Three of the overloads return null
 * instead of throwing when a conversion fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Caldeno.Models.Api;
using LanbeLia.Controls;
using LanbeLia.Models.Api;
using Xamarin.Forms;

namespace Caldeno.Models
{
    public class Recipe : BaseItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }

        /// <summary>
        /// The factories build the VideoSource once from the URL; VideoUrl keeps the raw string
        /// alongside it.
        /// </summary>
        VideoSource _video;
        public VideoSource Video 
        {
            get
            {
                return _video;
            }
            set
            {
                SetProperty(ref _video, value, nameof(Video), null);
            }
        }
        public string VideoUrl { get; set; }
        public string ImageSmall { get; set; }
        public string Rating { get; set; }
        public string MyRating { get; set; }
        public string ImageMovil { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// True when FavoriteId is not blank; a recipe absent from App.Favs gets a null id and
        /// reads as not favorite.
        /// </summary>
        public bool IsFavorite 
        { 
            get
            {
                return !string.IsNullOrWhiteSpace(FavoriteId);
            }
        }
        string _favoriteId = "";
        public string FavoriteId
        {
            get
            {
                return _favoriteId;
            }
            set
            {
                if (SetProperty(ref _favoriteId, value, nameof(FavoriteId), null))
                {
                    OnPropertyChanged(nameof(IsFavorite));
                }
            }
        }
        public string Minutes { get; set; }
        public string Portions { get; set; }
        /// <summary>
        /// Filled by the factories, which always give a list, empty when the source text is blank.
        /// </summary>
        public List<IngredientRecipe> Ingredients { get; set; }
        public List<StepRecipe> Steps { get; set; }
        public List<Products> Products { get; set; }
        public List<string> Tags { get; set; }
        public List<Recipe>RelatedRecipes { get; set; }
        /// <summary>
        /// Initialized to an empty list; the factories do not set it, so it stays empty after
        /// conversion.
        /// </summary>
        public List<Comment> Comments { get; set; } = new List<Comment>();
        /// <summary>
        /// Copied from the factory's padding argument, which is zero on every side by default.
        /// </summary>
        public Thickness Padding { get; set; }
        public RecipeModel RecipeData { get; set; }
        /// <summary>
        /// Stored per recipe; nothing in this class creates or cancels these token sources.
        /// </summary>
        public CancellationTokenSource FavCancellationTokenSource { get; set; }
        public CancellationTokenSource RatingCancellationTokenSource { get; set; }

        /// <summary>
        /// Returns null when r is null or when any step of the mapping throws, because the catch
        /// swallows the exception. App.Favs is read with null-conditional access, so a null
        /// favorites list just leaves FavoriteId null.
        /// </summary>
        public static Recipe FromRecipeModel(RecipeModel r, Thickness padding=default(Thickness))
        {
            Recipe newRecipe = null;
            try
            {
                if (r != null)
                {
                    // Video is left null for a blank URL. Otherwise VideoSource.FromUri runs, and
                    // if it throws, the whole recipe comes back as null.
                    newRecipe = new Recipe
                    {
                        Id = r.Id,
                        Name = r.Nombre,
                        Image = r.Imagen,
                        ImageSmall = r.ImagenMiniatura,
                        ImageMovil = r.ImagenMovil,
                        Video = string.IsNullOrWhiteSpace(r.Video) ? null : VideoSource.FromUri(r.Video),
                        VideoUrl = r.Video,
                        Description = r.Descripcion,
                        Minutes = r.Tiempo,
                        Rating = r.Promedio,
                        Portions = r.Porciones,
                        Ingredients = FromIngredientsArray(r.Ingredientes),
                        Steps = FromStepsArray(r.Pasos),
                        Products = FromProductsArray(r.Productos),
                        Tags = FromTagsArray(r.Tags),
                        FavoriteId = Caldeno.App.Favs?.FirstOrDefault((i) => i.Id == r.Id)?.FavoriteId,
                        Url = r.Url,
                        Padding = padding
                    };
                }

            }
            catch (Exception)
            {

            }
            return newRecipe;

        }

        /// <summary>
        /// Same mapping as the RecipeModel overload, here for search results; the compiler picks
        /// the overload by the argument's static type.
        /// </summary>
        public static Recipe FromRecipeModel(ReecipeBySearchCatModel r, Thickness padding = default(Thickness))
        {
            Recipe newRecipe = null;
            try
            {
                if (r != null)
                {
                    newRecipe = new Recipe
                    {
                        Id = r.Id,
                        Name = r.Nombre,
                        Image = r.Imagen,
                        ImageSmall = r.ImagenMiniatura,
                        ImageMovil = r.ImagenMovil,
                        Video = string.IsNullOrWhiteSpace(r.Video) ? null : VideoSource.FromUri(r.Video),
                        VideoUrl = r.Video,
                        Description = r.Descripcion,
                        Minutes = r.Tiempo,
                        Rating = r.Promedio,
                        Portions = r.Porciones,
                        Ingredients = FromIngredientsArray(r.Ingredientes),
                        Steps = FromStepsArray(r.Pasos),
                        Products = FromProductsArray(r.Productos),
                        Tags = FromTagsArray(r.Tags),
                        FavoriteId = Caldeno.App.Favs?.FirstOrDefault((i) => i.Id == r.Id)?.FavoriteId,
                        Url = r.Url,
                        Padding = padding
                    };
                }

            }
            catch (Exception)
            {

            }
            return newRecipe;

        }

        /// <summary>
        /// Same mapping again, but App.Favs is dereferenced directly: if it is null the lookup
        /// throws, the catch runs, and the method returns null.
        /// </summary>
        public static Recipe FromRecipeModel(RecipeFavModel r, Thickness padding = default(Thickness))
        {
            Recipe newRecipe = null;
            try
            {
               
                if (r != null)
                {
                    var favRecipe = Caldeno.App.Favs.FirstOrDefault((i) => i.Id == r.Id);
                    newRecipe = new Recipe
                    {
                        Id = r.Id,
                        Name = r.Nombre,
                        Image = r.Imagen,
                        ImageSmall = r.ImagenMiniatura,
                        ImageMovil = r.ImagenMovil,
                        Video = string.IsNullOrWhiteSpace(r.Video)? null: VideoSource.FromUri(r.Video),
                        VideoUrl = r.Video,
                        Description = r.Descripcion,
                        Minutes = r.Tiempo,
                        Rating = r.Promedio,
                        Portions = r.Porciones,
                        Ingredients = FromIngredientsArray(r.Ingredientes),
                        Steps = FromStepsArray(r.Pasos),
                        Products = FromProductsArray(r.Productos),
                        Tags = FromTagsArray(r.Tags),
                        FavoriteId = favRecipe?.FavoriteId,
                        Url = r.Url,
                        Padding = padding
                    };
                }

            }
            catch (Exception)
            {

            }
            return newRecipe;

        }
        /// <summary>
        /// Prefers the favorite id carried in the payload's IdFavorito and falls back to App.Favs
        /// only when that id is blank. This overload has no try/catch, so f must be non-null, and
        /// exceptions from parsing or FromUri reach the caller. A null Receta still yields null.
        /// </summary>
        public static Recipe FromRecipeModel(FavRecipeDataResponse f, Thickness padding = default(Thickness))
        {
            var r = f.Receta;
            Recipe newRecipe = null;
            if (r != null)
            {
                var favoriteId = r.IdFavorito;
                if (string.IsNullOrWhiteSpace(favoriteId))
                {
                    favoriteId = Caldeno.App.Favs.FirstOrDefault((i) => i.Id == r.Id)?.FavoriteId;
                }
                 
                newRecipe = new Recipe
                {
                    Id = r.Id,
                    Name = r.Nombre,
                    Image = r.Imagen,
                    ImageSmall = r.ImagenMiniatura,
                    ImageMovil = r.ImagenMovil,
                    Video = string.IsNullOrWhiteSpace(r.Video) ? null : VideoSource.FromUri(r.Video),
                    VideoUrl = r.Video,
                    Description = r.Descripcion,
                    Minutes = r.Tiempo,
                    Rating = r.Promedio,
                    Portions = r.Porciones,
                    Ingredients = FromIngredientsArray(r.Ingredientes),
                    Steps = FromStepsArray(r.Pasos),
                    Products = FromProductsArray(r.Productos),
                    Tags = FromTagsArray(r.Tags),
                    FavoriteId = favoriteId,
                    Url = r.Url,
                    Padding = padding
                };
            }
            return newRecipe;

        }

        /// <summary>
        /// Wraps FromUri for non-blank URLs and falls back to VideoSource.FromResource with an
        /// empty name when the URL is blank or FromUri throws.
        /// </summary>
        static VideoSource FromVideoString(string urlvideo)
        {
            if (!string.IsNullOrWhiteSpace(urlvideo))
            {
                try
                {
                    return VideoSource.FromUri(urlvideo);
                }
                catch (Exception)
                {
                }
            }
            return VideoSource.FromResource("");
        }

        /// <summary>
        /// Splits on '\n' only and drops blank entries. Kept entries are not trimmed, so
        /// "Salt\r\nPepper" yields "Salt\r" and "Pepper".
        /// </summary>
        static List<IngredientRecipe> FromIngredientsArray(string ingredients)
        {
            var result = new List<IngredientRecipe>();
            if (!string.IsNullOrWhiteSpace(ingredients))
            {
                string[] indivIngredients = ingredients.Split('\n');
                foreach (var indivIngredient in indivIngredients)
                {
                    if (!string.IsNullOrWhiteSpace(indivIngredient))
                    {
                        result.Add(new IngredientRecipe { Name = indivIngredient });
                    }
                }

                // A single ingredient gets both flags. If every line was blank, the list is empty,
                // FirstOrDefault returns null, the assignment throws, and the empty catch lets the
                // empty list be returned.
                try
                {
                    result.FirstOrDefault().IsFirst = true;
                    result.LastOrDefault().IsLast = true;
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Lines that start with a digit from 1 to 9 get their own sequential numbers, and the
        /// digits written in the text are ignored. Other lines get an empty Number and do not
        /// advance the count. For example, "1. Mix", "Let rest" and "5. Bake" become steps "1", ""
        /// and "2".
        /// </summary>
        static List<StepRecipe> FromStepsArray(string pasos)
        {
            var result = new List<StepRecipe>();
            if (!string.IsNullOrWhiteSpace(pasos))
            {
                int stepNumber = 1;
                string[] indivSteps = pasos.Split('\n');
                foreach (var indivStep in indivSteps)
                {
                    if (!string.IsNullOrWhiteSpace(indivStep))
                    {
                        if (IsStep(indivStep))
                        {
                            // GetStep strips only the leading run of digits, dots and hyphens:
                            // "2. Bake 30 min" becomes " Bake 30 min".
                            result.Add(new StepRecipe { Description = GetStep(indivStep), Number = $"{stepNumber++}" });
                        }
                        else
				        {
                            result.Add(new StepRecipe { Description = indivStep, Number = "" });
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only a first character from 1 to 9 counts, so a line starting with "0", a space or a
        /// dash is not a step. "10 min rest" does count, and it later loses its "10".
        /// </summary>
        static  bool IsStep(string cad)
        {
            if (string.IsNullOrWhiteSpace(cad))
                return false;
            return cad.StartsWith("1") || cad.StartsWith("2") || cad.StartsWith("3") || cad.StartsWith("4") || cad.StartsWith("5")
                   || cad.StartsWith("6") || cad.StartsWith("7") || cad.StartsWith("8") || cad.StartsWith("9");
        }
        /// <summary>
        /// Only the start of the string is matched, so digits later in the text stay: "12-15 Fry 10
        /// min" becomes " Fry 10 min".
        /// </summary>
        static string GetStep(string s)
        {
            return Regex.Replace(s,@"^[\d.-]+", string.Empty);
        }
        /// <summary>
        /// Null or empty input gives an empty list, and null entries are skipped; each product's
        /// fields are copied one to one.
        /// </summary>
        static List<Products> FromProductsArray(List<LanbeLia.Models.Api.ProductoModel> productos)
        {
            var result = new List<Products>();

            if (productos?.Count > 0)
            {
                foreach (var p in productos)
                {
                    if (p != null)
                    {
                        result.Add(new Products
                        {
                            Id = p.Id,
                            Name = p.Nombre,
                            Image = p.Imagen,
                            Description = p.Descripcion
                        });

                    }
                }
            }
            return result;

        }
        /// <summary>
        /// For search results each product sits in the entry's Producto, and entries whose Producto
        /// is null are skipped.
        /// </summary>
        static List<Products> FromProductsArray(List<ProductSearchModel> productos)
        {
            var result = new List<Products>();

            if (productos?.Count > 0)
            {
                foreach (var p in productos)
                {
                    if (p != null && p.Producto != null)
                    {
                        result.Add(new Products
                        {
                            Id = p?.Producto?.Id,
                            Name = p?.Producto?.Nombre,
                            Image = p?.Producto?.Imagen,
                            Description = p?.Producto?.Descripcion
                        });

                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Takes Id from the entry itself, but name, image and description come from its
        /// ProductoId; when ProductoId is null, those three stay null.
        /// </summary>
        static List<Products> FromProductsArray(List<ProductoDataModel> productos)
        {
            var result = new List<Products>();

            if (productos?.Count > 0)
            {
                foreach (var p in productos)
                {
                    if (p != null)
                    {
                        result.Add(new Products
                        {
                            Id = p.Id,
                            Name = p.ProductoId?.Nombre,
                            Image = p.ProductoId?.Imagen,
                            Description = p.ProductoId?.Descripcion
                        });

                    }
                }
            }
            return result;

        }


        /// <summary>
        /// Splits on newline, space and comma and drops blank pieces, so a multi-word tag becomes
        /// several tags: "quick dinner, pasta" gives "quick", "dinner" and "pasta".
        /// </summary>
        static List<string> FromTagsArray(string tags)
        {
            var result = new List<string>();

            if (!string.IsNullOrWhiteSpace(tags))
            {
                string[] indivTags = tags.Split('\n',' ',',');
                foreach (var t in indivTags)
                {
                    if (!string.IsNullOrWhiteSpace(t))
                    {
                        result.Add(t);
                    }
                }
            }

            return result;
        }
    }
}
