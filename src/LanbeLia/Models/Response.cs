/*
 * Generic holder for either a success value or an error value. Nothing ties IsSuccess to which of
 * the two is actually set.
 */
using Newtonsoft.Json;

namespace LanbeLia.Models
{
    public class Response<T, TError>
    {
        public bool IsSuccess { get; set; }
        public T SuccessResponse { get; set; }
        public TError ErrorResponse { get; set; }
    }
}
