/*
 * Declares an async load of sites as a string-to-string dictionary.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Veldafen.Site.Loader
{
    public interface ISitesLoader
    {
        Task<Dictionary<string, string>> Execute();
    }
}
