/*
 * Declares an async call that returns the picked image as a stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace Veldafen.Services.Media
{
    public interface IPhotoPickerService
    {
        Task<Stream> GetImageStreamAsync();
    }
}
