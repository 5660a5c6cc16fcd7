/*
 * Exposes a Project's name, description and file path read-only for binding, reading each from the
 * wrapped model on every access.
 */
using evnevia.Models;

namespace evnevia.ViewModels
{
    public class ProjectViewModel : BaseViewModel
    {
        private readonly Project _project;

        public string Name => _project.Name;

        public string Description => _project.Description;

        public string FilePath => _project.FilePath;

        public ProjectViewModel(Project project)
        {
            this._project = project;
        }
    }
}
