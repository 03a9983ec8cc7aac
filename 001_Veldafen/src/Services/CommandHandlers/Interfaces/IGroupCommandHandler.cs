/*
 * Group commands: rename a group from edit event args, or add a new group.
 */
using System.Threading.Tasks;
using Veldafen.Models;

namespace Veldafen.Services.CommandHandlers.Interfaces
{
    public interface IGroupCommandHandler
    {
        Task RenameGroup(GroupEditEventArgs groupEditEventArgs);
        Task AddGroup(VeldafenGroup group);
    }
}
