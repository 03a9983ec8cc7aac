/*
 * Identifies a site by its GUID string and display name.
 */
using System;

namespace Veldafen.Models.Sites
{
    public class Site
    {
        public string Guid { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Returns a new Site holding the same two strings, so reassigning either property on one
        /// object leaves the other unchanged.
        /// </summary>
        internal Site Clone()
        {
            return new Site() { Guid = this.Guid, Name = this.Name };
        }
    }
}
