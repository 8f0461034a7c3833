// Stand-in for the SegmentsControls library, which no package registry serves: it draws one cell
// per element and shows the characters of Value in them as plain text, not as sixteen segments.
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace SegmentsControls
{
    public class SixteenSegmentsStack : FrameworkElement
    {
        private string _value = string.Empty;
        private Brush _selectedFillBrush = Brushes.Gray;

        public int ElementsCount { get; set; }

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value ?? string.Empty;
                InvalidateVisual();
            }
        }

        public Brush SelectedFillBrush
        {
            get { return _selectedFillBrush; }
            set
            {
                _selectedFillBrush = value;
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (ElementsCount <= 0)
                return;
            double cellWidth = ActualWidth / ElementsCount;
            var cellPen = new Pen(Brushes.DimGray, 1);
            var typeface = new Typeface("Consolas");
            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            for (int i = 0; i < ElementsCount; i++)
            {
                var cell = new Rect(i * cellWidth, 0, cellWidth, ActualHeight);
                drawingContext.DrawRectangle(null, cellPen, cell);
                if (i >= _value.Length)
                    continue;
                var text = new FormattedText(_value[i].ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    typeface, ActualHeight * 0.8, SelectedFillBrush, pixelsPerDip);
                drawingContext.DrawText(text, new Point(cell.X + (cellWidth - text.Width) / 2, (ActualHeight - text.Height) / 2));
            }
        }
    }
}
