/*
 * Lambda request naming a site and a controller serial number, with a dictionary of string keys
 * and values to update on that controller.
 */
using Veldafen.Services.Aws.Lambdas;
using System;
using System.Collections.Generic;

namespace Veldafen.Models.Sites.SetController
{
    [Serializable]
    public class SetControllerLambdaRequest : ILambdaRequest
    {
        public string CurrentSiteGuid { get; set; }
        public string ControllerSerialNumber { get; set; }
        public Dictionary<string, string> KeyValuePairToUpdate { get; set; }
    }
}
