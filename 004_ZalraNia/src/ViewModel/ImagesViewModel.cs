/*
 * Shows a list of test files in a modal dialog. Confirming just closes the dialog, and a separate
 * command opens a file when given its path as a string.
 */
using System.Collections.Generic;
using ZalraNia.Model.Structure;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Diagnostics;

namespace ZalraNia.ViewModel
{
    public class ImagesViewModel : ModalViewModel
    {
        private List<TestFile> _files;
        private RelayCommand<object> _onOpenFileRequest;

        /// <summary>
        /// The list reference is stored as passed, not copied, so changes to it by the caller are
        /// seen here.
        /// </summary>
        public ImagesViewModel(List<TestFile> FileList)
            : base()
        {
            _files = FileList;
            OnConfirmRequest = new RelayCommand<object>((x) =>
            {
                CloseModalWindow();
            });
            _onOpenFileRequest = new RelayCommand<object>((x) =>
            {
                // The command parameter must be a file path string. Any other type, a null value,
                // or a path to a file that does not exist is ignored silently.
                string index = x as string;

                if (index != null && File.Exists(index))
                {
                    // The existing path is passed to Process.Start unchanged.
                    Process.Start(index);
                }
            });
        }

        #region Properties
        public List<TestFile> Files
        {
            get { return _files; }
            set 
            { 
                _files = value;
                RaisePropertyChanged("Files");
            }
        }

        public ICommand OnOpenFileRequest 
        {
            get { return _onOpenFileRequest; }
            set 
            {
                _onOpenFileRequest = (RelayCommand<object>)value;
                RaisePropertyChanged("OnOpenFileRequest");
            }
        }
        #endregion
    }
}
