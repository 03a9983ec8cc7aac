/*
 * Carries the SsoUuid and SsoToken values plus the user's email, first name and last name in a
 * lambda request.
 */
using System;
using Veldafen.Services.Aws.Lambdas;

namespace Veldafen.Models
{
    [Serializable]
    public class ProvisionIdLambdaRequest : ILambdaRequest
    {
        public string SsoUuid { get; set; }
        public string SsoToken { get; set; }
        public string UserEmail { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
