namespace Veldafen.Services.WrappedServices.Interfaces
{
    // Registered in App; nothing resolves or calls it yet.
    public interface IFile
    {
    }
}
