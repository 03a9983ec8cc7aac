/*
 * Carries an HTTP response; its success test accepts any status from 200 to 299 inclusive.
 */
using System.Net;

namespace Veldafen.Models
{
    public class VeldafenHttpResponseMessage
    {
        /// <summary>
        /// Leaves StatusCode at its default of 0, which counts as unsuccessful.
        /// </summary>
        public VeldafenHttpResponseMessage()
        {
        }

        public VeldafenHttpResponseMessage(HttpStatusCode httpStatusCode)
        {
            StatusCode = httpStatusCode;
        }

        public string ContentAsString { get; set; }
        public string ReasonPhrase { get; set; }
        public HttpStatusCode StatusCode { get; set; }

        public bool IsSuccessStatusCode => ((int)StatusCode >= 200) && ((int)StatusCode <= 299);
    }
}
