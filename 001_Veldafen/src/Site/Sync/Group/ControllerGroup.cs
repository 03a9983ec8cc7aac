/*
 * Serializable structs that mirror a controller's group list reply: a status plus an array of
 * groups, each holding a name and three unsigned numeric fields.
 */
using System;

namespace Veldafen.Site.Sync.Group
{
    [Serializable]
    public struct Group
    {
        public string Name;
        public uint Grp;
        public uint Inten;
        public uint Colr;
    }

    [Serializable]
    public struct GroupListGet
    {
        public uint Status;
        public Group[] GroupList;
    }
}
