namespace Veldafen.Models
{
    /// <summary>
    /// One title and value row of the controller details lists.
    /// </summary>
    public class ControllerDisplayDetailProperty
    {
        public string PropertyTitle { get; set; }
        public string PropertyDisplayValue { get; set; }
    }
}
