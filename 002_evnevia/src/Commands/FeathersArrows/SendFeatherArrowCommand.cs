/*
 * Opens FeathersArrowsPageView as a modal dialog for the main window view model; the command
 * parameter is ignored.
 */
using evnevia.ViewModels;
using evnevia.ViewModels.EquipmentList;
using evnevia.Views;

namespace evnevia.Commands.FeathersArrows
{
    class SendFeatherArrowCommand : BaseCommand
    {
        private MainWindowViewModel _mainWindowViewModel;
        public SendFeatherArrowCommand(MainWindowViewModel mainWindowViewModel) { 
            _mainWindowViewModel = mainWindowViewModel;
        }
        public override void Execute(object parameter)
        {
            FeathersArrowsPageView window = new FeathersArrowsPageView(_mainWindowViewModel);
            window.ShowDialog();
        }
    }
}
