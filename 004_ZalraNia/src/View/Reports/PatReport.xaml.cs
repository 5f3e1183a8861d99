/*
 * Hosts a WPF report panel that turns a report view model's preview and print requests into
 * Windows Forms print preview and print dialogs. When the panel loads, it subscribes to the view
 * model's RequestRenderDocument and RequestPrintDocument events and sizes itself as a strip on the
 * left of the screen. It also creates one PrinterSettings and one PageSettings that the page setup
 * dialog, the preview and the print dialog all share. Each request handler takes the PrintDocument
 * passed as sender, replaces any earlier dialog or preview, attaches the shared settings, and
 * hooks EndPrint so the view model restarts its enumerator after each pass. Toolbar handlers then
 * zoom, page through or close the open preview.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Interop;
using PrintEngine.Controls;
using ZalraNia.ViewModel.Reports;

namespace ZalraNia.View.Reports
{
    /// <summary>
    /// Interaction logic for PatReport.xaml
    /// </summary>
    public partial class PatReport : System.Windows.Controls.UserControl
    {
        /// <summary>初期化
        /// 
        /// </summary>
        public PatReport()
        {
            InitializeComponent();
            this.printDialog = new System.Windows.Forms.PrintDialog();
            // Wiring to the data context and placing the window wait until Loaded, when the
            // control sits in a window that Window.GetWindow can find.
            this.Loaded += new RoutedEventHandler(PatReport_Loaded);    // loadedでpage読み込みのイベント追加
            printDocument = new PrintDocument();
            prntCtrl = new PrintPreview();
        }

        /// <summary>ページ読み込み終わった後
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PatReport_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is PrintDocument)  // loadedイベントのsenderがPrintDocumentだったら
            {
                printDialog.Document = (PrintDocument)sender;           // PrintDialog関連を初期化
            }
            // Only a ReportBaseViewModel data context is wired; with any other context, no preview
            // or print request reaches this control.
            if (DataContext != null && DataContext is ReportBaseViewModel)
            {
                ((ReportBaseViewModel)DataContext).RequestRenderDocument += new EventHandler(PatReport_RequestRenderDocument);
                ((ReportBaseViewModel)DataContext).RequestPrintDocument += new EventHandler(PatReport_RequestPrintDocument);
            }

            // WPFウィンドウの位置/サイズ/状態
            Window parentWindow = Window.GetWindow(this);
            // Manual start location lets the Top and Left values set below take effect.
            parentWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            // Takes the working area of the monitor under the mouse cursor, so the window opens on
            // the screen the user is pointing at.
            System.Drawing.Rectangle workingRectangle = Screen.GetWorkingArea(System.Windows.Forms.Cursor.Position);
            
            parentWindow.Top = 0;
            parentWindow.Left = workingRectangle.X;
            // The width is a quarter of the primary screen's working width, with a floor of 380.
            // For example, 1920 gives 480, while 1366 gives 341 and is raised to 380. The height
            // follows the cursor's monitor.
            int witdth = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / 4;
            if (witdth < 380)
            {
                this.Width = 380;
            }
            else
            {
                this.Width = witdth;
            }
            this.Height = workingRectangle.Height;

            // The settings objects are created once here and shared by page setup, preview and
            // printing. Choices made in one therefore carry into the others, but they exist only
            // after Loaded has run.
            parentForm = parentWindow;
            printerSettings = new PrinterSettings();
            pageSettings = new PageSettings(printerSettings);
        }

        /// <summary>印刷イベント（印刷するときに呼ばれる）
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PatReport_RequestPrintDocument(object sender, EventArgs e)
        {
            try
            {
                if (printDialog != null)
                {
                    // Any earlier dialog is disposed and dropped before a new one is built,
                    // followed by a 300 ms pause.
                    printDialog.Dispose();
                    printDialog = null;
                    Thread.Sleep(300);
                }
                if (sender is PrintDocument)
                {
                    printDialog = new System.Windows.Forms.PrintDialog();
                    printDialog.Document = (PrintDocument)sender;
                    // After printing ends, the view model's enumerator is restarted so the same
                    // document can be rendered again from its first page.
                    printDialog.Document.EndPrint += new PrintEventHandler(Document_EndPrint);

                    // Attaching the shared settings makes page setup choices apply to this print
                    // job.
                    printDialog.Document.PrinterSettings = printerSettings;
                    printDialog.Document.DefaultPageSettings = pageSettings;

                    printDialog.AllowSelection = true;
                    printDialog.AllowSomePages = true;
                    printDialog.PrinterSettings = printerSettings;

                    // ダイアログ表示位置をメインウィンドウ中央に表示
                    WindowInteropHelper wiOwner = new WindowInteropHelper(parentForm);
                    // NativeWindow wraps the WPF window's handle as a Windows Forms owner, so the
                    // dialog is modal to that window and centred on it.
                    NativeWindow n = new NativeWindow();
                    n.AssignHandle(wiOwner.Handle);
                    if (printDialog.ShowDialog(n) == System.Windows.Forms.DialogResult.OK)
                    {
                        // If the dialog's Document is empty after it closes, the sender is
                        // attached again before printing.
                        if (printDialog.Document == null)
                        {
                            printDialog.Document = (PrintDocument)sender;
                        }
                        // Print runs the document's page events with the settings chosen in the
                        // dialog and raises EndPrint when it finishes.
                        printDialog.Document.Print();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>プレビューイベント
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PatReport_RequestRenderDocument(object sender, EventArgs e)
        {
            // Closes any earlier preview window so only one is open at a time.
            if (prntCtrl != null)                       // プレビュー画面を開くと前にあるプリントプレビューウィンドウを消す
            {
                prntCtrl.Dispose();
                prntCtrl = null;
                Thread.Sleep(300);
            }
            if (sender is PrintDocument)
            {
                Window parentWindow = Window.GetWindow(this);
                prntCtrl = new PrintPreview();
                prntCtrl.StartPosition = FormStartPosition.Manual;
                prntCtrl.printPreviewControl1.Document = (PrintDocument)sender;
                prntCtrl.printPreviewControl1.Document.EndPrint += new PrintEventHandler(Document_EndPrint);
                prntCtrl.printPreviewControl1.Document.PrinterSettings = printerSettings;
                prntCtrl.printPreviewControl1.Document.DefaultPageSettings = pageSettings;

                prntCtrl.printPreviewControl1.UseAntiAlias = true;

                // 位置設定
                prntCtrl.Top = 0;
                Rectangle workingRectangle = Screen.GetWorkingArea(System.Windows.Forms.Cursor.Position);
                // Places the preview to the right of this panel and fills the rest of the working
                // area. With X=0, a width of 1920 and a panel of 480, Left is 488 and Width is
                // 1432.
                prntCtrl.Left = Convert.ToInt32(workingRectangle.X + this.Width) + 8;
                prntCtrl.Height = workingRectangle.Height;
                prntCtrl.Width = workingRectangle.Width - prntCtrl.Left + workingRectangle.X;
                WindowInteropHelper wiOwner = new WindowInteropHelper(parentWindow);
                NativeWindow n = new NativeWindow();
                n.AssignHandle(wiOwner.Handle);
                prntCtrl.Show(n);
                // The closing handler is attached after Show, on the newly created preview.
                prntCtrl.FormClosing += new FormClosingEventHandler(dlg_FormClosing);
            }
        }

        /// <summary>印刷終了イベント
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Document_EndPrint(object sender, PrintEventArgs e)
        {
            ((ReportBaseViewModel)DataContext).RestartEnumerator();
        }

        /// <summary>プレビューウィンドウを閉じる
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Topmost is set to true and then back to false. This raises the report window above
            // others when the preview closes without leaving it pinned on top.
            prntCtrl.WindowState = FormWindowState.Normal;
            parentForm.BringIntoView();
            parentForm.Topmost = true;
            parentForm.Focus();
            this.BringIntoView();
            parentForm.Topmost = false;
        }

        /// <summary>ページ設定
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPageSetupClick(object sender, RoutedEventArgs e)
        {
            // EnableMetric lets the dialog show margins in millimetres where the locale uses
            // metric units.
            PageSetupDialog pageSetupDialog = new PageSetupDialog();
            pageSetupDialog.EnableMetric = true;
            // ダイアログ表示位置をメインウィンドウ中央に表示
            WindowInteropHelper wiOwner = new WindowInteropHelper(parentForm);
            NativeWindow n = new NativeWindow();
            n.AssignHandle(wiOwner.Handle);

            // The dialog edits the shared settings objects, so later previews and prints pick up
            // the changes.
            pageSetupDialog.PageSettings = pageSettings;
            pageSetupDialog.PrinterSettings = printerSettings;
            pageSetupDialog.ShowDialog(n);
        }

        /// <summary>プレビューズーム拡張
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviewZoomIn(object sender, RoutedEventArgs e)
        {
            if (prntCtrl != null)
            {
                // Each click multiplies the zoom by 1.1, and zooming out multiplies by 0.9. The
                // two steps do not cancel: 1.0 becomes 1.1 and then 0.99.
                prntCtrl.printPreviewControl1.Zoom *= 1.1;
            }
        }

        /// <summary>プレビューズーム縮小
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviewZoomOut(object sender, RoutedEventArgs e)
        {
            if (prntCtrl != null)
            {
                prntCtrl.printPreviewControl1.Zoom *= 0.9;
            }
        }

        /// <summary>プレビューウィンドウを閉じる
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviewExit(object sender, RoutedEventArgs e)
        {
            if (prntCtrl != null)
            {
                prntCtrl.Close();
            }
        }

        private void PreviewAutoZoom(object sender, RoutedEventArgs e)
        {
            if (prntCtrl != null)
            {
                // AutoZoom fits the page to the preview area; later zoom clicks scale from the
                // zoom value the control then holds.
                prntCtrl.printPreviewControl1.AutoZoom = true;
            }
        }

        /// <summary>プレビューウィンドウ 次ページ
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviewNextPage(object sender, RoutedEventArgs e)
        {
            if (prntCtrl != null)
            {
                // Moves the first shown page forward by one.
                prntCtrl.printPreviewControl1.StartPage += 1;
            }
        }

        /// <summary>プレビューウィンドウ 前ページ
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviewPreviousPage(object sender, RoutedEventArgs e)
        {
            // The guard keeps StartPage from dropping below the first page, index 0.
            if (prntCtrl != null && prntCtrl.printPreviewControl1.StartPage > 0)
            {
                prntCtrl.printPreviewControl1.StartPage -= 1;
            }
        }

        private void OnClickShowPreviewIcon(object sender, RoutedEventArgs e)
        {
            // The view model builds the document and hands it back through RequestRenderDocument.
            if (DataContext is ReportBaseViewModel)
            {
                ((ReportBaseViewModel)DataContext).OnRenderRequest.Execute(null);
            }
        }

        /// <summary>
        /// Created in Loaded and shared by every dialog and preview in this control.
        /// </summary>
        private PrinterSettings printerSettings;
        private PageSettings pageSettings;
        private System.Drawing.Printing.PrintDocument printDocument;
        /// <summary>
        /// The window hosting this control; it owns the dialogs and is brought back to the front
        /// when the preview closes.
        /// </summary>
        private System.Windows.Window parentForm;       // 親フォーム
        /// <summary>
        /// The preview form from the most recent render request, which the toolbar handlers act on.
        /// </summary>
        private PrintEngine.Controls.PrintPreview prntCtrl;
        private System.Windows.Forms.PrintDialog printDialog;
    }
}
