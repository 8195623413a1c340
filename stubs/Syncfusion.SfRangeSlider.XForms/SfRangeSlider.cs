// Stand-in for Syncfusion's SfRangeSlider: a slider whose Value stays within Minimum..Maximum,
// snaps to steps or ticks, and raises ValueChanging when it changes.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfRangeSlider.XForms
{
    public enum SnapsTo { None, StepValues, Ticks }

    public enum TickPlacement { None, BottomRight, TopLeft }

    public enum ToolTipPlacement { None, BottomRight }

    public class ValueEventArgs : EventArgs
    {
        public double Value { get; internal set; }
    }

    public class DragThumbEventArgs : EventArgs
    {
    }

    public class SfRangeSlider : View
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(SfRangeSlider), 0.0,
                coerceValue: (b, v) => ((SfRangeSlider)b).Coerce((double)v),
                propertyChanged: (b, o, n) => ((SfRangeSlider)b).ValueChanging?.Invoke(b, new ValueEventArgs { Value = (double)n }));

        public event EventHandler<ValueEventArgs> ValueChanging;
        public event EventHandler<DragThumbEventArgs> DragStarted;
        public event EventHandler<DragThumbEventArgs> DragCompleted;

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;
        public double StepFrequency { get; set; } = 1;
        public double TickFrequency { get; set; } = 1;
        public SnapsTo SnapsTo { get; set; }
        public double RangeStart { get; set; }
        public double RangeEnd { get; set; }
        public StackOrientation Orientation { get; set; }
        public bool ShowRange { get; set; }
        public bool ShowValueLabel { get; set; }
        public TickPlacement TickPlacement { get; set; }
        public ToolTipPlacement ToolTipPlacement { get; set; }
        public Color TrackColor { get; set; }
        public Color TrackSelectionColor { get; set; }
        public Color KnobColor { get; set; }
        public Color TickColor { get; set; }

        /// <summary>
        /// A drag of the thumb by the user (the device's touch): DragStarted, Value; the finger stays on the
        /// thumb until the returned action lifts it (DragCompleted).
        /// </summary>
        public Action DragTo(double value)
        {
            // DragTo has no counterpart in Syncfusion's control, whose drag events come only from
            // touch. Here a test raises DragStarted, sets Value and gets back the DragCompleted
            // call, so ValueChanging fires while the drag is still open.
            DragStarted?.Invoke(this, new DragThumbEventArgs());
            Value = value;
            return () => DragCompleted?.Invoke(this, new DragThumbEventArgs());
        }

        double Coerce(double value)
        {
            double step = SnapsTo == SnapsTo.StepValues ? StepFrequency : SnapsTo == SnapsTo.Ticks ? TickFrequency : 0;
            if (step > 0)
                value = Minimum + Math.Round((value - Minimum) / step) * step;
            return Math.Max(Minimum, Math.Min(Maximum, value));
        }
    }
}
