/*
 * Lets the user pick a source device and a destination device, each from its own document, and
 * then sends a cable marker shape between one chosen connector on each through DrawFeatherArrow.
 * Picking a document clears that side. Picking a device draws it with CanvasClass and rebuilds two
 * radio-button panels: inputs on the left, outputs on the right, each row flagged by whether that
 * document's cable list already uses the connector. Each send button reads back the checked row by
 * its child index, maps it to the Ins or Outs entry at that same index, and copies the device and
 * connector data into Device and Connector objects for the drawing call. The view model favm and
 * the four connector panels are the shared state, and the order of children in each panel must
 * match the device's Ins or Outs order. A device must be selected and a connector checked on both
 * sides before a send does anything.
 */
using galririo_engine.CadInteraction;
using galririo_engine.Models.EquipmentList;
using evnevia.Additional;
using evnevia.UserControls;
using evnevia.ViewModels;
using evnevia.ViewModels.CableList;
using evnevia.ViewModels.EquipmentList;
using evnevia.ViewModels.FeathersArrows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace evnevia.Views
{
    /// <summary>
    /// Interaction logic for FeathersArrowsPageView.xaml
    /// </summary>
    public partial class FeathersArrowsPageView : Window
    {
        /// <summary>
        /// The distance between the connectores in the canvas
        /// </summary>
        private static double _betweenLines = 20;

        /// <summary>
        /// Instance of the view model
        /// </summary>
        public FeathersArrowsViewModel favm;

        /// <summary>
        /// Constructor
        /// </summary>
        public FeathersArrowsPageView()
        {
            // Only the XAML is loaded here, so favm stays null and no DataContext is set; every
            // handler reads favm, so the window needs the overloaded constructor to work.
            InitializeComponent();
        }

        /// <summary>
        /// Overloaded constructor
        /// </summary>
        /// <param name="mainWindowViewModel"></param>
        public FeathersArrowsPageView(MainWindowViewModel mainWindowViewModel)
        {
            InitializeComponent();

            // The main window view model is handed in so the handlers can later reach
            // CableListPageViewModel and fetch the cables of whichever document is selected.
            favm = new FeathersArrowsViewModel(mainWindowViewModel);

            // The handlers read the selections straight from favm rather than from the controls,
            // so favm must be the same instance the XAML is bound to.
            DataContext = favm;

        }

        #region Selection changed events

        /// <summary>
        /// The selection change from
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // clear the canvas
            CanvasDeviceFrom.Children.Clear();

            // When the selection becomes null, only the canvas is cleared; the connector panels
            // keep the rows of the previously selected device.
            if (favm.SelectedDeviceFrom != null)
            {
                // draw the selected equipment 
                CanvasClass.CanvasDrawAddSpace(favm.SelectedDeviceFrom, CanvasDeviceFrom, new List<string>());

                // get the current project cable list
                List<ConnectionViewModel> cablesProj = favm.MainWindowViewModel.CableListPageViewModel.GetCables(favm.SelectedDocumentFrom.FilePath);

                // The panels are rebuilt inside the try. An exception stops the rebuild without a
                // message, leaving only the rows added up to that point.
                try
                {
                    // Clearing first keeps each child's index equal to its connector's index,
                    // which the send handlers rely on when mapping a checked row back to Ins[i].
                    LeftConnectorsFrom.Children.Clear();

                    // One row per entry of Ins, added in the same order so that row i stands for
                    // Ins[i].
                    for (int i = 0; i < favm.SelectedDeviceFrom.Ins.Count(); i++)
                    {
                        // Each row is built from ConnectorIsInUse, so it reflects whether some
                        // cable in the source document already ends at this connector of this
                        // device.
                        SelectConnector sconn = new SelectConnector(ConnectorIsInUse(favm.SelectedDeviceFrom.Ins[i], favm.SelectedDeviceFrom, cablesProj));
                        // All connectors of one device share a group, so checking one clears the others.
                        sconn.SelectConnectorRBTN.GroupName = "DeviceFrom";
                        LeftConnectorsFrom.Children.Add(sconn);
                        // Rows are stacked _betweenLines (20) apart. For example, i = 3 puts the
                        // fourth input at top 60.
                        Canvas.SetTop(sconn, i * _betweenLines);
                    }

                    // The output panel is rebuilt the same way; a checked row here is later read
                    // as an OUT connector.
                    RightConnectorsFrom.Children.Clear();
                    // One row per entry of Outs, so row j stands for Outs[j].
                    for (int j = 0; j < favm.SelectedDeviceFrom.Outs.Count(); j++)
                    {
                        SelectConnector sconn = new SelectConnector(ConnectorIsInUse(favm.SelectedDeviceFrom.Outs[j], favm.SelectedDeviceFrom, cablesProj));
                        sconn.SelectConnectorRBTN.GroupName = "DeviceFrom";
                        RightConnectorsFrom.Children.Add(sconn);
                        // The offset restarts at 0 for outputs, so input i and output i sit at the
                        // same height in their own panels.
                        Canvas.SetTop(sconn, j * _betweenLines);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// The selection change to
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            // clear the canvas
            CanvasDeviceTo.Children.Clear();

            // The destination side mirrors the source handler, using SelectedDeviceTo and the
            // cables of SelectedDocumentTo's file.
            if (favm.SelectedDeviceTo != null)
            {
                // draw the selected equipment 
                CanvasClass.CanvasDrawAddSpace(favm.SelectedDeviceTo, CanvasDeviceTo, new List<string>());

                // get the current project cable list
                List<ConnectionViewModel> cablesProj = favm.MainWindowViewModel.CableListPageViewModel.GetCables(favm.SelectedDocumentTo.FilePath);

                // As on the source side, an exception during the rebuild ends it silently with the
                // panels partly filled.
                try
                {
                    // The panel is cleared so that child index i stays equal to Ins[i] of the
                    // destination device.
                    LeftConnectorsTo.Children.Clear();

                    for (int i = 0; i < favm.SelectedDeviceTo.Ins.Count(); i++)
                    {
                        // In-use state is checked against the destination document's cables, not
                        // the source's.
                        SelectConnector sconn = new SelectConnector(ConnectorIsInUse(favm.SelectedDeviceTo.Ins[i], favm.SelectedDeviceTo, cablesProj));
                        // A group name different from the source side lets one source connector
                        // and one destination connector stay checked at the same time.
                        sconn.SelectConnectorRBTN.GroupName = "DeviceTo";
                        LeftConnectorsTo.Children.Add(sconn);
                        // Same 20-unit spacing as on the source side.
                        Canvas.SetTop(sconn, i * _betweenLines);
                    }

                    // Outputs of the destination device go in the right panel, indexed like Outs.
                    RightConnectorsTo.Children.Clear();
                    for (int j = 0; j < favm.SelectedDeviceTo.Outs.Count(); j++)
                    {
                        // Each output row is flagged by the same three-field match used for
                        // inputs.
                        SelectConnector sconn = new SelectConnector(ConnectorIsInUse(favm.SelectedDeviceTo.Outs[j], favm.SelectedDeviceTo, cablesProj));
                        sconn.SelectConnectorRBTN.GroupName = "DeviceTo";
                        RightConnectorsTo.Children.Add(sconn);
                        Canvas.SetTop(sconn, j * _betweenLines);
                    }
                }
                catch { }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Check if the connector is already used
        /// </summary>
        /// <param name="cvm"></param>
        /// <param name="cables"></param>
        /// <returns></returns>
        private bool ConnectorIsInUse(ConnectorViewModel cvm, GalririoItemViewModel avm, List<ConnectionViewModel> cables)
        {
            // runnign throug the cables
            foreach (ConnectionViewModel c in cables)
            {
                // if the connection is true return true
                if ((c.PortOut == cvm.Description && c.ConnectorOut == cvm.Connector && avm.Sysname == c.SysnameOut) ||
                    (c.PortIn == cvm.Description && c.ConnectorIn == cvm.Connector && avm.Sysname == c.SysnameIn))
                {
                    // A cable uses the connector when either of its ends matches all three fields:
                    // port description, connector and system name. For example, a cable whose out
                    // end is port P1, connector C2 on device A marks A's P1/C2 as used, while
                    // P1/C2 on device B stays free. The first match ends the search, and an empty
                    // cable list gives false.
                    return true;
                }
            }

            // else return false
            return false;
        }

        #endregion

        #region Buttons actions


        /// <summary>
        /// The send feather button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendFeatherBTN_Click(object sender, RoutedEventArgs e)
        {
            // Everything runs in one try, so any exception ends in a message box with its text.
            // That includes a null SelectedDeviceFrom or SelectedDeviceTo when no device is
            // picked. The Device copies put the manufacturer in front of the model, so
            // manufacturer M and model X1 are sent as "M X1".
            try
            {
                // check if this cable exists
                if (favm.CablesFrom.Contains(CableNumber.Text))
                {
                    // The typed cable number must be absent from both documents. Finding it in the
                    // source's cables stops the send here, before anything is drawn.
                    MessageBox.Show("This cable " + CableNumber.Text + " exists in the source file");
                    return;
                }

                // The destination is checked second, so a number found in both documents reports
                // only the source.
                if (favm.CablesTo.Contains(CableNumber.Text))
                {
                    MessageBox.Show("This cable " + CableNumber.Text + " exists in the destination file");
                    return;
                }

                // find from which bubble to start
                Device devFrom = new Device()
                {
                    Sysname = favm.SelectedDeviceFrom.Sysname,
                    Manufacturer = favm.SelectedDeviceFrom.Manufacturer,
                    Model = favm.SelectedDeviceFrom.Manufacturer + " " + favm.SelectedDeviceFrom.Model,
                    DWG = favm.SelectedDeviceFrom.DWG,
                    Location = favm.SelectedDeviceFrom.Location
                };

                // find to which bubble to end
                Device devTo = new Device()
                {
                    Sysname = favm.SelectedDeviceTo.Sysname,
                    Manufacturer = favm.SelectedDeviceTo.Manufacturer,
                    Model = favm.SelectedDeviceTo.Manufacturer + " " + favm.SelectedDeviceTo.Model,
                    DWG = favm.SelectedDeviceTo.DWG,
                    Location = favm.SelectedDeviceTo.Location
                };

                // get info about the connector from this device
                int selectConFrom = -1;
                // Scans the source input rows. The loop has no break, so selectConFrom ends as the
                // index of the last checked row, and stays -1 when none is checked.
                for (int i = 0; i < LeftConnectorsFrom.Children.Count; i++)
                {
                    UIElement element = LeftConnectorsFrom.Children[i];

                    // Children that are not SelectConnector are skipped but still count toward i,
                    // so the index matches Ins only while the panel holds nothing but the rows
                    // added on selection.
                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConFrom = i;
                        }
                    }
                }
                int selectConFromR = -1;
                // The same scan over the output rows gives an index into Outs.
                for (int i = 0; i < RightConnectorsFrom.Children.Count; i++)
                {
                    UIElement element = RightConnectorsFrom.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConFromR = i;
                        }
                    }
                }
                // if nothing was selected return
                if (selectConFrom == -1 && selectConFromR == -1) return;


                // A checked input wins, and Outs is used only when no input is checked. For
                // example, with the third output checked, selectConFrom = -1 and selectConFromR =
                // 2, so fromC = Outs[2] and In1 = "OUT".
                ConnectorViewModel fromC = selectConFrom == -1 ? favm.SelectedDeviceFrom.Outs.ElementAt(selectConFromR) :
                    favm.SelectedDeviceFrom.Ins.ElementAt(selectConFrom);
                // In1 records the same choice as text: "IN" for a left-panel row, "OUT" for a
                // right-panel row.
                string In1 = selectConFrom == -1 ? "OUT" : "IN";

                // get info about the connector to this device
                int selectConTo = -1;
                // The destination panels are scanned the same way, again keeping the last checked
                // row.
                for (int i = 0; i < LeftConnectorsTo.Children.Count; i++)
                {
                    UIElement element = LeftConnectorsTo.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConTo = i;
                        }
                    }
                }
                int selectConToR = -1;
                for (int i = 0; i < RightConnectorsTo.Children.Count; i++)
                {
                    UIElement element = RightConnectorsTo.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConToR = i;
                        }
                    }
                }
                // Without a checked destination connector the handler returns with no message,
                // just as it does for the source.
                if (selectConTo == -1 && selectConToR == -1) return;

                // Same precedence as the source: a checked destination input is used before any
                // output.
                ConnectorViewModel toC = selectConTo == -1 ? favm.SelectedDeviceTo.Outs.ElementAt(selectConToR) :
                    favm.SelectedDeviceTo.Ins.ElementAt(selectConTo);
                // In2 is "IN" or "OUT" for the destination connector, set like In1.
                string In2 = selectConTo == -1 ? "OUT" : "IN";


                // The drawing call takes Connector objects, so position, description and connector
                // values are copied out of the view model; ConnectorInfo receives the view model's
                // Connector property.
                Connector firstCon = new Connector()
                {
                    X = fromC.X,
                    Y = fromC.Y,
                    Description = fromC.Description,
                    ConnectorInfo = fromC.Connector
                };

                // The destination connector is copied the same way from toC.
                Connector secondCon = new Connector()
                {
                    X = toC.X,
                    Y = toC.Y,
                    Description = toC.Description,
                    ConnectorInfo = toC.Connector
                };

                // making the drawing
                bool res = DrawFeatherArrow.DrawFeather(devFrom, devTo, secondCon, firstCon, In1, In2, CableNumber.Text);

                // The destination connector is passed before the source connector, while In1 and
                // In2 stay in source-then-destination order. "Done" is shown only when DrawFeather
                // returns true; false produces no message.
                if (res)
                {
                    MessageBox.Show("Done");
                }
            }
            catch (Exception ex)
            {
                // Only the exception's message is shown; the selections and panels are left as
                // they were.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The send arrow button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendArrowBTN_Click(object sender, RoutedEventArgs e)
        {
            // Same steps as the feather handler, with DrawArrow as the final call instead of
            // DrawFeather.
            try
            {
                // check if this cable exists
                if (favm.CablesFrom.Contains(CableNumber.Text))
                {
                    // A cable number already in the source document stops the arrow before any
                    // drawing.
                    MessageBox.Show("This cable " + CableNumber.Text + " exists in the source file");
                    return;
                }

                if (favm.CablesTo.Contains(CableNumber.Text))
                {
                    // Same destination check as the feather handler.
                    MessageBox.Show("This cable " + CableNumber.Text + " exists in the destination file");
                    return;
                }

                // find from which bubble to start
                Device devFrom = new Device()
                {
                    Sysname = favm.SelectedDeviceFrom.Sysname,
                    Manufacturer = favm.SelectedDeviceFrom.Manufacturer,
                    Model = favm.SelectedDeviceFrom.Manufacturer + " " + favm.SelectedDeviceFrom.Model,
                    DWG = favm.SelectedDeviceFrom.DWG,
                    Location = favm.SelectedDeviceFrom.Location
                };

                // find to which bubble to end
                Device devTo = new Device()
                {
                    Sysname = favm.SelectedDeviceTo.Sysname,
                    Manufacturer = favm.SelectedDeviceTo.Manufacturer,
                    Model = favm.SelectedDeviceTo.Manufacturer + " " + favm.SelectedDeviceTo.Model,
                    DWG = favm.SelectedDeviceTo.DWG,
                    Location = favm.SelectedDeviceTo.Location
                };

                // get info about the connector from this device
                int selectConFrom = -1;
                // Last checked input row of the source, or -1.
                for (int i = 0; i < LeftConnectorsFrom.Children.Count; i++)
                {
                    UIElement element = LeftConnectorsFrom.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConFrom = i;
                        }
                    }
                }
                int selectConFromR = -1;
                // Last checked output row of the source, or -1.
                for (int i = 0; i < RightConnectorsFrom.Children.Count; i++)
                {
                    UIElement element = RightConnectorsFrom.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConFromR = i;
                        }
                    }
                }
                // if nothing was selected return
                if (selectConFrom == -1 && selectConFromR == -1) return;


                // An input check takes precedence over an output check, as in the other send
                // handlers.
                ConnectorViewModel fromC = selectConFrom == -1 ? favm.SelectedDeviceFrom.Outs.ElementAt(selectConFromR) :
                    favm.SelectedDeviceFrom.Ins.ElementAt(selectConFrom);
                string In1 = selectConFrom == -1 ? "OUT" : "IN";

                // get info about the connector to this device
                int selectConTo = -1;
                for (int i = 0; i < LeftConnectorsTo.Children.Count; i++)
                {
                    UIElement element = LeftConnectorsTo.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConTo = i;
                        }
                    }
                }
                int selectConToR = -1;
                for (int i = 0; i < RightConnectorsTo.Children.Count; i++)
                {
                    UIElement element = RightConnectorsTo.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConToR = i;
                        }
                    }
                }
                // No checked destination connector means a silent return.
                if (selectConTo == -1 && selectConToR == -1) return;

                ConnectorViewModel toC = selectConTo == -1 ? favm.SelectedDeviceTo.Outs.ElementAt(selectConToR) :
                    favm.SelectedDeviceTo.Ins.ElementAt(selectConTo);
                string In2 = selectConTo == -1 ? "OUT" : "IN";

                // Values are copied into the drawing layer's Connector type, source first.
                Connector firstCon = new Connector()
                {
                    X = fromC.X,
                    Y = fromC.Y,
                    Description = fromC.Description,
                    ConnectorInfo = fromC.Connector
                };

                Connector secondCon = new Connector()
                {
                    X = toC.X,
                    Y = toC.Y,
                    Description = toC.Description,
                    ConnectorInfo = toC.Connector
                };

                // draw the arrow
                bool res = DrawFeatherArrow.DrawArrow(devFrom, devTo, secondCon, firstCon, In1, In2, CableNumber.Text);

                // The arrow receives the destination connector before the source one, with the
                // same argument order as the feather call; "Done" appears only on true.
                if (res)
                {
                    MessageBox.Show("Done");
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// get the connector number
        /// </summary>
        private void GetSelectedConnectorNumber()
        {

        }

        /// <summary>
        /// send a square bubble for cable projection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendRectangleBTN_Click(object sender, RoutedEventArgs e)
        {
            // Same steps again, ending in DrawRectangle; it shares the duplicate-number check and
            // the connector lookup.
            try
            {
                // check if this cable exists
                if (favm.CablesFrom.Contains(CableNumber.Text))
                {
                    // A number already present in the source document blocks the rectangle.
                    MessageBox.Show("This cable " + CableNumber.Text + " exists in the source file");
                    return;
                }

                if (favm.CablesTo.Contains(CableNumber.Text))
                {
                    // A number already present in the destination document blocks it too.
                    MessageBox.Show("This cable " + CableNumber.Text + " exists in the destination file");
                    return;
                }

                // find from which bubble to start
                Device devFrom = new Device()
                {
                    Sysname = favm.SelectedDeviceFrom.Sysname,
                    Manufacturer = favm.SelectedDeviceFrom.Manufacturer,
                    Model = favm.SelectedDeviceFrom.Manufacturer + " " + favm.SelectedDeviceFrom.Model,
                    DWG = favm.SelectedDeviceFrom.DWG,
                    Location = favm.SelectedDeviceFrom.Location
                };

                // find to which bubble to end
                Device devTo = new Device()
                {
                    Sysname = favm.SelectedDeviceTo.Sysname,
                    Manufacturer = favm.SelectedDeviceTo.Manufacturer,
                    Model = favm.SelectedDeviceTo.Manufacturer + " " + favm.SelectedDeviceTo.Model,
                    DWG = favm.SelectedDeviceTo.DWG,
                    Location = favm.SelectedDeviceTo.Location
                };

                // get info about the connector from this device
                int selectConFrom = -1;
                // Source input scan; the index maps to Ins only because the panel was filled in
                // Ins order.
                for (int i = 0; i < LeftConnectorsFrom.Children.Count; i++)
                {
                    UIElement element = LeftConnectorsFrom.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConFrom = i;
                        }
                    }
                }
                int selectConFromR = -1;
                // Source output scan, mapping to Outs.
                for (int i = 0; i < RightConnectorsFrom.Children.Count; i++)
                {
                    UIElement element = RightConnectorsFrom.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConFromR = i;
                        }
                    }
                }
                // if nothing was selected return
                if (selectConFrom == -1 && selectConFromR == -1) return;


                // The input index is used unless it is -1, in which case the output index picks
                // from Outs.
                ConnectorViewModel fromC = selectConFrom == -1 ? favm.SelectedDeviceFrom.Outs.ElementAt(selectConFromR) :
                    favm.SelectedDeviceFrom.Ins.ElementAt(selectConFrom);
                string In1 = selectConFrom == -1 ? "OUT" : "IN";

                // get info about the connector to this device
                int selectConTo = -1;
                for (int i = 0; i < LeftConnectorsTo.Children.Count; i++)
                {
                    UIElement element = LeftConnectorsTo.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConTo = i;
                        }
                    }
                }
                int selectConToR = -1;
                for (int i = 0; i < RightConnectorsTo.Children.Count; i++)
                {
                    UIElement element = RightConnectorsTo.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConToR = i;
                        }
                    }
                }
                // Returns silently when no destination row is checked.
                if (selectConTo == -1 && selectConToR == -1) return;

                // Destination connector chosen with the same precedence as the source.
                ConnectorViewModel toC = selectConTo == -1 ? favm.SelectedDeviceTo.Outs.ElementAt(selectConToR) :
                    favm.SelectedDeviceTo.Ins.ElementAt(selectConTo);
                string In2 = selectConTo == -1 ? "OUT" : "IN";

                Connector firstCon = new Connector()
                {
                    X = fromC.X,
                    Y = fromC.Y,
                    Description = fromC.Description,
                    ConnectorInfo = fromC.Connector
                };

                Connector secondCon = new Connector()
                {
                    X = toC.X,
                    Y = toC.Y,
                    Description = toC.Description,
                    ConnectorInfo = toC.Connector
                };

                // draw the rectangle
                bool res = DrawFeatherArrow.DrawRectangle(devFrom, devTo, secondCon, firstCon, In1, In2, CableNumber.Text);

                // Only a true result from DrawRectangle reports success.
                if (res)
                {
                    MessageBox.Show("Done");
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// The send rounded rectangle button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendRoundedRectangleBTN_Click(object sender, RoutedEventArgs e)
        {
            // Same steps, ending in DrawRoundedRectangle, whose result is tested inline rather
            // than stored.
            try
            {
                // check if this cable exists
                if (favm.CablesFrom.Contains(CableNumber.Text))
                {
                    // Duplicate cable number in the source stops the rounded rectangle.
                    MessageBox.Show("This cable " + CableNumber.Text + " exists in the source file");
                    return;
                }

                if (favm.CablesTo.Contains(CableNumber.Text))
                {
                    // Duplicate in the destination stops it as well.
                    MessageBox.Show("This cable " + CableNumber.Text + " exists in the destination file");
                    return;
                }

                // find from which bubble to start
                Device devFrom = new Device()
                {
                    Sysname = favm.SelectedDeviceFrom.Sysname,
                    Manufacturer = favm.SelectedDeviceFrom.Manufacturer,
                    Model = favm.SelectedDeviceFrom.Manufacturer + " " + favm.SelectedDeviceFrom.Model,
                    DWG = favm.SelectedDeviceFrom.DWG,
                    Location = favm.SelectedDeviceFrom.Location
                };

                // find to which bubble to end
                Device devTo = new Device()
                {
                    Sysname = favm.SelectedDeviceTo.Sysname,
                    Manufacturer = favm.SelectedDeviceTo.Manufacturer,
                    Model = favm.SelectedDeviceTo.Manufacturer + " " + favm.SelectedDeviceTo.Model,
                    DWG = favm.SelectedDeviceTo.DWG,
                    Location = favm.SelectedDeviceTo.Location
                };

                // get info about the connector from this device
                int selectConFrom = -1;
                // Last checked source input wins if several rows report checked.
                for (int i = 0; i < LeftConnectorsFrom.Children.Count; i++)
                {
                    UIElement element = LeftConnectorsFrom.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConFrom = i;
                        }
                    }
                }
                int selectConFromR = -1;
                // Source output rows are read into selectConFromR.
                for (int i = 0; i < RightConnectorsFrom.Children.Count; i++)
                {
                    UIElement element = RightConnectorsFrom.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConFromR = i;
                        }
                    }
                }
                // if nothing was selected return
                if (selectConFrom == -1 && selectConFromR == -1) return;


                // Picks Ins by the left index, falling back to Outs by the right index.
                ConnectorViewModel fromC = selectConFrom == -1 ? favm.SelectedDeviceFrom.Outs.ElementAt(selectConFromR) :
                    favm.SelectedDeviceFrom.Ins.ElementAt(selectConFrom);
                string In1 = selectConFrom == -1 ? "OUT" : "IN";

                // get info about the connector to this device
                int selectConTo = -1;
                for (int i = 0; i < LeftConnectorsTo.Children.Count; i++)
                {
                    UIElement element = LeftConnectorsTo.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConTo = i;
                        }
                    }
                }
                int selectConToR = -1;
                for (int i = 0; i < RightConnectorsTo.Children.Count; i++)
                {
                    UIElement element = RightConnectorsTo.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConToR = i;
                        }
                    }
                }
                // Silent return when the destination has no checked connector.
                if (selectConTo == -1 && selectConToR == -1) return;

                // Destination connector resolved like the source.
                ConnectorViewModel toC = selectConTo == -1 ? favm.SelectedDeviceTo.Outs.ElementAt(selectConToR) :
                    favm.SelectedDeviceTo.Ins.ElementAt(selectConTo);
                string In2 = selectConTo == -1 ? "OUT" : "IN";

                Connector firstCon = new Connector()
                {
                    X = fromC.X,
                    Y = fromC.Y,
                    Description = fromC.Description,
                    ConnectorInfo = fromC.Connector
                };

                Connector secondCon = new Connector()
                {
                    X = toC.X,
                    Y = toC.Y,
                    Description = toC.Description,
                    ConnectorInfo = toC.Connector
                };

                // draw the rounded rectangle
                if (DrawFeatherArrow.DrawRoundedRectangle(devFrom, devTo, secondCon, firstCon, In1, In2, CableNumber.Text))
                    MessageBox.Show("Done");
            }
            catch (Exception ex)
            {
                // Any failure, including a missing device selection, is reported by its message
                // alone.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The send hexagon button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendHexagonBTN_Click(object sender, RoutedEventArgs e)
        {
            // Same steps, ending in DrawHexagon.
            try
            {
                // check if this cable exists
                if (favm.CablesFrom.Contains(CableNumber.Text))
                {
                    // Duplicate cable number in the source stops the hexagon.
                    MessageBox.Show("This cable " + CableNumber.Text + " exists in the source file");
                    return;
                }

                if (favm.CablesTo.Contains(CableNumber.Text))
                {
                    // Duplicate in the destination stops it as well.
                    MessageBox.Show("This cable " + CableNumber.Text + " exists in the destination file");
                    return;
                }

                // find from which bubble to start
                Device devFrom = new Device()
                {
                    Sysname = favm.SelectedDeviceFrom.Sysname,
                    Manufacturer = favm.SelectedDeviceFrom.Manufacturer,
                    Model = favm.SelectedDeviceFrom.Manufacturer + " " + favm.SelectedDeviceFrom.Model,
                    DWG = favm.SelectedDeviceFrom.DWG,
                    Location = favm.SelectedDeviceFrom.Location
                };

                // find to which bubble to end
                Device devTo = new Device()
                {
                    Sysname = favm.SelectedDeviceTo.Sysname,
                    Manufacturer = favm.SelectedDeviceTo.Manufacturer,
                    Model = favm.SelectedDeviceTo.Manufacturer + " " + favm.SelectedDeviceTo.Model,
                    DWG = favm.SelectedDeviceTo.DWG,
                    Location = favm.SelectedDeviceTo.Location
                };

                // get info about the connector from this device
                int selectConFrom = -1;
                // Source input scan; -1 means no input row is checked.
                for (int i = 0; i < LeftConnectorsFrom.Children.Count; i++)
                {
                    UIElement element = LeftConnectorsFrom.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConFrom = i;
                        }
                    }
                }
                int selectConFromR = -1;
                // Source output scan; -1 means no output row is checked.
                for (int i = 0; i < RightConnectorsFrom.Children.Count; i++)
                {
                    UIElement element = RightConnectorsFrom.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConFromR = i;
                        }
                    }
                }
                // if nothing was selected return
                if (selectConFrom == -1 && selectConFromR == -1) return;


                // Input before output, as in every send handler.
                ConnectorViewModel fromC = selectConFrom == -1 ? favm.SelectedDeviceFrom.Outs.ElementAt(selectConFromR) :
                    favm.SelectedDeviceFrom.Ins.ElementAt(selectConFrom);
                string In1 = selectConFrom == -1 ? "OUT" : "IN";

                // get info about the connector to this device
                int selectConTo = -1;
                for (int i = 0; i < LeftConnectorsTo.Children.Count; i++)
                {
                    UIElement element = LeftConnectorsTo.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConTo = i;
                        }
                    }
                }
                int selectConToR = -1;
                for (int i = 0; i < RightConnectorsTo.Children.Count; i++)
                {
                    UIElement element = RightConnectorsTo.Children[i];

                    if (element is SelectConnector)
                    {
                        if ((element as SelectConnector).SelectConnectorRBTN.IsChecked == true)
                        {
                            selectConToR = i;
                        }
                    }
                }
                // Silent return without a destination connector.
                if (selectConTo == -1 && selectConToR == -1) return;

                // Destination connector resolved with input precedence.
                ConnectorViewModel toC = selectConTo == -1 ? favm.SelectedDeviceTo.Outs.ElementAt(selectConToR) :
                    favm.SelectedDeviceTo.Ins.ElementAt(selectConTo);
                string In2 = selectConTo == -1 ? "OUT" : "IN";

                Connector firstCon = new Connector()
                {
                    X = fromC.X,
                    Y = fromC.Y,
                    Description = fromC.Description,
                    ConnectorInfo = fromC.Connector
                };

                Connector secondCon = new Connector()
                {
                    X = toC.X,
                    Y = toC.Y,
                    Description = toC.Description,
                    ConnectorInfo = toC.Connector
                };

                // draw the hexagon
                bool res = DrawFeatherArrow.DrawHexagon(devFrom, devTo, secondCon, firstCon, In1, In2, CableNumber.Text);

                // "Done" only when DrawHexagon returns true.
                if (res)
                {
                    MessageBox.Show("Done");
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// when source file changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DocumentsFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // clear the canvas
            CanvasDeviceFrom.Children.Clear();
            // Rows belonging to a device from the previously selected document are removed so they
            // can't be checked and sent. favm's device selection is not changed here.
            LeftConnectorsFrom.Children.Clear();
            RightConnectorsFrom.Children.Clear();
        }

        /// <summary>
        /// when destination file changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DocumentsTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // clear the canvas
            CanvasDeviceTo.Children.Clear();
            // Same for the destination side: its drawing and both connector panels are emptied
            // when its document changes.
            LeftConnectorsTo.Children.Clear();
            RightConnectorsTo.Children.Clear();
        }


        #endregion
    }
}
