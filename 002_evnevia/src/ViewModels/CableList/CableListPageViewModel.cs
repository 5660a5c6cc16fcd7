/*
 * Exposes a cable list for the view. Cables is rebuilt from the Connection objects that
 * GetCablesInfo.GetCables returns for a drawing path, with one ConnectionViewModel per connection.
 * The path comes either from the node the main window view model reports as selected or straight
 * from the caller. A set of boolean column flags reads and writes the application's user Settings
 * directly, so each value outlives the session and the view model keeps no copy of it.
 */
using galririo_engine.CadInteraction;
using galririo_engine.Models.CableList;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using evnevia.Properties;

namespace evnevia.ViewModels.CableList
{
    using Settings = evnevia.Properties.Settings;

    public class CableListPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only by the constructor that takes a MainWindowViewModel; the parameterless
        /// UpdateCables reads the selected node through it.
        /// </summary>
        private MainWindowViewModel _mvm;
        /// <summary>
        /// The list bound by the view; both UpdateCables overloads clear and refill this same
        /// instance rather than replacing it.
        /// </summary>
        public ObservableCollection<ConnectionViewModel> Cables { get; set; }
        public ICommand CreateExcelCableListAllDocsCommand;

        /// <summary>
        /// Every visibility flag follows one pattern: the getter reads Settings.Default on each
        /// access, and the setter stores the value, saves the settings at once, then raises
        /// PropertyChanged so bindings refresh. Each toggle therefore writes the settings out
        /// immediately.
        /// </summary>
        public bool SysnameOutVisible
        {
            get => Settings.Default.SysnameOutVisible;
            set
            {
                Settings.Default.SysnameOutVisible = value;
                Settings.Default.Save();
                OnPropertyChanged(nameof(SysnameOutVisible));
            }
        }

        public bool ConnectorOutVisible
        {
            get => Settings.Default.ConnectorOutVisible;
            set
            {
                Settings.Default.ConnectorOutVisible = value;
                Settings.Default.Save();
                OnPropertyChanged(nameof(ConnectorOutVisible));
            }
        }

        public bool PortOutVisible
        {
            get => Settings.Default.PortOutVisible;
            set
            {
                Settings.Default.PortOutVisible = value;
                Settings.Default.Save();
                OnPropertyChanged(nameof(PortOutVisible));
            }
        }

        public bool ModelOutVisible
        {
            get => Settings.Default.ModelOutVisible;
            set
            {
                Settings.Default.ModelOutVisible = value;
                Settings.Default.Save();
                OnPropertyChanged(nameof(ModelOutVisible));
            }
        }

        public bool LocationOutVisible
        {
            get => Settings.Default.LocationOutVisible;
            set
            {
                Settings.Default.LocationOutVisible = value;
                Settings.Default.Save();
                OnPropertyChanged(nameof(LocationOutVisible));
            }
        }
        /// <summary>
        /// The In flags mirror the Out flags above, one per endpoint column, each backed by its own
        /// Settings key.
        /// </summary>
        public bool SysnameInVisible
        {
            get => Settings.Default.SysnameInVisible;
            set
            {
                Settings.Default.SysnameInVisible = value;
                Settings.Default.Save();
                OnPropertyChanged(nameof(SysnameInVisible));
            }
        }

        public bool ConnectorInVisible
        {
            get => Settings.Default.ConnectorInVisible;
            set
            {
                Settings.Default.ConnectorInVisible = value;
                Settings.Default.Save();
                OnPropertyChanged(nameof(ConnectorInVisible));
            }
        }

        public bool PortInVisible
        {
            get => Settings.Default.PortInVisible;
            set
            {
                Settings.Default.PortInVisible = value;
                Settings.Default.Save();
                OnPropertyChanged(nameof(PortInVisible));
            }
        }

        public bool ModelInVisible
        {
            get => Settings.Default.ModelInVisible;
            set
            {
                Settings.Default.ModelInVisible = value;
                Settings.Default.Save();
                OnPropertyChanged(nameof(ModelInVisible));
            }
        }

        public bool LocationInVisible
        {
            get => Settings.Default.LocationInVisible;
            set
            {
                Settings.Default.LocationInVisible = value;
                Settings.Default.Save();
                OnPropertyChanged(nameof(LocationInVisible));
            }
        }
        /// <summary>
        /// These flags cover the cable columns shared by both endpoints and use the same read, save
        /// and notify pattern.
        /// </summary>
        public bool CableTypeVisible
        {
            get => Settings.Default.CableTypeVisible;
            set
            {
                Settings.Default.CableTypeVisible = value;
                Settings.Default.Save();
                OnPropertyChanged(nameof(CableTypeVisible));
            }
        }
        public bool CableLengthVisible
        {
            get => Settings.Default.CableLengthVisible;
            set
            {
                Settings.Default.CableLengthVisible = value;
                Settings.Default.Save();
                OnPropertyChanged(nameof(CableLengthVisible));
            }
        }
        public bool CableRoutesVisible
        {
            get => Settings.Default.CableRoutesVisible;
            set
            {
                Settings.Default.CableRoutesVisible = value;
                Settings.Default.Save();
                OnPropertyChanged(nameof(CableRoutesVisible));
            }
        }

        /// <summary>
        /// Creates an empty list with no main window link; the overloads that take a file path do
        /// not need one.
        /// </summary>
        public CableListPageViewModel()
        {
            Cables = new ObservableCollection<ConnectionViewModel>();
        }
        public CableListPageViewModel(MainWindowViewModel mvm)
        {
            Cables = new ObservableCollection<ConnectionViewModel>();
            _mvm = mvm;


        }

        /// <summary>
        /// Clears first so repeated refreshes do not duplicate rows. FindSelectedNode gets the
        /// document nodes as a fresh list, and when it returns null Cables stays empty instead of
        /// keeping the previous drawing's rows.
        /// </summary>
        public void UpdateCables()
        {
            Cables.Clear();
            DocumentNodeViewModel Node = _mvm.FindSelectedNode(_mvm.DocumentNodes.ToList());
            if (Node != null)
            {
                // Node.Path is the drawing path handed to the CAD query; each returned Connection
                // becomes one row, in the order returned.
                List<Connection> Connections = GetCablesInfo.GetCables(Node.Path);
                foreach(Connection c in Connections)
                {
                    Cables.Add(new ConnectionViewModel(c));
                }
            }
        }

        /// <summary>
        /// Does the same refill as the overload above, but for an explicit drawing path and with no
        /// selection lookup.
        /// </summary>
        public void UpdateCables(string filePath)
        {
            Cables.Clear();
            List<Connection> Connections = GetCablesInfo.GetCables(filePath);
            foreach (Connection c in Connections)
            {
                Cables.Add(new ConnectionViewModel(c));
            }
        }

        /// <summary>
        /// Builds a separate list and leaves Cables untouched. Each row gets filePath in DWG, which
        /// the UpdateCables overloads leave unset, so rows merged from several drawings still
        /// record their source.
        /// </summary>
        internal List<ConnectionViewModel> GetCables(string filePath)
        {
            var outputCables = new List<ConnectionViewModel>();
            List<Connection> Connections = GetCablesInfo.GetCables(filePath);
            foreach (Connection c in Connections)
            {
                var outputCable = new ConnectionViewModel(c);
                outputCable.DWG = filePath;
                outputCables.Add(outputCable);
            }
            return outputCables;
        }
    }
}
