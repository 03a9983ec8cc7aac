/*
 * Pairs two maps from a byte theme key to the controllers whose theme must be updated or deleted.
 */
using System.Collections.Generic;

using Veldafen.Models.Controller;

namespace Veldafen.Site.Sync.Theme
{
    public struct ThemeSyncData
    {
        public Dictionary<byte, List<VeldafenController>> ThemesToUpdate;
        public Dictionary<byte, List<VeldafenController>> ThemesToDelete;
    }
}
