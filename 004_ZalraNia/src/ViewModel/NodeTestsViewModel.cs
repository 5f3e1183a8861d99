/*
 * Backs the view of one tree node and its tests: it holds the node passed to the constructor,
 * exposes localized column headers, and builds its commands as closures in the constructor. Most
 * commands open a modal dialog through RaiseRequestModalWindow, and that dialog's confirm handler
 * edits the tree or test objects and then calls RaiseOnSaveDataRequest. The view must subscribe to
 * RequestModalWindow and OnSaveDataEvent before a command runs, because the base class invokes
 * those events without checking for handlers. Navigation goes out through Root, whose setter
 * raises RootChanged with the requested node for a listener to act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;

using ZalraNia.Model;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.Structure;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Helpers;
using ZalraNia.ViewModel;
using System.Collections.ObjectModel;

namespace ZalraNia.ViewModel
{
    public class NodeTestsViewModel : OperationalObservableObject
    {
        private Test selectedTest;
        public bool AllowRemoveTests
        {
            // True unless Registration.IsDemo is exactly true, while IsRegistrationValid below is
            // true only when IsDemo equals false.
            get{ return Registration.IsDemo != true; }
        }
        public ToolTipViewModel ToolTipViewModel
        {
            get;
            private set;
        }
        public String DataHeader
        {
            // Header texts are read from the language settings on every get, so nothing is cached
            // and each read returns the current language.
            get { return ZalraNiaSettings.Lang.ReadValue("Date"); }
        }
        public String EvaluationHeader
        {
            get { return ZalraNiaSettings.Lang.ReadValue("MainReportGrid", "Evaluation"); }
        }
        public String TesterNameHeader
        {
            get { return ZalraNiaSettings.Lang.ReadValue("MainForm", "TesterSection"); }
        }
        public String TesterSnHeader
        {
            get { return ZalraNiaSettings.Lang.ReadValue("SerialNo"); }
        }
        public String InspectorHeader
        {
            get { return ZalraNiaSettings.Lang.ReadValue("Inspector"); }
        }

        private bool isCustomer = false;
        public bool IsCustomer
        {
            get { return isCustomer; }
            set { isCustomer = value; RaisePropertyChanged("IsCustomer"); }
        }

        /// <summary>
        /// Not assigned in this class, so it stays null until a caller sets it.
        /// </summary>
        public ICommand OnExportNode
        {
            get;
            set;
        }

        public bool IsRegistrationValid
        {
            get { return Registration.IsDemo == false; }
        }

        private RelayCommand<object> _onMoveNode = null;
        public RelayCommand<object> OnMoveNode
        {
            get { return _onMoveNode; }
            set { _onMoveNode = value; RaisePropertyChanged("OnMoveNode"); }
        }
        private RelayCommand<object> _onMergeNode = null;
        public RelayCommand<object> OnMergeNode
        {
            get { return _onMergeNode; }
            set { _onMergeNode = value; RaisePropertyChanged("OnMergeNode"); }
        }
        
        /// <summary>
        /// Kontext databáze protokolované zařízení
        /// </summary>
        protected IDatabaseContext _context = null;

        /// <summary>
        /// Built in the constructor to raise a save request with this view model as sender.
        /// </summary>
        private RelayCommand<object> _onSaveDescription = null;

        /// <summary>
        /// The command closures capture _context, _selectedNode and the context parameter, so those
        /// values are read when a command runs, not when it is built.
        /// </summary>
        public NodeTestsViewModel(Tree SelectedNode, IDatabaseContext context)
        {
            this.ToolTipViewModel = new ToolTipViewModel();
            OnTestDeletion = new RelayCommand<object>((x) =>
            {
                // Only a Test argument opens the confirmation, and any other argument is ignored.
                if (x is Test)
                {
                    var box = new ModalViewModel();
                    box.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "Confirmation");
                    // The message shows the test Id and Date, and Date.Value requires the test to
                    // have a date.
                    box.Message = String.Format(ZalraNiaSettings.Lang.ReadValue("Dialogs", "NodeDeletion"), ZalraNiaSettings.Lang.ReadValue("DeletionInfo", "Test"),
                        "\nID: " + (x as Test).Id + "\n" + (x as Test).Date.Value.ToString() + "\n");
                    box.OnConfirmRequest = new RelayCommand<object>((y) =>
                    {
                        // Removes the test from the current node's collection, then calls
                        // ApplyChanges on the context before the dialog closes.
                        Root.Tests.Remove(x as Test);

                        context.ApplyChanges();
                        box.CloseModalWindow();
                    });
                    RaiseRequestModalWindow(box);
                }
            });
            _context = context;
            _onMoveNode = new RelayCommand<object>(delegate(object x)
            {
                // The current node is captured so that the confirm handler re-parents the node
                // that was shown when the command ran.
                Tree root = Root;
                MoveNodesViewModel modal = new MoveNodesViewModel(_context, new List<Tree>() { root })
                {
                    Caption = String.Empty
                };
                modal.OnConfirmRequest = new RelayCommand<object>(delegate(object y)
                {
                    // Re-parents the node under the chosen target, sends the target to
                    // RootChanged, then requests a save.
                    root.Parent = modal.SelectedNode;
                    Root = modal.SelectedNode;
                    RaiseOnSaveDataRequest(this);
                    modal.CloseModalWindow();
                });
                RaiseRequestModalWindow(modal);
            }
            );
            _selectedNode = SelectedNode;
            _onbackButtonClick = new RelayCommand<object>(delegate(object x)
            {
                // Requests the parent of the node, or null when there is no node or it sits at the
                // top of the tree.
                Root = (_selectedNode != null && _selectedNode.Parent != null) ? _selectedNode.Parent : null;
            }
            );
            _onNodeDeletion = new RelayCommand<object>(delegate(object x)
            {
                var modal = new ModalViewModel();
                modal.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "Confirmation");
                Tree node = x as Tree;
                if (node == null)
                {
                    // When the argument is not a Tree, it is treated as menu item content and
                    // RetrieveTreeObject extracts the node from it.
                    node = RetrieveTreeObject.FromMenuItemContent(x);
                }
                // Names the node by Name, falling back to ShortName when Name is null or empty.
                modal.Message = String.Format(ZalraNiaSettings.Lang.ReadValue("Dialogs", "NodeDeletion"), ZalraNiaSettings.Lang.ReadValue("DeletionInfo", "Device") + " ", String.Concat(!String.IsNullOrEmpty(node.Name) ? node.Name : node.ShortName, "\n"));
                modal.OnConfirmRequest = new RelayCommand<object>(delegate(object y)
                {
                    // The parent is read before the node is unlinked. A node with no parent has
                    // no child list to leave, and the view then goes to the top of the tree.
                    Tree rTree = node.Parent;
                    if (rTree != null)
                        rTree.Childs.Remove(node);
                    // The save request carries the deleted node as sender and is raised before the
                    // node is removed from the context.
                    RaiseOnSaveDataRequest(node);
                    Root = rTree;
                    (context as ZalraNiaContext).Trees.Remove(node);
                    // After the node is removed, every TreeValue whose Parent is null is deleted,
                    // not only those of this node, and ToList materializes the list so the
                    // removals do not change the sequence being iterated.
                    var values = (context as ZalraNiaContext).TreeValues.Where(t => t.Parent == null).ToList();
                    if (values != null && values.Count > 0)
                    {
                        foreach (TreeValue val in values)
                        {
                            (context as ZalraNiaContext).TreeValues.Remove(val);
                        }
                    }
                    (context as ZalraNiaContext).SaveChanges();
                    modal.CloseModalWindow();
                });
                // Cancelling only closes the dialog and leaves the tree untouched.
                modal.OnCancelRequest = new RelayCommand<object>(delegate(object y)
                {
                    modal.CloseModalWindow();
                });
                RaiseRequestModalWindow(modal);
            }
            );
            _onMergeNode = new RelayCommand<object>(delegate(object x)
            {
                Tree root = Root;
                ModalViewModel modal = new MoveTestViewModel(_context, new List<Tree>() { root });

                // When the merge dialog has no ContainerItems, an information box is shown instead
                // and the command returns without merging.
                if (modal != null && (modal as MoveTestViewModel).ContainerItems.Count <= 0)
                {
                    modal = new InformationBoxViewModel();
                    modal.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "NoDevicesToMerge");
                    modal.Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "NoDevicesToMergeMsg");
                    modal.OnConfirmRequest = new RelayCommand<object>(delegate(object y)
                    {
                        modal.CloseModalWindow();
                    });
                    RaiseRequestModalWindow(modal);
                    return;
                }

                modal.Caption = string.Empty;
                modal.OnConfirmRequest = new RelayCommand<object>(delegate(object y)
                {
                    // All tests are added to the chosen node, and then the current node gets a new
                    // empty collection instead of having items removed, so root.Tests is not
                    // modified while the loop iterates it.
                    foreach (Test item in root.Tests)
                    {
                        (modal as MoveTestViewModel).SelectedNode.Tests.Add(item);
                    }
                    root.Tests = new ObservableCollection<Test>();
                    // Assigning the same node raises RootChanged and the Root change notification
                    // again.
                    Root = root;
                    RaiseOnSaveDataRequest(this);
                    modal.CloseModalWindow();
                });
                RaiseRequestModalWindow(modal);
            }
            );
            _onNodeDetailsRequest = new RelayCommand<object>(delegate(object x)
            {
                Tree node = x as Tree;
                if (node == null)
                {
                    node = RetrieveTreeObject.FromMenuItemContent(x);
                }

                TreeDetailsViewModel modalContent = new TreeDetailsViewModel(node, _context);
                modalContent.Caption = String.Format("Details {0}", node.Name);
                modalContent.OnConfirmRequest = new RelayCommand<object>(delegate(object y)
                {
                    Tree mNode = modalContent.Node;
                    // Edited values are read back by key: Id goes to ShortName, Name to Name and
                    // SequenceId to SequenceId, and a missing key keeps the old value; with only
                    // Name = Pump in Values, Name becomes Pump and the other two stay as they
                    // were.
                    TreeValue shortName = mNode.Values.Where ( v => v.Key == "Id").FirstOrDefault();
                    TreeValue name = mNode.Values.Where(v => v.Key == "Name").FirstOrDefault();
                    TreeValue seqId = mNode.Values.Where(v => v.Key == "SequenceId").FirstOrDefault();

                    mNode.ShortName = shortName != null ? shortName.Value : mNode.ShortName;
                    mNode.Name = name != null ? name.Value : mNode.Name;
                    mNode.SequenceId = seqId != null ? seqId.Value : mNode.SequenceId;

                    TreeType type = TreeType.Unknown;
                    // Type comes from ObjectType only for a default template whose ObjectType
                    // parses as a TreeType; otherwise the template Name is parsed, and UserDefined
                    // is used when that fails too, so a non-default template named Foo gives
                    // UserDefined.
                    if (!modalContent.SelectedTemplate.IsDefault || !Enum.TryParse<TreeType>(modalContent.SelectedTemplate.ObjectType.ToString(), out type))
                    {
                        if (!Enum.TryParse<TreeType>(modalContent.SelectedTemplate.Name, out type))
                        {
                            type = TreeType.UserDefined;
                        }
                    }
                    mNode.Type = type;
                    mNode.TemplateId = modalContent.SelectedTemplate.Id;

                    // An invalid Id flags the error, and the dialog stays open.
                    modalContent.HasError = false;
                    if (!ValidateNode(mNode))
                    {
                        modalContent.HasError = true;
                    }
                    else if (mNode.ShortName.Length > 14)
                    {
                        // A ShortName longer than 14 characters shows a warning and raises the
                        // dialog again instead of saving: 14 characters pass, 15 do not.
                        System.Windows.Forms.MessageBox.Show(ZalraNiaSettings.Lang.ReadValue("ShortNameValidation"), ZalraNiaSettings.Lang.ReadValue("Warning"));
                        RaiseRequestModalWindow(modalContent);
                    }
                    else
                    {
                        // Only a node that passes both checks is saved, requested as Root and the
                        // dialog closed.
                        RaiseOnSaveDataRequest(mNode);
                        Root = mNode;
                        modalContent.CloseModalWindow();
                    }
                });
                modalContent.OnCancelRequest = new RelayCommand<object>(delegate(object y)
                {
                    // Cancelling asks listeners to discard pending changes before the dialog
                    // closes.
                    RaiseOnCancelChangeRequest();
                    modalContent.CloseModalWindow();
                });
                RaiseRequestModalWindow(modalContent);
            }
            );

            _onShowImages = new RelayCommand<Object>((x)=>
                {
                    var test = x as ElectricalTest;
                    // Arguments that are not an ElectricalTest do nothing.
                    if (test != null)
                    {
                        var viewModel = new ImagesViewModel(
                            test.Files.Distinct().ToList());
                        RaiseRequestModalWindow(viewModel);
                    }
                }
            );

            _onSaveDescription = new RelayCommand<Object>((x) => RaiseOnSaveDataRequest(this));

            _onAddManualTest = new RelayCommand<object>(delegate(object p)
                {
                    // The dialog is built for the constructor's node, and the new test is attached
                    // to that same node.
                    var modalWindow = new ManualTestAddViewModel(_selectedNode);
                    modalWindow.OnConfirmRequest = new RelayCommand<object>(delegate(object o)
                    {
                        Test test = new Test();
                        test.Evaluation = modalWindow.Evaluation;
                        test.Description = modalWindow.Description;
                        // The date is stamped when the dialog is confirmed, not when it opens.
                        test.Date = DateTime.Now;

                        // InspectorId is set only when the main window's DataContext is a
                        // MainWindowViewModel, and otherwise keeps the Test default.
                        if (System.Windows.Application.Current.MainWindow != null && 
                            System.Windows.Application.Current.MainWindow.DataContext != null &&
                            System.Windows.Application.Current.MainWindow.DataContext is MainWindowViewModel)
                            test.InspectorId = (System.Windows.Application.Current.MainWindow.DataContext as MainWindowViewModel).CurrentUser.Id;

                        test.Parent = _selectedNode;
                        // Each manual test gets exactly one ElectricalTest, whose Type is the
                        // dialog Title and whose Evaluation copies the test's.
                        ElectricalTest elTest = new ElectricalTest();
                        elTest.Evaluation = test.Evaluation;
                        elTest.Type = modalWindow.Title;
                        elTest.Parent = test;
                        
                        // Only rows marked IncludeInTest become results, each keyed by row Name
                        // with its MeasuredValue, so with no marked rows the ElectricalTest has no
                        // results.
                        foreach (ManualTestAddViewModel.ManualTestRowViewModel item in modalWindow.Values.Where(v => v.IncludeInTest).ToList())
	                    {
                            elTest.ElectricalResults.Add(new ElectricalResult()
                            {
                                Key = item.Name,
                                Parent = elTest,
                                Value = item.MeasuredValue
                            });
	                    }
                        
                        
                        test.ElectricalTests.Add(elTest);
                        
                        _selectedNode.Tests.Add(test);
                        // The dialog itself is the sender of this save request.
                        RaiseOnSaveDataRequest(modalWindow);
                        modalWindow.CloseModalWindow();
                    });
                    RaiseRequestModalWindow(modalWindow);
                });
        }

        private Boolean ValidateNode(Tree Node)
        { 
            // With no context every node counts as valid, and otherwise the context judges
            // ShortName as an Id for this node.
            return this._context == null || this._context.IsIdValid(Node.ShortName, Node);
        }

        public ICommand OnSaveDescription
        {
            get { return _onSaveDescription; }
            // This setter casts with as, so a command of another type stores null, while the other
            // command setters cast directly and throw InvalidCastException.
            set { _onSaveDescription = value as RelayCommand<Object>; RaisePropertyChanged("OnSaveDescription"); }
        }

        private RelayCommand<Object> _onShowImages = null;

        public ICommand OnShowImages
        {
            get { return _onShowImages; }
            set { _onShowImages = (RelayCommand<Object>)value; RaisePropertyChanged("OnShowImages"); }
        }

        private Tree _selectedNode = null;
        /// <summary>
        /// The getter returns the node given to the constructor, and the setter does not store its
        /// value but passes it to RootChanged handlers and raises the Root change notification.
        /// </summary>
        public Tree Root
        {
            get
            {
                return _selectedNode;
            }
            set
            {
                if (this.RootChanged != null)
                    this.RootChanged(this, new TreeEventHandler() { Node = value });
                RaisePropertyChanged("Root");
            }
        }

        public RelayCommand<object> OnNodeSearch
        {
            get;
            set;
        }

        /// <summary>
        /// The requested node travels in the Node property of the event arguments.
        /// </summary>
        public event EventHandler<TreeEventHandler> RootChanged;

        public RelayCommand<object> OnTestDeletion { get; private set; }

        private RelayCommand<object> _onbackButtonClick = null;
        public ICommand OnBackButtonClick
        {
            get
            {
                return _onbackButtonClick;
            }
            set
            {
                _onbackButtonClick = (RelayCommand<object>)value;
                RaisePropertyChanged("OnBackButtonClick");
            }
        }

        /// <summary>
        /// Uses the same condition as the back command, true when the node exists and has a parent.
        /// </summary>
        public Boolean HasParent
        {
            get { return _selectedNode != null && _selectedNode.Parent != null; }
        }

        public String RootPath
        {
            get { return StructureHelper.CreateLocalizationPath(_selectedNode); }
        }

        private RelayCommand<object> _onNodeDetailsRequest = null;
        public ICommand OnNodeDetailsRequest
        {
            get { return _onNodeDetailsRequest; }
            set { _onNodeDetailsRequest = (RelayCommand<object>)value; RaisePropertyChanged("OnNodeDetailsRequest"); }
        }
        private RelayCommand<object> _onNodeDeletion = null;
        public ICommand OnNodeDeletion
        {
            get { return _onNodeDeletion; }
            set { _onNodeDeletion = (RelayCommand<object>)value; RaisePropertyChanged("OnNodeDeletion"); }
        }
        private RelayCommand<object> _onAddManualTest = null;
        /// <summary>
        /// Read-only, so the command built in the constructor cannot be replaced.
        /// </summary>
        public ICommand OnAddManualTest
        {
            get { return _onAddManualTest; }
        }

        public Test SelectedTest
        {
            get { return selectedTest; }
            set { selectedTest = value; RaisePropertyChanged("SelectedTest"); }
        }
    }
}
