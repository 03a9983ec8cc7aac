using Veldafen.Services.WrappedServices.Interfaces;

namespace Veldafen.Services.WrappedServices
{
    // Registered in App; nothing resolves or calls it yet.
    public class File : IFile
    {
    }
}
