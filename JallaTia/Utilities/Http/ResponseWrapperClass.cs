/*
 * Pairs a raw response string with a value of type T.
 */
namespace Utilities.Http
{
    internal class ResponseWrapperClass<T>
    {
        public string RawResponse { get; set; }
        public T Response { get; set; }
    }
}
