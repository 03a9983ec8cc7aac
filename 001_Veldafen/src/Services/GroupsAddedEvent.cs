/*
 * Prism event whose payload is a list of VeldafenGroup items.
 */
using System.Collections.Generic;
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public class GroupsAddedEvent : PubSubEvent<List<VeldafenGroup>>
    {
        public GroupsAddedEvent()
        {
        }
    }
}
