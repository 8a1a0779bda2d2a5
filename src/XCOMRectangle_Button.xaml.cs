/*
 * Builds the bevelled outline shapes for rectangular buttons and toggles a selection highlight.
 * XCOMRectangleViewModel subscribes to its owner's SizeChanged event and regenerates three point
 * collections on each change, raising OnPropertyChanged for each. XCOMRectangle_Button makes such
 * a view model its DataContext and hooks the parent window's Closing event once loaded. On closing
 * it disposes the view model, clears the DataContext and unhooks itself. The PulseAnimation
 * dependency property shows or collapses selectionPolygon.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;

namespace ModLauncherWPF
{
    public class XCOMRectangleViewModel : Notifier, System.IDisposable
    {
        private PointCollection _borderPoints;

        public PointCollection BorderPoints
        {
            get { return _borderPoints; }
            set
            {
                // The check compares references, and GeneratePointCollections always assigns new
                // collections, so every regeneration raises a notification.
                if (_borderPoints == value) { return; }

                _borderPoints = value;
                OnPropertyChanged("BorderPoints");
            }
        }

        private PointCollection _fillPoints;

        public PointCollection FillPoints
        {
            get { return _fillPoints; }
            set
            {
                if (_fillPoints == value) { return; }

                _fillPoints = value;
                OnPropertyChanged("FillPoints");
            }
        }

        private PointCollection _highlightPoints;

        public PointCollection HighlightPoints
        {
            get { return _highlightPoints; }
            set
            {
                if (_highlightPoints == value) { return; }

                _highlightPoints = value;
                OnPropertyChanged("HighlightPoints");
            }
        }

        /// <summary>
        /// Becomes null after disposal, so a later size change cannot reach this view model.
        /// </summary>
        private FrameworkElement _owner = null;

        public XCOMRectangleViewModel(FrameworkElement owner)
        {
            _owner = owner;
            // With a null owner nothing is subscribed and the three collections stay null.
            if (_owner != null)
            {
                _owner.SizeChanged += HandleSizeChanged;
                GeneratePointCollections();
            }
        }

        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            GeneratePointCollections();
        }

        private void GeneratePointCollections()
        {
            // For a 200x40 owner, Height becomes 38 and Split 31. The border runs (0,0), (0,31),
            // (8,38), (200,38), (200,7), (192,0), cutting the bottom-left and top-right corners.
            double Width = _owner.Width;
            double Height = _owner.Height - 2;
            double Split = Height - 7;

            double Indent = 8;

            List < Point > TempBorderPoints = new List<Point>();
            TempBorderPoints.Add(new Point(0, 0));
            TempBorderPoints.Add(new Point(0, Split));
            TempBorderPoints.Add(new Point(Indent, Height));
            TempBorderPoints.Add(new Point(Width, Height));
            TempBorderPoints.Add(new Point(Width, 7));
            TempBorderPoints.Add(new Point(Width - Indent, 0));
            BorderPoints = new PointCollection(TempBorderPoints);
            
            List<Point> TempFillPoints = new List<Point>();
            // The fill is the same shape inset by about three units, e.g. (3,3), (3,31), (8,36),
            // (197,36), (197,8), (192,3) for the 200x40 case.
            TempFillPoints.Add(new Point(3, 3));
            TempFillPoints.Add(new Point(3, Split));
            TempFillPoints.Add(new Point(Indent, Height - 2));
            TempFillPoints.Add(new Point(Width - 3, Height - 2));
            TempFillPoints.Add(new Point(Width - 3, 8));
            TempFillPoints.Add(new Point(Width - Indent, 3));
            FillPoints = new PointCollection(TempFillPoints);
            // Each PointCollection is built from the list's points, so FillPoints and
            // HighlightPoints are separate objects with equal points.
            HighlightPoints = new PointCollection(TempFillPoints);
        }

        #region IDisposable Support

        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            // A second call does nothing, because disposedValue is already true.
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_owner != null)
                    {
                        // Unsubscribing releases the owner's reference to this view model through
                        // the event.
                        _owner.SizeChanged -= HandleSizeChanged;
                        _owner = null;
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion  
    }

    /// <summary>
    /// Interaction logic for XCOMRectangle_Button.xaml
    /// </summary>
    public partial class XCOMRectangle_Button : UserControl
    {
        #region Publically accessible members
        // DependencyProperty code
        public static readonly DependencyProperty PulseAnimationProperty = DependencyProperty.Register("PulseAnimation", typeof(bool), typeof(XCOMRectangle_Button), new PropertyMetadata(false, OnPulseAnimationChanged));

        // public properties
        public bool PulseAnimation
        {
            get { return (bool)GetValue(PulseAnimationProperty); }
            set { SetValue(PulseAnimationProperty, value); }
        }
        #endregion

        #region Private methods
        // event responses
        private static void OnPulseAnimationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The static metadata callback forwards to the instance handler below.
            XCOMRectangle_Button button = d as XCOMRectangle_Button;
            if (d != null)
            {
                button.OnPulseAnimationChanged(e);
            }
        }

        private void OnPulseAnimationChanged(DependencyPropertyChangedEventArgs e)
        {
            // Only a true new value shows the polygon. False collapses it, so it takes no layout
            // space.
            if ((e.NewValue is bool) && ((bool)e.NewValue))
            {
                selectionPolygon.Visibility = Visibility.Visible;
            }
            else
            {
                selectionPolygon.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        #region Constructors
        public XCOMRectangle_Button()
        {

            InitializeComponent();

            // Passing this makes the outline points follow this control's size.
            DataContext = new XCOMRectangleViewModel(this);
            Loaded += HandleLoaded;

            // The change callback does not fire for the default false, so the polygon is hidden
            // here to match that default.
            selectionPolygon.Visibility = Visibility.Collapsed;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow needs the control to be in a window's tree, which is why this waits
            // for Loaded.
            Window parentWindow = Window.GetWindow(this);

            if (parentWindow != null)
            {
                parentWindow.Closing += HandleParentWindowClosing;
            }

            // Unsubscribing keeps a later Loaded from adding a second Closing handler.
            Loaded -= HandleLoaded;
        }

        private void HandleParentWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XCOMRectangleViewModel ourDataContext = DataContext as XCOMRectangleViewModel;
            if (ourDataContext != null)
            {
                ourDataContext.Dispose();
                // Clearing the DataContext stops bindings from reading the disposed view model.
                DataContext = null;
            }

            Window parentWindow = sender as Window;
            if (parentWindow != null)
            {
                // Unhooking lets the window drop its reference to this control.
                parentWindow.Closing -= HandleParentWindowClosing;
            }
        }
        #endregion
    }
}
