/*
 * Declares an async delete that identifies the controller by its serial number string.
 */
using System.Threading.Tasks;

namespace Veldafen.Site.ControllerDeleter
{
    public interface IControllerDeleter
    {
        Task Execute(string controllerSerialNumber);
    }
}
