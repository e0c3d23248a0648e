// Stand-in for the ReoGrid WPF package (unvell.ReoGrid), which is not served here: cell and
// header bodies. The stand-in control neither paints them nor sends them mouse or key input;
// those methods are here for the project's bodies to override.
using System.Windows.Media;
using unvell.ReoGrid.Events;
using unvell.ReoGrid.Graphics;
using unvell.ReoGrid.Interaction;
using unvell.ReoGrid.Rendering;

namespace unvell.ReoGrid.CellTypes
{
    public interface ICellBody
    {
        void OnSetup(Cell cell);
        void OnPaint(CellDrawingContext dc);
        ICellBody Clone();
    }

    public class CellBody : ICellBody
    {
        public Cell Cell { get; private set; }

        // The cell's area, with (0, 0) at its top-left corner.
        public Rectangle Bounds => Cell?.Bounds ?? default;

        // Called when the body is given to a cell.
        public virtual void OnSetup(Cell cell) => Cell = cell;

        public virtual void OnPaint(CellDrawingContext dc) => dc.DrawCellText();

        // The handlers return true when they have handled the input.
        public virtual bool OnMouseDown(CellMouseEventArgs e) => false;
        public virtual bool OnMouseUp(CellMouseEventArgs e) => false;
        public virtual bool OnKeyDown(KeyCode keyCode) => false;
        public virtual bool OnKeyUp(KeyCode keyCode) => false;

        public virtual ICellBody Clone() => (ICellBody)MemberwiseClone();
    }

    // A body that paints a small box (such as a check box) in the middle of the cell.
    public abstract class ContentCellBody : CellBody
    {
        private const double ContentSize = 14;

        public Rectangle ContentBounds
        {
            get
            {
                var b = Bounds;
                double size = Math.Max(0, Math.Min(ContentSize, Math.Min(b.Width, b.Height)));
                return new Rectangle(b.X + (b.Width - size) / 2, b.Y + (b.Height - size) / 2, size, size);
            }
        }

        public override void OnPaint(CellDrawingContext dc)
        {
            if (ContentBounds.Width > 0 || ContentBounds.Height > 0)
                OnContentPaint(dc);
        }

        public abstract void OnContentPaint(CellDrawingContext dc);
    }

    public class ButtonCell : CellBody
    {
        private readonly string text;

        public ButtonCell(string text) => this.text = text;

        public event EventHandler Click;

        public virtual void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

        public override bool OnMouseUp(CellMouseEventArgs e)
        {
            if (!Bounds.Contains(e.RelativePosition)) return false;
            PerformClick();
            return true;
        }

        public override bool OnKeyUp(KeyCode keyCode)
        {
            if (keyCode != KeyCode.Space) return false;
            PerformClick();
            return true;
        }

        public override void OnPaint(CellDrawingContext dc)
        {
            dc.Graphics.DrawAndFillRectangle(Bounds, SolidColor.FromArgb(160, 160, 160), SolidColor.FromArgb(230, 230, 230));
            dc.Graphics.DrawText(text, "Segoe UI", 9, SolidColor.Black, Bounds, ReoGridHorAlign.Center, ReoGridVerAlign.Middle);
        }
    }

    // The cell's data follows the box (true or false), so it is saved with the sheet.
    public class CheckBoxCell : ContentCellBody
    {
        public CheckBoxCell(bool isChecked) => IsChecked = isChecked;

        public bool IsChecked { get; private set; }

        public override void OnSetup(Cell cell)
        {
            base.OnSetup(cell);
            cell.Data = IsChecked;
        }

        public virtual void ToggleCheckStatus()
        {
            IsChecked = !IsChecked;
            if (Cell != null) Cell.Data = IsChecked;
        }

        public override bool OnMouseUp(CellMouseEventArgs e)
        {
            if (!ContentBounds.Contains(e.RelativePosition)) return false;
            ToggleCheckStatus();
            return true;
        }

        public override bool OnKeyUp(KeyCode keyCode)
        {
            if (keyCode != KeyCode.Space) return false;
            ToggleCheckStatus();
            return true;
        }

        public override void OnContentPaint(CellDrawingContext dc)
        {
            var b = ContentBounds;
            dc.Graphics.DrawAndFillRectangle(b, SolidColor.FromArgb(120, 120, 120), SolidColor.White);
            if (!IsChecked) return;
            var pen = new Pen(Brushes.Black, 2);
            var corner = new System.Windows.Point(b.X + b.Width * 0.4, b.Y + b.Height * 0.75);
            dc.Graphics.PlatformGraphics.DrawLine(pen, new System.Windows.Point(b.X + b.Width * 0.2, b.Y + b.Height * 0.5), corner);
            dc.Graphics.PlatformGraphics.DrawLine(pen, corner, new System.Windows.Point(b.X + b.Width * 0.8, b.Y + b.Height * 0.25));
        }
    }

    // A body drawn in a column header in place of its text.
    public abstract class HeaderBody
    {
        internal ColumnHeader header;

        // The header's area, with (0, 0) at its top-left corner.
        public Rectangle Bounds => header?.Bounds ?? default;

        public abstract void OnPaint(CellDrawingContext dc);
    }
}

namespace unvell.ReoGrid.Interaction
{
    // Windows virtual-key codes.
    public enum KeyCode
    {
        Space = 0x20,
    }
}
