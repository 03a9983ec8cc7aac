namespace Veldafen.Models
{
    public class GroupEditEventArgs
    {
        public VeldafenGroup EditedGroup { get; set; }
        /// <summary>
        /// The name before the edit, which the controller knows the group by.
        /// </summary>
        public string OriginalGroupName { get; set; }
    }
}
