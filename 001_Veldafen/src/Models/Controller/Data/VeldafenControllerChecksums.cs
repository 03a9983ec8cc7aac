/*
 * Stores in SQLite one 16-bit checksum for each combination of site, controller name and checksum
 * type.
 */
using SQLite;

namespace Veldafen.Models.Controller.Data
{
    [Table("VeldafenControllerChecksums")]
    public class VeldafenControllerChecksums
    {
        [PrimaryKey, AutoIncrement, Column("Id")]
        public int Id { get; set; }

        /// <summary>
        /// These three columns share one unique index in Order 1 to 3, so a second row with the
        /// same site, controller name and checksum type is refused by SQLite.
        /// </summary>
        [Indexed(Name = "SiteControllerNameChecksumType", Order = 1, Unique = true), NotNull]
        public string SiteGuid { get; set; }

        [Indexed(Name = "SiteControllerNameChecksumType", Order = 2, Unique = true), MaxLength(20), NotNull]
        public string ControllerName { get; set; }

        [Indexed(Name = "SiteControllerNameChecksumType", Order = 3, Unique = true), NotNull]
        public string ChecksumType { get; set; }

        public ushort Checksum { get; set; }
    }
}
