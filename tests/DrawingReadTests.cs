using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using galririo_engine.CadInteraction;
using galririo_engine.Models.EquipmentList;
using Xunit;

namespace GalririoProjectManager.Tests
{
    public class DrawingReadTests
    {
        private static (string Tag, string Text)[] DeviceAttributes(string sysname) => new[]
        {
            ("SYSNAME", sysname), ("LOCATION", "Room 2"), ("MODEL", "Acme X 200"), ("POWER", "150 W"), ("IP", "10.0.0.5"),
            ("OPTION1", "Dante"), ("HARD1", "Fan kit")
        };

        [Fact]
        public void EquipmentListListsDevicesPanelsRacksAndAssignmentsWithOptionsAfterTheirDevice()
        {
            var folder = Drawing.TempFolder();
            string path;
            using (var drawing = new Drawing())
            {
                var device = drawing.DeviceBlock("DEV");
                drawing.Insert(device, 100, 50, DeviceAttributes("SW-01"));
                var panel = drawing.Block("PATCH");
                drawing.Insert(panel, 0, 0, ("PATCHNAME", "PP-01"), ("LOCATION", "Rack A"), ("QUANTITY", "24"), ("PATCHDEPTH", "100"), ("TYPE", "RJ45"));
                drawing.Insert(drawing.Block("RACK"), 0, 0, ("RACKNAME", "R-01"), ("SIZE", "42"), ("DEPTH", "800"));
                drawing.Add(Drawing.Text("note"), "GALRIRIOEquipmentAssignment", "Cable", "CAT6", "3");
                path = drawing.Save(folder, "plan.dwg");
            }

            var items = GetInfo.GetItems(path);

            Assert.Equal(new[] { "Cable", "Device", "Hard Option", "Soft Option", "Patch Panel", "Rack" }, items.Select(x => x.Type));
            var sw = Assert.IsType<Device>(items[1]);
            Assert.Equal(("SW-01", "Acme", "X 200", 150.0, "10.0.0.5", "Room 2", 1), (sw.Sysname, sw.Manufacturer, sw.Model, sw.Power, sw.IP, sw.Location, sw.Quantity));
            Assert.Equal(folder, sw.ProjectLocation);
            Assert.Equal(("Fan kit", "Acme"), (items[2].Model, items[2].Manufacturer));
            Assert.Equal("Dante", items[3].Model);
            var input = Assert.Single(sw.Ins);
            Assert.Equal(("IN1", "HDMI", "VIDEO", 94.0, 50.0), (input.ConnectorInfo, input.Description, input.Layer, input.X, input.Y));
            var output = Assert.Single(sw.Outs);
            Assert.Equal(("OUT1", "SDI", "AUDIO", 116.0, 60.0), (output.ConnectorInfo, output.Description, output.Layer, output.X, output.Y));
            Assert.Equal("Patch Panel, Size is 24, Depth is 100, Connectors: RJ45", items[4].Description);
            Assert.Equal("Rack, 42 units, depth 800", items[5].Description);
            Assert.Equal(("CAT6", 3), (items[0].Model, items[0].Quantity));
        }

        [Fact]
        public void ConnectorStubsAreMeasuredAtTheBlockScaleAndRotation()
        {
            var folder = Drawing.TempFolder();
            string path;
            using (var drawing = new Drawing())
            {
                var block = drawing.DeviceBlock("DEV");
                drawing.Insert(block, 0, 0, DeviceAttributes("SW-01")).ScaleFactors = new Autodesk.AutoCAD.Geometry.Scale3d(2, 2, 2);
                // Mirrored: a negative X scale still gives stubs of length 12.
                drawing.Insert(block, 0, 0, DeviceAttributes("SW-02")).ScaleFactors = new Autodesk.AutoCAD.Geometry.Scale3d(-2, 2, 2);
                path = drawing.Save(folder, "scaled.dwg");
            }

            var devices = GetInfo.GetItems(path).OfType<Device>().ToList();

            Assert.Equal((-12.0, 0.0), (devices[0].Ins.Single().X, devices[0].Ins.Single().Y));
            Assert.Equal((32.0, 20.0), (devices[0].Outs.Single().X, devices[0].Outs.Single().Y));
            Assert.Equal((-32.0, 20.0), (devices[1].Ins.Single().X, devices[1].Ins.Single().Y));
            Assert.Equal((12.0, 0.0), (devices[1].Outs.Single().X, devices[1].Outs.Single().Y));
        }

        [Fact]
        public void BlocksThatMatchNoKindOrLackAnAttributeAreLeftOutAndRepeatedSysnamesOnlyWithoutDuplicates()
        {
            var folder = Drawing.TempFolder();
            string path;
            using (var drawing = new Drawing())
            {
                var device = drawing.DeviceBlock("DEV");
                drawing.Insert(drawing.Block("TITLE"), 0, 0, ("DRAWN", "JS"));
                drawing.Insert(device, 0, 0, ("SYSNAME", "NO-LOCATION"), ("MODEL", "Acme X"));
                drawing.Insert(device, 0, 0, DeviceAttributes("SW-01"));
                drawing.Insert(device, 50, 0, DeviceAttributes("SW-01"));
                path = drawing.Save(folder, "plan.dwg");
            }

            Assert.Equal(new[] { "SW-01" }, GetInfo.GetItems(path).OfType<Device>().Select(x => x.Sysname));
            Assert.Equal(new[] { "SW-01", "SW-01" }, GetInfo.GetItemsWithDuplicates(path).OfType<Device>().Select(x => x.Sysname));
        }

        [Fact]
        public void CableListReadsLabelsOnceEachMarksSharedEndpointsAndTakesTypeAndLengthFromTheirLabels()
        {
            var folder = Drawing.TempFolder();
            string path;
            using (var drawing = new Drawing())
            {
                drawing.Add(Drawing.Text("C2"), "AADBMarkCablesReport", "C2", "SW-01|OUT1|SDI||Room 2|X 200", "MON-01|IN1|#IN1;HDMI||Room 3|M 1");
                drawing.Add(Drawing.Text("C1"), "AADBMarkCablesReport", "C1", "SW-01|OUT1|SDI||Room 2|X 200", "PRJ-01|IN2|HDMI||Room 4|P 5");
                drawing.Add(Drawing.Text("C1"), "AADBMarkCablesReport", "C1", "copy|of|the|other|end|label", "x|x|x|x|x|x");
                drawing.Add(Drawing.Text("C1"), "AADBMarkCablesType", "CAT6");
                drawing.Add(Drawing.Text("C1"), "AADBRoutes", "R1,R2");
                path = drawing.Save(folder, "cables.dwg");
            }

            var cables = GetCablesInfo.GetCables(path);

            Assert.Equal(new[] { "C1", "C2" }, cables.Select(x => x.CableNumber));
            var c1 = cables[0];
            Assert.Equal(("SW-01", "OUT1", "SDI", "Room 2", "X 200"), (c1.SysnameOut, c1.ConnectorOut, c1.PortOut, c1.LocationOut, c1.ModelOut));
            Assert.Equal(("PRJ-01", "IN2", "HDMI", "Room 4", "P 5"), (c1.SysnameIn, c1.ConnectorIn, c1.PortIn, c1.LocationIn, c1.ModelIn));
            Assert.Equal(("CAT6", "R1,R2"), (c1.CableType, c1.CableLength));
            Assert.Equal("HDMI", cables[1].PortIn);
            Assert.All(cables, x => Assert.Equal("Yellow", x.CableColor));
        }

        [Fact]
        public void FloorPlansReadConduitsRoutesWithTheirMeasuredLengthAndAdditionalComponents()
        {
            var folder = Drawing.TempFolder();
            string path;
            using (var drawing = new Drawing())
            {
                drawing.Add(Drawing.Polyline((0, 0, 0), (10, 0, 0)), "GALRIRIOCableRoutes", "id-1", "PVC20", "25");
                drawing.Add(Drawing.Polyline((0, 0, 0), (30, 0, 0)));
                // A half circle of diameter 20 (bulge 1) after a straight run of 100.
                drawing.Add(Drawing.Polyline((0, 0, 0), (100, 0, 1), (100, 20, 0)), "GALRIRIORoutesTitle", "id-2", "Tray B", "5");
                drawing.Add(Drawing.Polyline((0, 0, 0), (7, 0, 0)), "GALRIRIORoutesTitle", "id-3", "Tray A", "5");
                drawing.Add(Drawing.Text("box"), "GALRIRIOAdditionalComponents", "Box", "3", "Clip", "12", "Orphan");
                path = drawing.Save(folder, "floor.dwg");
            }

            var conduit = Assert.Single(GetConduits.GetCableConduits(path));
            Assert.Equal(("PVC20", "25"), (conduit.Model, conduit.Length));
            Assert.NotEqual("id-1", conduit.UniqueId);

            var routes = GetRoutes.GetCableRoutes(path);
            Assert.Equal(new[] { ("Tray A", "7"), ("Tray B", "131") }, routes.Select(x => (x.Model, x.Length)));

            var components = GetComponents.GetAdditionalComponents(path);
            Assert.Equal(new[] { ("Box", 3), ("Clip", 12) }, components.Select(x => (x.Model, x.Quantity)));
        }
    }
}
