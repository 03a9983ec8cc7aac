/*
 * Prism event whose payload is a list of bytes.
 */
using System.Collections.Generic;
using Prism.Events;

namespace Veldafen.Services
{
    public class ThemesOutOfSync : PubSubEvent<List<byte>>
    {
        public ThemesOutOfSync()
        {
        }
    }
}
