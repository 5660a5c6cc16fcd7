/*
 * Draws an equipment item on a WPF Canvas as a schematic block. The block is a white rectangle
 * with name, manufacturer, model and power text. Each connector unit gets a short pin line and a
 * label, with inputs on the left and outputs on the right. BlockHeight sets the number of rows,
 * each row is 20 units tall, and every element is placed by absolute Canvas coordinates through
 * the Text helper.
 */
using evnevia.ViewModels.EquipmentList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace evnevia.Additional
{
    public static class CanvasClass
    {
        /// <summary>
        /// Vertical pitch between pin rows, also used for the padding above and below the rows.
        /// </summary>
        static int _betweenLines = 20;
        /// <summary>
        /// Clears the canvas and redraws it, so it can be called again on the same canvas. Rows are
        /// counted per unit of Quantity rather than per entry, so an entry with Quantity 3 takes
        /// three rows.
        /// </summary>
        public static void CanvasDrawAddSpace(GalririoItemViewModel dv, Canvas BlockCanvas, List<string> typesOfSignal)
        {
            BlockCanvas.Height = 0;
            BlockCanvas.Children.Clear();
            int width = 130;
            double blockHeight = dv.Ins.BlockHeight(dv.Outs);
            // Example: with blockHeight 3, the canvas is 3*20+60 = 120 high and the rectangle is
            // 100 high. The rectangle is placed at top 20, so it ends at 120.
            BlockCanvas.Height = blockHeight * _betweenLines + 3 * _betweenLines;

            Rectangle rect = new Rectangle();
            rect.Stroke = Brushes.Black;
            rect.Fill = Brushes.White;
            rect.Width = width;
            rect.Height = blockHeight * _betweenLines + 2 * _betweenLines;
            BlockCanvas.Children.Add(rect);
            Canvas.SetLeft(rect, 30);
            Canvas.SetTop(rect, 20);

            Text(40, 5, dv.Sysname, BlockCanvas, "Center");

            int counterIns = 0;
            for (int i = 0; i < dv.Ins.Count; i++)
            {
                for (int j = 0; j < Convert.ToInt32(dv.Ins.ElementAt(i).Quantity); j++) // рисует ножки входов
                {
                    // An entry whose Connector and Description are both SPACE draws no pin but
                    // still moves the counter on, which leaves a blank row.
                    if (!((dv.Ins.ElementAt(i).Connector == "SPACE") && (dv.Ins.ElementAt(i).Description == "SPACE")))
                    {
                        Line line = new Line();
                        line.Stroke = Brushes.Black;
                        line.X1 = 15;
                        line.X2 = 30;
                        // Row n sits at y = 41 + 20n, giving 41, 61, 81 and so on.
                        line.Y1 = 41 + counterIns * _betweenLines;
                        line.Y2 = 41 + counterIns * _betweenLines;
                        line.StrokeThickness = 1;
                        BlockCanvas.Children.Add(line);
                    }
                    counterIns++;
                }
            }

            int counterOuts = 0;
            for (int i = 0; i < dv.Outs.Count; i++)
            {
                for (int j = 0; j < Convert.ToInt32(dv.Outs.ElementAt(i).Quantity); j++) // рисует ножки выходов
                {
                    if (!((dv.Outs.ElementAt(i).Connector == "SPACE") && (dv.Outs.ElementAt(i).Description == "SPACE")))
                    {
                        Line line = new Line();
                        line.Stroke = Brushes.Black;
                        // Output pins start at the rectangle's right edge (30 + 130 = 160) and run
                        // outward.
                        line.X1 = 160;
                        line.X2 = 175;
                        line.Y1 = 41 + counterOuts * _betweenLines;
                        line.Y2 = 41 + counterOuts * _betweenLines;
                        line.StrokeThickness = 1;
                        BlockCanvas.Children.Add(line);
                    }
                    counterOuts++;
                }
            }


            Text(40, 17, dv.Manufacturer, BlockCanvas, "Center");
            Text(40, 25, dv.Model, BlockCanvas, "Center");
            // Power text sits just below the pin rows, at y 105 when there are three rows.
            Text(40, blockHeight * _betweenLines + 2 * _betweenLines + 5, dv.Power + " W", BlockCanvas, "Center");

            // Labels are drawn in a second pass with the counter reset, so they line up with the
            // pins drawn above. The skip test is the same SPACE check, written the other way
            // round.
            counterIns = 0;
            for (int i = 0; i < dv.Ins.Count; i++)
                for (int j = 0; j < Convert.ToInt32(dv.Ins.ElementAt(i).Quantity); j++)
                {
                    if ((dv.Ins.ElementAt(i).Connector != "SPACE") || (dv.Ins.ElementAt(i).Description != "SPACE"))
                    {
                        // The 120-wide right-aligned box starts at -95, so the connector name ends
                        // at x 25, just left of the pin.
                        Text(-95,
                        27 + counterIns * _betweenLines,
                        dv.Ins.ElementAt(i).Connector,
                        BlockCanvas, "Right");
                        // Descriptions go inside the rectangle. Entries with more than one unit
                        // get a two-digit index, for example "Audio 01" and "Audio 02".
                        Text(35,
                        33 + counterIns * _betweenLines,
                        Convert.ToInt32(dv.Ins.ElementAt(i).Quantity) > 1
                        ? dv.Ins.ElementAt(i).Description + " " + (j + 1).ToString("D2")
                        : dv.Ins.ElementAt(i).Description,
                        BlockCanvas, "Left");
                    }
                    counterIns++;
                }

            counterOuts = 0;
            for (int i = 0; i < dv.Outs.Count; i++)
                for (int j = 0; j < Convert.ToInt32(dv.Outs.ElementAt(i).Quantity); j++)
                {
                    if ((dv.Outs.ElementAt(i).Connector != "SPACE") || (dv.Outs.ElementAt(i).Description != "SPACE"))
                    {
                        // Output connector names start at x 165, to the right of the output pins.
                        Text(165,
                        27 + counterOuts * _betweenLines,
                        dv.Outs.ElementAt(i).Connector,
                        BlockCanvas, "Left");
                        Text(35,
                        33 + counterOuts * _betweenLines,
                        Convert.ToInt32(dv.Outs.ElementAt(i).Quantity) > 1
                        ? dv.Outs.ElementAt(i).Description + " " + (j + 1).ToString("D2")
                        : dv.Outs.ElementAt(i).Description,
                        BlockCanvas, "Right");
                    }
                    counterOuts++;
                }
        }

        /// <summary>
        /// Adds a black 10-point TextBlock, 120 wide, at the given Canvas position. An Alignment
        /// other than Right, Left or Center leaves the default alignment.
        /// </summary>
        private static void Text(double x, double y, string text, Canvas BlockCanvas, string Alignment)
        {
            TextBlock textInit = new TextBlock(new Run());
            textInit.Width = 120;
            textInit.FontSize = 10;
            textInit.Text = text;
            if (Alignment.Equals("Right")) textInit.TextAlignment = TextAlignment.Right;
            if (Alignment.Equals("Left")) textInit.TextAlignment = TextAlignment.Left;
            if (Alignment.Equals("Center")) { textInit.HorizontalAlignment = HorizontalAlignment.Center; textInit.TextAlignment = TextAlignment.Center; }
            textInit.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            Canvas.SetLeft(textInit, x);
            Canvas.SetTop(textInit, y);
            BlockCanvas.Children.Add(textInit);
        }
    }
}
