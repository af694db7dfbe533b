/*
 * Pairs a raw response string with a value of type T, both settable.
 */
namespace BrataNo.Core.Services.DataRequestService
{
    internal class ResponseWrapperClass<T>
    {
        public string RawResponse { get; set; }
        public T Response { get; set; }
    }
}
