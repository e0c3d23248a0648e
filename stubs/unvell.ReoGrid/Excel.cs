// Stand-in for the ReoGrid WPF package (unvell.ReoGrid), which is not served here: saving a
// worksheet to .xlsx through ClosedXML (values, styles, borders, merges, sizes, page breaks and
// floating images).
using System.IO;
using System.Windows.Media.Imaging;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;
using unvell.ReoGrid.DataFormat;
using unvell.ReoGrid.Drawing;
using unvell.ReoGrid.Graphics;

namespace unvell.ReoGrid.IO
{
    public enum FileFormat
    {
        /// <summary>
        /// The package also has other formats, such as CSV and its own ReoGrid format; this stub
        /// has only this one.
        /// </summary>
        Excel2007,
    }

    internal static class ExcelWriter
    {
        // Sheet sizes are in pixels; Excel rows are in points and columns in characters (about 7 px).
        internal static void Write(Worksheet sheet, string path)
        {
            using var book = new XLWorkbook();
            // Only the current worksheet is written, under the fixed name Sheet1; the package
            // writes every worksheet of the workbook under its own name.
            var ws = book.Worksheets.Add("Sheet1");
            for (int c = 0; c < sheet.cols.Count; c++)
                ws.Column(c + 1).Width = sheet.cols[c].Width / 7.0;
            for (int r = 0; r < sheet.rows.Count; r++)
            {
                ws.Row(r + 1).Height = sheet.rows[r].Height * 0.75;
                foreach (var cell in sheet.rows[r].cells.Values)
                    WriteCell(cell, ws.Cell(r + 1, cell.Column + 1));
            }
            foreach (var cell in sheet.rows.SelectMany(r => r.cells.Values).Where(c => c.mergeRows * c.mergeCols > 1))
                ws.Range(cell.Row + 1, cell.Column + 1, cell.Row + cell.mergeRows, cell.Column + cell.mergeCols).Merge();
            // A break before row r (from 0) comes after Excel's row r (from 1).
            foreach (int r in sheet.pageBreakRows.Where(r => r > 0 && r < sheet.rows.Count))
                ws.PageSetup.AddHorizontalPageBreak(r);
            foreach (var image in sheet.FloatingObjects)
                WriteImage(sheet, ws, image);
            book.SaveAs(path);
        }

        private static void WriteCell(Cell cell, IXLCell x)
        {
            switch (cell.data)
            {
                case null:
                    break;
                case RichText text:
                    var rich = x.CreateRichText();
                    foreach (var (run, italic) in text.runs)
                    {
                        var part = rich.AddText(run).SetItalic(italic);
                        if (text.DefaultFontName != null) part.SetFontName(text.DefaultFontName);
                        if (text.DefaultFontSize > 0) part.SetFontSize(text.DefaultFontSize);
                    }
                    break;
                case DateTime date:
                    x.Value = date;
                    break;
                case bool flag:
                    x.Value = flag;
                    break;
                case double or float or decimal or int or long or short or byte:
                    x.Value = Convert.ToDouble(cell.data);
                    if (cell.dataFormat == CellDataFormatFlag.Number && cell.dataFormatArgs is NumberDataFormatter.NumberFormatArgs args)
                        x.Style.NumberFormat.Format = args.DecimalPlaces > 0 ? "0." + new string('0', args.DecimalPlaces) : "0";
                    break;
                default:
                    x.Value = cell.DisplayText;
                    break;
            }

            var s = cell.Style;
            if (s.FontName != null) x.Style.Font.FontName = s.FontName;
            if (s.FontSize > 0) x.Style.Font.FontSize = s.FontSize;
            x.Style.Font.Bold = s.Bold;
            x.Style.Font.Italic = s.Italic;
            if (s.Underline) x.Style.Font.Underline = XLFontUnderlineValues.Single;
            if (s.BackColor.A > 0) x.Style.Fill.BackgroundColor = ToXL(s.BackColor);
            if (s.HAlign != ReoGridHorAlign.General)
                x.Style.Alignment.Horizontal = s.HAlign switch
                {
                    ReoGridHorAlign.Left => XLAlignmentHorizontalValues.Left,
                    ReoGridHorAlign.Center => XLAlignmentHorizontalValues.Center,
                    _ => XLAlignmentHorizontalValues.Right,
                };
            if (s.VAlign != ReoGridVerAlign.General)
                x.Style.Alignment.Vertical = s.VAlign switch
                {
                    ReoGridVerAlign.Top => XLAlignmentVerticalValues.Top,
                    ReoGridVerAlign.Middle => XLAlignmentVerticalValues.Center,
                    _ => XLAlignmentVerticalValues.Bottom,
                };
            x.Style.Alignment.WrapText = s.TextWrap != TextWrapMode.NoWrap || cell.data is RichText { TextWrap: not TextWrapMode.NoWrap };

            var border = x.Style.Border;
            foreach (var (side, b) in cell.borders)
            {
                var line = b.Style == BorderLineStyle.Dotted ? XLBorderStyleValues.Dotted : XLBorderStyleValues.Thin;
                var color = ToXL(b.Color);
                switch (side)
                {
                    case BorderPositions.Top: border.TopBorder = line; border.TopBorderColor = color; break;
                    case BorderPositions.Bottom: border.BottomBorder = line; border.BottomBorderColor = color; break;
                    case BorderPositions.Left: border.LeftBorder = line; border.LeftBorderColor = color; break;
                    case BorderPositions.Right: border.RightBorder = line; border.RightBorderColor = color; break;
                }
            }
        }

        // Encoded as PNG and anchored at the cell under its top-left corner, plus the offset inside it.
        private static void WriteImage(Worksheet sheet, IXLWorksheet ws, ImageObject image)
        {
            if (image.Image is not BitmapSource bitmap) return;
            var png = new MemoryStream();
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(png);
            png.Position = 0;

            int r = 0, c = 0;
            double x = image.Location.X, y = image.Location.Y;
            for (; r < sheet.rows.Count - 1 && y >= sheet.rows[r].Height; r++) y -= sheet.rows[r].Height;
            for (; c < sheet.cols.Count - 1 && x >= sheet.cols[c].Width; c++) x -= sheet.cols[c].Width;
            ws.AddPicture(png, XLPictureFormat.Png)
                .MoveTo(ws.Cell(r + 1, c + 1), (int)x, (int)y)
                .WithSize((int)image.Width, (int)image.Height);
        }

        private static XLColor ToXL(SolidColor c) => XLColor.FromArgb(c.A, c.R, c.G, c.B);
    }
}
