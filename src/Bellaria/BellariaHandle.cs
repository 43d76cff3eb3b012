using System;

namespace Bellaria
{
    /// <summary>
    /// A class that wraps a response with a callback.
    /// </summary>
    public class BellariaHandle<T, Y>
    {
        /// <summary>
        /// Uses the given id, so a reply can be matched to the request that carries the same Guid.
        /// </summary>
        public BellariaHandle(T response, Y callback, Guid guid)
        {
            this.Init(response, callback, guid);
        }

        /// <summary>
        /// Gives the request a new random id.
        /// </summary>
        public BellariaHandle(T response, Y callback)
        {
            this.Init(response, callback, Guid.NewGuid());
        }

        public T Response { get; set; }

        public Y Callback { get; set; }

        /// <summary>
        /// Unique id for each request.
        /// </summary>
        public Guid Id { get; set; }

        private void Init(T response, Y callback, Guid guid)
        {
            this.Callback = callback;
            this.Response = response;
            this.Id = guid;
        }
    }
}
