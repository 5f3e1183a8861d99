/*
 * A ribbon window that turns two bindable view-model properties into secondary windows. Setting
 * ModalContent to a non-null ModalViewModel shows a blocking PATModalWindow over a blurred,
 * darkened owner and cleans up once that window closes. Setting BusyContent shows a non-blocking
 * BusyWindow along the bottom of the work area and disables the owner. Both view models raise
 * OnCloseRequest into OnModalCloseRequest, which closes the window whose DataContext raised it and
 * re-enables every other window; that is how a disabled owner gets its input back.
 */
using Fluent;
using ZalraNia.View;
using ZalraNia.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace ZalraNia.View.Controls
{
    public class MyWindow : RibbonWindow
    {
        /// <summary>
        /// The change callbacks run only when the new value differs from the old one, so assigning
        /// the same view model instance again shows no second window.
        /// </summary>
        public static readonly DependencyProperty ModalContentProperty = DependencyProperty.Register("ModalContent", typeof(ModalViewModel), typeof(MyWindow), new UIPropertyMetadata(null, OnModalRequest));
        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register("BusyContent", typeof(BusyContentViewModel), typeof(MyWindow), new UIPropertyMetadata(null, OnBusyContentRequest));

        public MyWindow() : base()
        {
        }

        #region Window Modals
        public ModalViewModel ModalContent
        {
            get
            {
                return (ModalViewModel)GetValue(ModalContentProperty);
            }
            set
            {
                SetValue(ModalContentProperty, value);
            }
        }

        private static void OnModalRequest(DependencyObject content, DependencyPropertyChangedEventArgs e)
        {
            if (content is Window)
            {
                if (e.NewValue != null)
                {
                    // A cancel command already supplied by the view model is kept; otherwise
                    // cancelling just closes the modal.
                    if ((e.NewValue as ModalViewModel).OnCancelRequest == null)
                    {
                        (e.NewValue as ModalViewModel).OnCancelRequest = new RelayCommand<object>((y) => (e.NewValue as ModalViewModel).CloseModalWindow());
                    }
                    BlurEffect myBlurEffect = new BlurEffect();
                    Brush currentWindowBackground;
                    currentWindowBackground = (content as Window).Background;
                    myBlurEffect.Radius = 5;
                    PATModalWindow myModalWindow = new PATModalWindow();
                    myModalWindow.Owner = content as Window;
                    myModalWindow.BorderThickness = new Thickness(0);
                    myModalWindow.BorderBrush = new SolidColorBrush(Colors.Transparent);
                    myModalWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    myModalWindow.ResizeMode = ResizeMode.NoResize;
                    myModalWindow.ShowInTaskbar = false;
                    myModalWindow.DataContext = e.NewValue;
                    // A login modal appears in the taskbar at 500 by 300 and is centred on the
                    // primary screen by hand: on a 1920 by 1080 screen, Left is 960 - 250 = 710
                    // and Top is 540 - 150 = 390. Its Closing handler ends the application when no
                    // user has been set.
                    if (myModalWindow.DataContext is LoginViewModel)
                    {
                        myModalWindow.ShowInTaskbar = true;
                        myModalWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                        myModalWindow.MaxWidth = 500;
                        myModalWindow.MaxHeight = 300;
                        var width = SystemParameters.PrimaryScreenWidth;
                        var height = SystemParameters.PrimaryScreenHeight;
                        var popupWidth = 500.0;
                        var popupHeight = 300.0;
                        myModalWindow.Left = (width / 2) - (popupWidth / 2);
                        myModalWindow.Top = (height / 2) - (popupHeight / 2);
                        myModalWindow.Closing += _modalWindow_Closing;
                    }
                    else
                    {
                        // Other modals may grow with their content but never past the main
                        // window's current size.
                        myModalWindow.MaxWidth = App.PatMainWindow.ActualWidth;
                        myModalWindow.MaxHeight = App.PatMainWindow.ActualHeight;
                    }
                    myModalWindow.WindowStyle = WindowStyle.None;
                    myModalWindow.SizeToContent = SizeToContent.WidthAndHeight;

                    (content as Window).Background = new SolidColorBrush(Colors.DarkGray);
                    (content as Window).Effect = myBlurEffect;
                    (e.NewValue as ModalViewModel).OnCloseRequest += OnModalCloseRequest;
                    (myModalWindow as PATModalWindow).ShowDialog();
                    (e.NewValue as ModalViewModel).Dispose();
                    GC.Collect();
                    (content as Window).Effect = null;
                    (content as Window).Background = currentWindowBackground;
                }
            }
        }

        private static void _modalWindow_Closing(object sender, CancelEventArgs e)
        {
            if ((sender as Window).DataContext is LoginViewModel)
            {
                if (((sender as Window).DataContext as LoginViewModel).User == null)
                {
                    System.Windows.Application.Current.Shutdown();
                }
            }
        }


        private static void OnModalCloseRequest(object sender, EventArgs e)
        {
            // Posting through BeginInvoke makes the close run after the current handler returns
            // rather than inside it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.DataContext == sender)
                    {
                        // Only an enabled window whose DataContext is the raising view model is
                        // closed. Every other window is enabled again, which undoes the owner
                        // disabling done for busy content.
                        if (window.IsEnabled)
                            window.Close();
                    }
                    else
                    {
                        window.IsEnabled = true;
                    }
                }
            }));
        }
        #endregion

        #region Window Busy Content

        public BusyContentViewModel BusyContent
        {
            get
            {
                return (BusyContentViewModel)GetValue(BusyContentProperty);
            }
            set
            {
                SetValue(BusyContentProperty, value);
            }
        }

        private static void OnBusyContentRequest(DependencyObject content, DependencyPropertyChangedEventArgs e)
        {
            if (content is Window)
            {
                if (e.NewValue != null)
                {
                    // WorkArea is the primary screen's area without the taskbar, and the busy
                    // window spans its full width.
                    System.Windows.Rect rect = SystemParameters.WorkArea;

                    (content as Window).IsEnabled = false;

                    BusyWindow busyWindow = new BusyWindow();
                    busyWindow.Owner = content as Window;
                    busyWindow.Closing += OnBusyWindowClosing;
                    busyWindow.DataContext = e.NewValue;
                    busyWindow.WindowStyle = WindowStyle.None;
                    busyWindow.Width = rect.Width;

                    BusyContentViewModel viewModel = e.NewValue as BusyContentViewModel;
                    viewModel.OnCloseRequest += OnModalCloseRequest;

                    // Cancel and confirm both close the busy window, so any confirm command set
                    // earlier is replaced.
                    viewModel.OnCancelRequest = new RelayCommand<object>((x) => (e.NewValue as BusyContentViewModel).CloseModalWindow()); ;

                    (e.NewValue as BusyContentViewModel).OnConfirmRequest = (e.NewValue as BusyContentViewModel).OnCancelRequest;

                    busyWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                    // When the main window's Left is -200 or less, the busy window is placed one
                    // work-area width to the left, for example at -1920 for a 1920-wide work area;
                    // otherwise it starts at 0.
                    if (Application.Current.MainWindow.Left > -200)
                    {
                        busyWindow.Left = 0;
                    }
                    else
                    {
                        busyWindow.Left = (-1) * rect.Width;
                    }
                    // Bottom-aligns the window using the height it has before it is shown.
                    busyWindow.Top = rect.Height - busyWindow.Height;
                    busyWindow.ShowInTaskbar = false;
                    busyWindow.Show();
                    // Show returns at once, so AfterReload runs while the busy window is already
                    // on screen.
                    viewModel.AfterReload();
                }
            }
        }

        private static void OnBusyWindowClosing(object sender, CancelEventArgs e)
        {
            try
            {
                // Closing the busy window by any means goes through the same close path, so the
                // other windows are re-enabled; any exception thrown there is discarded.
                OnModalCloseRequest((sender as Window).DataContext, null);
            }
            catch (Exception ex)
            { }
        }
        #endregion
    }
}
