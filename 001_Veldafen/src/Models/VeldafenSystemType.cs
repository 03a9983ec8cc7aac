/*
 * Overall system kind: one type, the other, or a mix of both, valued 0, 1 and 2.
 */
namespace Veldafen.Models
{
    public enum VeldafenSystemType
    {
        VeldafenOne = 0,
        VeldafenTwo = 1,
        VeldafenOneAndTwoMixed = 2
    }
}
