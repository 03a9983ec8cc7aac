/*
 * Kinds of controller the app distinguishes, pinned to explicit values 0 to 2.
 */
namespace Veldafen.Models
{
    public enum ControllerType
    {
        Veldafen = 0,
        Lxzdc = 1,
        Lxtwo = 2
    }
}
