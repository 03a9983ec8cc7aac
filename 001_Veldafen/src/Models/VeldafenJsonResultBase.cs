/*
 * Collects the details of one controller API call: what was sent, what came back, timing, attempt
 * count and any errors. Each instance gets a fresh GUID to tell calls apart. CallWasSuccessful
 * combines the returned status code with the two error lists. ToString dumps every field as an
 * indented multi-line report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Veldafen.Models.Controller;

namespace Veldafen.Models
{
    public class VeldafenJsonResultBase
    {
        #region Constructors

        public VeldafenJsonResultBase()
        {
            // 9999 fails the CallWasSuccessful test until a code of 0 or 252 is stored. The lists
            // start empty so callers can add to them without null checks.
            this.StatusCodeReturned = 9999;
            this.FriendlyErrorMessages = new List<string>();
            this.Exceptions = new List<Exception>();
            this.CommandGuid = Guid.NewGuid();
        }

        #endregion

        #region Public Properties

        public int StatusCodeReturned { get; set; }
        public string JsonReturned { get; set; }

        public object ReturnedVeldafenData { get; set; }

        public List<string> FriendlyErrorMessages { get; set; }
        public List<Exception> Exceptions { get; set; }
        public VeldafenController Controller { get; set; }
        public string UriSent { get; set; }
        public string ContentSent { get; set; }
        public int AttemptCount { get; set; }
        public Guid CommandGuid { get; set; }

        public bool CallWasSuccessful
        {
            // Success needs both no recorded errors and a status of 0 or 252. For example, status
            // 0 with one friendly message still reports false.
            get { return !HasErrors && (StatusCodeReturned == 0 || StatusCodeReturned == 252); }
        }

        /// <summary>
        /// Null lists count as empty rather than as errors.
        /// </summary>
        bool HasErrors => (FriendlyErrorMessages != null && FriendlyErrorMessages.Count > 0) ||
                                        (Exceptions != null && Exceptions.Count > 0);

        public string ApiCallDurationMilliseconds { get; set; }

        #endregion

        #region ToString()

        public override string ToString()
        {
            // Null lists print as "null" instead of a count, so the report can tell a null list
            // from an empty one.
            var friendlyErrorsCount = this.FriendlyErrorMessages != null ? this.FriendlyErrorMessages.Count.ToString() : "null";
            var exceptionsCount = this.Exceptions != null ? this.Exceptions.Count.ToString() : "null";

            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine();
            stringBuilder.AppendLine("VeldafenJsonResultBase ToString:");
            // Stamps the time the report was built, not the time the call ran.
            stringBuilder.AppendLine("\tCurrent Time: " + DateTime.Now.ToString("u", CultureInfo.CurrentCulture));
            stringBuilder.AppendLine($"\t{nameof(this.CallWasSuccessful)}: {this.CallWasSuccessful}");
            stringBuilder.AppendLine($"\t{nameof(this.AttemptCount)}: {this.AttemptCount}");
            stringBuilder.AppendLine($"\t{nameof(this.HasErrors)}: {this.HasErrors}");
            stringBuilder.AppendLine("\tUriSent: " + this.UriSent);
            stringBuilder.AppendLine("\tApiCallDurationMilliseconds: " + this.ApiCallDurationMilliseconds);
            stringBuilder.AppendLine("\tContentSent: " + this.ContentSent);
            stringBuilder.AppendLine($"\t{nameof(this.Controller)}: {this.Controller}");
            stringBuilder.AppendLine($"\t{nameof(this.StatusCodeReturned)}: {this.StatusCodeReturned}");
            stringBuilder.AppendLine("\tJsonReturned: " + this.JsonReturned);
            stringBuilder.AppendLine($"\t{nameof(this.ReturnedVeldafenData)}: {this.ReturnedVeldafenData}");
            stringBuilder.AppendLine($"\t{nameof(this.CommandGuid)}:  {this.CommandGuid}");
            stringBuilder.AppendLine("\tExceptions.Count: " + exceptionsCount);

            if (this.Exceptions != null)
            {
                foreach (var exception in this.Exceptions)
                {
                    // Lists each exception by its full type name and message only, without a stack
                    // trace.
                    stringBuilder.AppendLine("\t\t" + exception.GetType().FullName + ": " + exception.Message);
                }
            }

            stringBuilder.AppendLine("\tFriendlyErrorMessages.Count: " + friendlyErrorsCount);

            // With no list there is nothing more to append.
            if (this.FriendlyErrorMessages == null)
            {
                return stringBuilder.ToString();
            }

            foreach (var friendlyError in this.FriendlyErrorMessages)
            {
                stringBuilder.AppendLine("\t\t" + friendlyError);
            }

            return stringBuilder.ToString();
        }

        #endregion
    }
}
