/*
 * Outcome of a call to the score service, handed to the call's callback: Success, and the error
 * reply or failure when it is false. Response<T> also carries the data read from the reply.
 */
namespace Mogade
{
    public class Response
    {
        public bool Success { get; set; }
        public ErrorMessage Error { get; set; }
    }

    public class Response<T> : Response
    {
        public T Data { get; set; }
    }
}
