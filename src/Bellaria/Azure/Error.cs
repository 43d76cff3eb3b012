/*
 * Holds an error message with an optional exception; each constructor sets both fields.
 */
namespace Bellaria.Azure {
    using System;

    public class Error {
        public string Message;

        public Exception Exception { get; set; }

        public Error(string customErrorText) {
            Exception = null;
            Message = customErrorText;
        }

        public Error(string customErrorText, Exception ex) {
            Message = customErrorText;
            Exception = ex;
        }

        /// <summary>
        /// ex must not be null, because its Message is read to fill Message.
        /// </summary>
        public Error(Exception ex) {
            Exception = ex;
            Message = ex.Message;
        }
    }
}
