/*
 * Draws a spinner of nine ellipses placed on a circle and turns it by rotating the SpinnerRotate
 * transform a tenth of a turn on each timer tick. The constructor creates the timer and starts it
 * at once. The loaded handler lays out the ellipses, and the unloaded and visibility handlers stop
 * or restart the ticks through one shared timer whose Tick subscription Start adds and Stop
 * removes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace ZalraNia.View.Controls
{
    /// <summary>
    /// Interaction logic for CircularBusyIndicator.xaml
    /// </summary>
    public partial class CircularBusyIndicator : UserControl
    {
        private readonly DispatcherTimer animationTimer;

        public CircularBusyIndicator()
        {
            InitializeComponent();
            // ContextIdle priority lets the ticks run only after work of higher priority on this
            // dispatcher, such as layout and input.
            animationTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, this.Dispatcher);
            animationTimer.Interval = new TimeSpan(0, 0, 0, 0, 75);
            Start();
        }

        private void Start()
        {
            animationTimer.Tick += HandleAnimationTick;
            animationTimer.Start();
        }

        private void Stop()
        {
            animationTimer.Stop();
            animationTimer.Tick -= HandleAnimationTick;
        }

        private void HandleAnimationTick(object sender, EventArgs e)
        {
            // Adds 36 degrees on each 75 ms tick, so ten ticks make a full turn in 750 ms, and 324
            // + 36 wraps back to 0.
            SpinnerRotate.Angle = (SpinnerRotate.Angle + 36) % 360;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            const double offset = Math.PI;
            // Splits the circle into ten slots of 36 degrees; only nine ellipses fill them, which
            // leaves one slot empty.
            const double step = Math.PI * 2 / 10.0;

            SetPosition(C0, offset, 0, step);
            SetPosition(C1, offset, 1, step);
            SetPosition(C2, offset, 2, step);
            SetPosition(C3, offset, 3, step);
            SetPosition(C4, offset, 4, step);
            SetPosition(C5, offset, 5, step);
            SetPosition(C6, offset, 6, step);
            SetPosition(C7, offset, 7, step);
            SetPosition(C8, offset, 8, step);
        }

        private void SetPosition(Ellipse ellipse, double offset, double posOffSet, double step)
        {
            // Places the ellipse on a circle of radius 50 around (50, 50) in canvas coordinates.
            // With offset π, slot 0 lands at Left 50, Top 0, and slot 1 at about Left 20.6, Top
            // 9.5.
            ellipse.SetValue(Canvas.LeftProperty, 50.0 + Math.Sin(offset + posOffSet * step) * 50);
            ellipse.SetValue(Canvas.TopProperty, 50 + Math.Cos(offset + posOffSet * step) * 50);
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                Start();
            else
                Stop();
        }
    }
}
