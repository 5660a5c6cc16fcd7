/*
 * Builds the cell styles that the exports apply with SetCellStyle: a header style, a plain
 * bordered style, and warning and error styles. Every style has a thin border on all four sides,
 * and the header, warning and error styles add a solid fill. Each method creates its style from
 * the SLDocument passed in, so a style must be requested again for every new document.
 */
using System.Drawing;
using DocumentFormat.OpenXml.Spreadsheet;
using SpreadsheetLight;
using Color = System.Drawing.Color;

namespace evnevia.Excel
{
    public static class ExcelStyles
    {
        /// <summary>
        /// Solid SkyBlue fill; with a solid pattern the first colour given is the visible one. Text
        /// is centred vertically.
        /// </summary>
        public static SLStyle GetHeaderStyle(SLDocument sl)
        {
            var headerStyle = sl.CreateStyle();
            headerStyle.Fill.SetPattern(PatternValues.Solid, System.Drawing.Color.SkyBlue,
                System.Drawing.Color.DarkSalmon);
            headerStyle.Border.LeftBorder.BorderStyle = BorderStyleValues.Thin;
            headerStyle.Border.RightBorder.BorderStyle = BorderStyleValues.Thin;
            headerStyle.Border.TopBorder.BorderStyle = BorderStyleValues.Thin;
            headerStyle.Border.BottomBorder.BorderStyle = BorderStyleValues.Thin;
            headerStyle.Alignment.Vertical = VerticalAlignmentValues.Center;
            return headerStyle;
        }

        public static SLStyle GetCommonStyle(SLDocument sl)
        {
            var commonStyle = sl.CreateStyle();
            commonStyle.Border.LeftBorder.BorderStyle = BorderStyleValues.Thin;
            commonStyle.Border.RightBorder.BorderStyle = BorderStyleValues.Thin;
            commonStyle.Border.TopBorder.BorderStyle = BorderStyleValues.Thin;
            commonStyle.Border.BottomBorder.BorderStyle = BorderStyleValues.Thin;
            return commonStyle;
        }

        /// <summary>
        /// Solid Khaki fill with the same thin border on all sides.
        /// </summary>
        public static SLStyle GetWarningStyle(SLDocument sl)
        {
            var warningStyle = sl.CreateStyle();
            warningStyle.Fill.SetPattern(PatternValues.Solid, 
                Color.Khaki,
                Color.Black);
            warningStyle.Border.LeftBorder.BorderStyle = BorderStyleValues.Thin;
            warningStyle.Border.RightBorder.BorderStyle = BorderStyleValues.Thin;
            warningStyle.Border.TopBorder.BorderStyle = BorderStyleValues.Thin;
            warningStyle.Border.BottomBorder.BorderStyle = BorderStyleValues.Thin;
            return warningStyle;
        }

        /// <summary>
        /// Same as the warning style but filled with DarkOrange.
        /// </summary>
        public static SLStyle GetErrorStyle(SLDocument sl)
        {
            var warningStyle = sl.CreateStyle();
            warningStyle.Fill.SetPattern(PatternValues.Solid, 
                Color.DarkOrange,
                Color.Black);
            warningStyle.Border.LeftBorder.BorderStyle = BorderStyleValues.Thin;
            warningStyle.Border.RightBorder.BorderStyle = BorderStyleValues.Thin;
            warningStyle.Border.TopBorder.BorderStyle = BorderStyleValues.Thin;
            warningStyle.Border.BottomBorder.BorderStyle = BorderStyleValues.Thin;
            return warningStyle;
        }
    }
}
