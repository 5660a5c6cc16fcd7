/*
 * Declares a command that adds no members to BaseCommand.
 */
using evnevia.ViewModels;
using evnevia.ViewModels.EquipmentList;
using evnevia.Views;

namespace evnevia.Commands.EquipmentList
{
    class SendSelectedCommand : BaseCommand
    {
    }
}
