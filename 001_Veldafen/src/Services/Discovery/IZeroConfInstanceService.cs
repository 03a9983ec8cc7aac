/*
 * Declares an async domain browse that returns a list of strings for each key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Veldafen.Services.Discovery
{
    public interface IZeroConfInstanceService
    {
        Task<Dictionary<string, List<string>>> BrowseDomainsAsyncPassthrough();
    }
}
