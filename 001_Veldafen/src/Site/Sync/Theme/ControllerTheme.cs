/*
 * Serializable structs that mirror the theme requests and replies exchanged with a controller.
 * Requests carry a theme index, plus a name for list-add or groups for set. Each response carries
 * a uint Status, and the get responses add theme indexes, groups or a theme list. Theme indexes
 * are 16-bit in themes, list-add requests and valid-theme replies, but 32-bit uint in clear,
 * delete and set requests.
 */
using System;

namespace Veldafen.Site.Sync.Theme
{
    [Serializable]
    public struct GetValidThemesResponse
    {
        public uint Status;
        public UInt16[] ThemeIndexes;
    }

    [Serializable]
    public struct GroupInTheme
    {
        public UInt16 GroupNumber;
        public UInt16 Intensity;
        public UInt16 Color;
    }

    [Serializable]
    public struct Theme
    {
        public string Name;
        public UInt16 ThemeIndex;
        /// <summary>
        /// OnOff is a 16-bit number rather than a bool.
        /// </summary>
        public UInt16 OnOff;
    }

    [Serializable]
    public struct ThemeClearRequest
    {
        public uint ThemeIndex;
    }

    [Serializable]
    public struct ThemeClearResponse
    {
        public uint Status;
    }

    [Serializable]
    public struct ThemeGetResponse
    {
        public uint Status;
        public GroupInTheme[] Groups;
    }

    [Serializable]
    public struct ThemeListAddRequest
    {
        public string Name;
        public UInt16 ThemeIndex;
    }

    [Serializable]
    public struct ThemeListAddResponse
    {
        public uint Status;
    }

    [Serializable]
    public struct ThemeListDeleteRequest
    {
        public uint ThemeIndex;
    }

    [Serializable]
    public struct ThemeListDeleteResponse
    {
        public uint Status;
    }

    [Serializable]
    public struct ThemeListGetResponse
    {
        public uint Status;
        public Theme[] ThemeList;
        /// <summary>
        /// Restricted is a 16-bit value returned alongside the theme list.
        /// </summary>
        public UInt16 Restricted;
    }

    [Serializable]
    public struct ThemeSetRequest
    {
        public uint ThemeIndex;
        public GroupInTheme[] Groups;
    }

    [Serializable]
    public struct ThemeSetResponse
    {
        public uint Status;
    }
}
