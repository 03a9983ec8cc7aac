/*
 * Serializable outcome of a Lambda call: a success flag and a message that callers turn into
 * exceptions.
 */
using System;

namespace Veldafen.Services.Aws.Lambdas
{
    [Serializable]
    public class LambdaResult
    {
        public string Message { get; set; }
        public bool Succeeded { get; set; }
    }
}
