/*
 * A top-level JSON array deserializes directly into this list of BusquedaRecetaModel.
 */
using LanbeLia.Models.Api;
using LanbeLia.Models;
using System.Collections.Generic;

namespace Caldeno.Models.Api
{
    public class RecetasResponse : List<BusquedaRecetaModel>
    {
       
    }
}
