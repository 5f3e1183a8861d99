/*
 * Backs a WPF view of one tree node's children, split into a grid of device nodes and a grid of
 * all other nodes, each with columns built from the first child of that kind. The constructor
 * sorts the root's children, builds the columns and creates every command. Commands that change
 * data open a modal view model through RaiseRequestModalWindow and do their work only in that
 * modal's confirm handler. Navigation does not replace the held root: the Root setter only raises
 * RootChanged with the target node, and _root stays the node given to the constructor. The current
 * selection is copied into MainWindowViewModel.SelectedElementToPrint, which the deletion and
 * details commands read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ZalraNia.Helpers;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using ZalraNia.View.Controls;

namespace ZalraNia.ViewModel
{
    public class NodeChildsViewModel : OperationalObservableObject
    {
        /// <summary>
        /// Each header text is looked up in the language settings on every read, so a binding that
        /// re-reads it picks up the current language.
        /// </summary>
        public string DataHeader => ZalraNiaSettings.Lang.ReadValue("Date");
        public string EvaluationHeader => ZalraNiaSettings.Lang
            .ReadValue("MainReportGrid", "Evaluation");
        public string TesterNameHeader => ZalraNiaSettings.Lang.ReadValue("MainForm", "TesterSection");
        public string TesterSnHeader => ZalraNiaSettings.Lang.ReadValue("SerialNo");
        public string InspectorHeader => ZalraNiaSettings.Lang.ReadValue("Inspector");
        public string RetestDateHeader => ZalraNiaSettings.Lang.ReadValue("ReTestDate");
        public string LastTestDateHeader => ZalraNiaSettings.Lang
            .ReadValue("MetersGrid", "LastTest");
        public string NameHeader => ZalraNiaSettings.Lang.ReadValue("Name");
        public string ProducerHeader => ZalraNiaSettings.Lang.ReadValue("Producer");
        //**********************for tests tool tip
        public bool IsContainAnyDevice { get; set; }
        /// <summary>
        /// Created once in the constructor, and never replaced.
        /// </summary>
        public ToolTipViewModel ToolTipViewModel { get; private set; }

        /// <summary>
        /// Drives IsDetailsVisible; the SelectedChild setter keeps it true when a child is selected
        /// and false when it is not.
        /// </summary>
        private bool isDetailsVisible;

        private Tree _root;
        private Tree _selectedChild;
        /// <summary>
        /// Tracks the selected row of the device grid apart from _selectedChild; its only side
        /// effect is enabling CanMove.
        /// </summary>
        private Tree _selectedDevice;

        private RelayCommand<object> _onbackButtonClick;
        private RelayCommand<object> _onNodeDeletion;
        private RelayCommand<object> _onChnageNode;
        private RelayCommand<object> _onDoubleClickDevice;
        private RelayCommand<object> _onMoveNode;
        private RelayCommand<object> _onNodeSearch;
        private bool _canMove;
        private readonly IDatabaseContext _context;
        private RelayCommand<object> _onAddNodeRequest;
        private RelayCommand<object> _onNodeDetailsRequest;
        /// <summary>
        /// Read once when the object is built, unlike the header properties, which look up their
        /// text on every read.
        /// </summary>
        private string testsLabel = ZalraNiaSettings.Lang.ReadValue("Tests");
        private Test selectedTest;
        /// <summary>
        /// Always the same instance: the SelectedItems setter clears and refills it instead of
        /// replacing it, so the move command sees the current multi-selection.
        /// </summary>
        private ObservableCollection<Tree> _selectedItems = new ObservableCollection<Tree>();

        /// <summary>
        /// Returns the text captured at construction, so it does not follow a later language
        /// change.
        /// </summary>
        public string TestsLabel
        {
            get
            {
                return testsLabel;
            }
        }
        /// <summary>
        /// The Root argument must not be null: Root.Childs is read inside the try, so a null root
        /// throws there and the error is logged. DeviceTypeChilds and BuildingTypeChilds exist by
        /// then, but ColumnCollection and ObjectsColumnCollection are not created.
        /// </summary>
        public NodeChildsViewModel(Tree Root, IDatabaseContext context)
        {
            IsDetailsVisible = false;
            _context = context;
            //**************************for tests tool tip
            ToolTipViewModel = new ToolTipViewModel();
            _root = Root;
            IsContainAnyDevice = false;
            DeviceTypeChilds = new ObservableCollection<Tree>();
            BuildingTypeChilds = new ObservableCollection<Tree>();
            try
            {
                if (Root.Childs.Count > 0)
                {

                    // Iterates a copy made by ToList so the loop does not walk the live child
                    // collection; every child goes to exactly one of the two grids.
                    foreach (Tree node in Root.Childs.ToList())
                    {
                        if (node.Type == TreeType.Device)
                        {
                            // Keys match without regard to case because both sides are
                            // upper-cased; a matching entry whose value is "-1" is set to an empty
                            // string, so that cell shows blank.
                            var yearofproduction = node.Values.Where(x => x.Key.ToUpper() == "Year of production".ToUpper() && x.Value == "-1").FirstOrDefault();
                            var cycle = node.Values.Where(x => x.Key.ToUpper() == "Cycle".ToUpper() && x.Value == "-1").FirstOrDefault();
                            if (yearofproduction != null)
                            {
                                yearofproduction.Value = "";
                            }
                            if (cycle != null)
                            {
                                cycle.Value = "";
                            }
                            DeviceTypeChilds.Add(node);
                        }
                        else
                        {
                            BuildingTypeChilds.Add(node);
                        }
                    }
                    
                }
                if (DeviceTypeChilds.Any())
                {
                    // Stays false when the root has no device children.
                    IsContainAnyDevice = true;
                }
                ColumnCollection = new ObservableCollection<DataGridColumn>();
                ObjectsColumnCollection = new ObservableCollection<DataGridColumn>();
                if (Root.Childs.Any())
                {
                    // Only the first device child sets the columns, so every device row is shown
                    // with that node's key order.
                    var device = Root.Childs.Where(x => x.Type == TreeType.Device).FirstOrDefault();
                    if (device != null)
                    {
                        for (var i = 0; i < device.Values.Count(); i++)
                        {
                            var header = "";
                            header = ZalraNiaSettings.Lang.ReadValue(device.Values[i].Key);
                            DataGridTextColumnCustom column = new DataGridTextColumnCustom();
                            column.Header = header;
                            // Binds by index, not by key: column 0 reads Values[0].Value of each
                            // row. For example, if the first device's keys are Name then Producer,
                            // a row whose first value is its producer shows it under the Name
                            // header.
                            column.Binding = new Binding("Values[" + i + "].Value");
                            column.Name = device.Values[i].Key;
                            ColumnCollection.Add(column);
                        }
                    }

                    // Same column building as for devices, but keyed on the first child whose type
                    // is Object; children of any other non-device type only appear in
                    // BuildingTypeChilds.
                    var objects = Root.Childs.Where(x => x.Type == TreeType.Object).FirstOrDefault();
                    if (objects != null)
                    {
                        for (var i = 0; i < objects.Values.Count(); i++)
                        {
                            var header = "";
                            header = ZalraNiaSettings.Lang.ReadValue(objects.Values[i].Key);
                            DataGridTextColumnCustom column = new DataGridTextColumnCustom();
                            column.Header = header;
                            column.Binding = new Binding("Values[" + i + "].Value");
                            column.Name = objects.Values[i].Key;
                            ObjectsColumnCollection.Add(column);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            // A null root or a customer root starts with moving disabled; selecting a child or
            // device later sets CanMove back to true.
            if (_root == null || _root.Type == TreeType.Customer)
            {
                CanMove = false;
            }
            else
            {
                CanMove = true;
            }
            _selectedChild = null;

            // Chooses what to move by priority: the multi-selection if it has items, else the
            // single selected child, else the root node itself.
            _onMoveNode = new RelayCommand<object>(x =>
            {
                List<Tree> itemsToMove = new List<Tree>();
                if (_selectedItems != null && _selectedItems.Count > 0) /// Check for multiple selection
                {
                    itemsToMove = _selectedItems.ToList();
                }
                else if (_selectedChild != null) //Check for single selection
                {
                    itemsToMove = new List<Tree>() { _selectedChild };
                }
                else
                {
                    itemsToMove = new List<Tree>() { _root };
                }
                MoveNodesViewModel modal = new MoveNodesViewModel(_context, itemsToMove);
                // No caption is given to the move dialog.
                modal.Caption = string.Empty;
                modal.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    // Each item is detached from its old parent and attached to the destination
                    // before saving, so both parents' child lists stay in step with the Parent
                    // link.
                    foreach (var i in itemsToMove)
                    {
                        i.Parent.Childs.Remove(i);
                        i.Parent = modal.SelectedNode;
                        modal.SelectedNode.Childs.Add(i);
                    }

                    // Saves first, then requests navigation to the destination, and then selects
                    // the first moved node.
                    RaiseOnSaveDataRequest(this);
                    this.Root = modal.SelectedNode;
                    SelectedChild = itemsToMove.FirstOrDefault();
                    modal.CloseModalWindow();
                });
                RaiseRequestModalWindow(modal);
            });
            _onbackButtonClick = new RelayCommand<object>(x =>
            {
                // At the top of the tree, or with no root, this requests navigation to null.
                Root = _root != null && _root.Parent != null ? _root.Parent : null;
            });
            _onChnageNode = new RelayCommand<object>(x =>
            {
                var treeObject = x as Tree;
                if (treeObject == null)
                {
                    // When the parameter is not a Tree, the node is resolved from the menu item
                    // content instead.
                    treeObject = RetrieveTreeObject.FromMenuItemContent(x);
                }
                Root = treeObject;
            });
            _onDoubleClickDevice = new RelayCommand<object>(x =>
            {
                try
                {
                    // Requests navigation into the selected child before checking its type. With
                    // no selection, RootChanged is raised with null, and the
                    // NullReferenceException that follows is swallowed by the empty catch.
                    Root = this.SelectedChild;
                    if (SelectedChild.Type != TreeType.Device)
                    {
                        // Only non-device targets reset the index to 0; opening a device leaves it
                        // as it was.
                        DevicesAndObjectsIndex = 0;
                    }
                }
                catch
                {
                }
            });
            // Parameters that are not a Test are ignored. The message reads Date.Value, so a test
            // with no date throws while the dialog is being built.
            OnTestDeletion = new RelayCommand<object>(x =>
            {
                if (x is Test)
                {
                    var box = new ModalViewModel();
                    box.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "Confirmation");
                    box.Message = string.Format(ZalraNiaSettings.Lang.ReadValue("Dialogs", "NodeDeletion"),
                        ZalraNiaSettings.Lang.ReadValue("DeletionInfo", "Test"),
                         "\nID: " + (x as Test).Id + "\n" + (x as Test).Date.Value.ToString() + "\n"
                        );
                    // Removes the test from the currently selected child, not from any node tied
                    // to the test itself, then applies the change through the context. No cancel
                    // handler is set for this dialog.
                    box.OnConfirmRequest = new RelayCommand<object>(y =>
                    {
                        this.SelectedChild.Tests.Remove(x as Test);
                        _context.ApplyChanges();
                        box.CloseModalWindow();
                    });

                    RaiseRequestModalWindow(box);
                }
            });
            // Deletion goes through a confirmation dialog whose text names the node type: the
            // device wording for devices, the other wording for every other type.
            _onNodeDeletion = new RelayCommand<object>(x =>
            {
                var modal = new ModalViewModel();
                modal.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "Confirmation");
                var node = x as Tree; // Checks the command parameter
                // When the parameter is not a Tree and a child is selected, the node to delete comes
                // from SelectedElementToPrint, and that value is kept
                // equal to _selectedChild by the SelectedChild accessors.
                if (node == null && _selectedChild != null)
                {
                    node = MainWindowViewModel.SelectedElementToPrint;
                }
                else if (node == null)
                {
                    // Reached only when there is no Tree parameter and no selected child.
                    node = RetrieveTreeObject.FromMenuItemContent(x);
                }
                var deviceType = string.Empty;
                if (node.Type == TreeType.Device)
                {
                    deviceType = ZalraNiaSettings.Lang.ReadValue("DeletionInfo", "Device");
                }
                else
                {
                    deviceType = ZalraNiaSettings.Lang.ReadValue("DeletionInfo", "Other");
                }

                modal.Message = string.Format(ZalraNiaSettings.Lang.ReadValue("Dialogs", "NodeDeletion"),
                    deviceType, "\n" + (!string.IsNullOrEmpty(node.Name) ? node.Name : node.ShortName) + "\n");
                modal.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    // Customer nodes are not removed here. The request goes to
                    // RequestDeleteCustomer, which is invoked without a null check, so it needs a
                    // subscriber.
                    if (node.Type == TreeType.Customer)
                    {
                        RequestDeleteCustomer.Invoke(this, new TreeEventHandler { Node = node });
                        modal.CloseModalWindow();
                        return;
                    }

                    var parent = node.Parent;
                    // Removes the node from its parent and from whichever grid collection holds
                    // it, based on its type.
                    parent.Childs.Remove(node);
                    if (node.Type == TreeType.Device)
                    {
                        DeviceTypeChilds.Remove(node);
                    }
                    else
                    {
                        BuildingTypeChilds.Remove(node);
                    }
                    // The context must be a ZalraNiaContext, because the steps below cast to it;
                    // the node is removed from both Nodes and Trees.
                    _context.Nodes.Remove(node);
                    (_context as ZalraNiaContext).Trees.Remove(node);
                    // Every TreeValue with no parent is deleted, not only this node's values,
                    // before the changes are saved.
                    List<TreeValue> values = (_context as ZalraNiaContext).TreeValues.Where(t => t.Parent == null).ToList();
                    if(values !=null && values.Count > 0)
                    {
                        foreach(TreeValue value in values)
                        {
                            (_context as ZalraNiaContext).TreeValues.Remove(value);
                        }
                    }
                    (_context as ZalraNiaContext).SaveChanges();
                    // Navigates to the deleted node's parent, then raises the save request with
                    // the deleted node.
                    Root = parent;
                    RaiseOnSaveDataRequest(node);
                    modal.CloseModalWindow();

                });
                // Cancel only closes the dialog; nothing has been changed before confirm.
                modal.OnCancelRequest = new RelayCommand<object>(y => modal.CloseModalWindow());

                RaiseRequestModalWindow(modal);
            });
            _onNodeDetailsRequest = new RelayCommand<object>(x =>
            {
                var node = x as Tree;// Checks the command parameter
                // A non-null SelectedElementToPrint wins even when a Tree was passed as the
                // parameter, unlike the deletion command, which checks the parameter first.
                if (MainWindowViewModel.SelectedElementToPrint != null)
                {
                    node = MainWindowViewModel.SelectedElementToPrint;
                }
                else if (node == null)
                {
                    node = RetrieveTreeObject.FromMenuItemContent(x);
                }

                var modalContent = new TreeDetailsViewModel(node, _context);
                modalContent.Caption = string.Format(ZalraNiaSettings.Lang.ReadValue("Dialogs", "Details"), "\n" + node.Name + "\n");
                modalContent.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    // Copies the Id, Name and SequenceId entries from the edited value list into
                    // the ShortName, Name and SequenceId properties, matching keys by exact case.
                    // A missing key leaves its property unchanged.
                    var currnet = modalContent.Node;
                    var id = currnet.Values.Where(v => v.Key == "Id").FirstOrDefault();
                    var name = currnet.Values.Where(v => v.Key == "Name").FirstOrDefault();
                    var seq = currnet.Values.Where(v => v.Key == "SequenceId").FirstOrDefault();
                    currnet.ShortName = id != null ? id.Value : currnet.ShortName;
                    currnet.Name = name != null ? name.Value : currnet.Name;
                    currnet.SequenceId = seq != null ? seq.Value : currnet.SequenceId;

                    var type = TreeType.Unknown;
                    // A default template whose ObjectType parses as a TreeType gives that type.
                    // Otherwise the template name is parsed, and UserDefined is used if that fails
                    // too. For example, a non-default template named "Device" gives Device.
                    // Enum.TryParse without the ignoreCase flag is case-sensitive and also accepts
                    // numeric strings.
                    if (!modalContent.SelectedTemplate.IsDefault || !Enum.TryParse(modalContent.SelectedTemplate.ObjectType.ToString(), out type))
                    {
                        if (!Enum.TryParse(modalContent.SelectedTemplate.Name, out type))
                        {
                            type = TreeType.UserDefined;
                        }
                    }
                    currnet.Type = type;
                    currnet.TemplateId = modalContent.SelectedTemplate.Id;

                    modalContent.HasError = false;
                    // A failed check leaves the dialog open with HasError set; nothing is saved.
                    if (!this.ValidateNode(currnet))
                    {
                        modalContent.HasError = true;
                    }
                    else
                    {
                        RaiseOnSaveDataRequest(currnet);
                        // After saving, the edited node itself becomes the navigation target.
                        this.Root = currnet;
                        modalContent.CloseModalWindow();
                    }
                });
                modalContent.OnCancelRequest = new RelayCommand<object>(y =>
                {
                    // Cancel raises a request to undo pending changes, because the dialog edits
                    // the node object in place.
                    RaiseOnCancelChangeRequest();
                    modalContent.CloseModalWindow();
                });

                RaiseRequestModalWindow(modalContent);
            });

            _onAddNodeRequest = new RelayCommand<object>(x =>
            {
                // The new node points to its parent from the start, but it joins Root.Childs only
                // once it has been confirmed and validated.
                var node = new Tree();
                node.Parent = this.Root;
                var modalContent = new TreeDetailsViewModel(node, _context);

                modalContent.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "AddNewNode");
                modalContent.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    // Confirm does nothing while no template is chosen, and the dialog stays open.
                    if (modalContent.SelectedTemplate == null)
                        return;

                    var currnet = modalContent.Node;
                    var id = currnet.Values.Where(v => v.Key == "Id").FirstOrDefault();
                    var name = currnet.Values.Where(v => v.Key == "Name").FirstOrDefault();
                    var seq = currnet.Values.Where(v => v.Key == "SequenceId").FirstOrDefault();
                    currnet.ShortName = id != null ? id.Value : currnet.ShortName;
                    currnet.Name = name != null ? name.Value : currnet.Name;
                    currnet.SequenceId = seq != null ? seq.Value : currnet.SequenceId;
                    // This value is provisional: the template rules below always assign the final
                    // type.
                    currnet.Type = TreeType.Customer;
                    currnet.TemplateId = modalContent.SelectedTemplate.Id;

                    var type = currnet.Type;
                    if (!modalContent.SelectedTemplate.IsDefault || !Enum.TryParse(modalContent.SelectedTemplate.ObjectType.ToString(), out type))
                    {
                        if (!Enum.TryParse(modalContent.SelectedTemplate.Name, out type))
                        {
                            type = TreeType.UserDefined;
                        }
                    }
                    currnet.Type = type;
                    modalContent.HasError = false;
                    if (!this.ValidateNode(currnet))
                    {
                        modalContent.HasError = true;
                    }
                    else
                    {
                        // Root here is _root, the node passed to the constructor, so the new node
                        // is added under the node this view was built for.
                        this.Root.Childs.Add(currnet);
                        currnet.Parent = this.Root;
                        RaiseOnSaveDataRequest(currnet);

                        modalContent.CloseModalWindow();
                        // The dialog is closed before the view navigates into the new node.
                        this.Root = currnet;
                    }
                });

                modalContent.OnCancelRequest = new RelayCommand<object>(y =>
                {
                    RaiseOnCancelChangeRequest();
                    modalContent.CloseModalWindow();
                });

                RaiseRequestModalWindow(modalContent);
            });
        }

        /// <summary>
        /// With no context, every node passes; otherwise the context checks the node's ShortName as
        /// its Id.
        /// </summary>
        private bool ValidateNode(Tree Node)
        {
            return _context == null || _context.IsIdValid(Node.ShortName, Node);
        }

        /// <summary>
        /// Raised by the Root setter with the requested node; null is possible, for example from
        /// the back command at the top of the tree.
        /// </summary>
        public event EventHandler<TreeEventHandler> RootChanged;
        public event EventHandler<TreeEventHandler> RequestDeleteCustomer;

        /// <summary>
        /// Set only in the constructor; unlike the other commands it has no public setter.
        /// </summary>
        public RelayCommand<object> OnTestDeletion { get; private set; }

        public ICommand OnExportNode { get; set; }

        public ICommand OnNodeSearch
        {
            get { return _onNodeSearch; }
            // The hard cast throws InvalidCastException for any ICommand that is not a
            // RelayCommand<object>.
            set { _onNodeSearch = (RelayCommand<object>)value; RaisePropertyChanged("OnNodeSearch"); }
        }

        public ICommand OnMoveNode
        {
            get { return _onMoveNode; }
            // Unlike the other setters, a command of another type is stored as null instead of
            // throwing.
            set { _onMoveNode =( value is RelayCommand<object> ) ? value as RelayCommand<object> : null; RaisePropertyChanged("OnMoveNode"); }
        }

        public bool CanMove
        {
            get { return _canMove; }
            set { _canMove = value; RaisePropertyChanged("CanMove"); }
        }

        public ICommand OnAddNodeRequest
        {
            get { return _onAddNodeRequest; }
            set { _onAddNodeRequest = (RelayCommand<object>)value; RaisePropertyChanged("OnAddNodeRequest"); }
        }

        public ICommand OnNodeDetailsRequest
        {
            get { return _onNodeDetailsRequest; }
            set { _onNodeDetailsRequest = (RelayCommand<object>)value; RaisePropertyChanged("OnNodeDetailsRequest"); }
        }
        public bool IsRegistrationValid
        {
            // True for any registration that is not a demo.
            get { return !Registration.IsDemo; }
        }
        public ICommand OnChnageNode 
        {
            get { return _onChnageNode; }
            set { _onChnageNode = (RelayCommand<object>)value; RaisePropertyChanged("OnChnageNode"); }
        }

        public ICommand OnDoubleClickDevice
        {
            get { return _onDoubleClickDevice; }
            set { _onDoubleClickDevice = (RelayCommand<object>)value; RaisePropertyChanged("OnDoubleClickDevice"); }
        }
        public ICommand OnBackButtonClick
        {
            get { return _onbackButtonClick; }
            set { _onbackButtonClick = (RelayCommand<object>)value; RaisePropertyChanged("OnBackButtonClick"); }
        }

        public ICommand OnNodeDeletion
        {
            get { return _onNodeDeletion; }
            set { _onNodeDeletion = (RelayCommand<object>)value; RaisePropertyChanged("OnNodeDeletion"); }
        }

        public Tree Root
        {
            get
            {
                return _root;
            }
            set
            {
                // The value is not stored in _root: the getter keeps returning the constructor's
                // node, and RootChanged subscribers receive the new one.
                if (RootChanged != null)
                {
                    RootChanged(this, new TreeEventHandler { Node = value });
                }
                RaisePropertyChanged("Root");
            }
        }

        /// <summary>
        /// Built from _root on every read; there is no separate change notification for it.
        /// </summary>
        public string RootPath => StructureHelper.CreateLocalizationPath(_root);
        public string RootPathForTest
        {
            get
            {
                // Returns an empty string when nothing is selected; otherwise it returns the
                // selected child's Localization.
                if (SelectedChild == null) { return ""; }
                return SelectedChild.Localization;
            }
        }
        public Tree SelectedChild
        {
            get
            {
                // The getter also writes the shared SelectedElementToPrint, so any read of
                // SelectedChild resets it to this view's selection.
                MainWindowViewModel.SelectedElementToPrint = _selectedChild;
                return _selectedChild;
            }
            set
            {
                _selectedChild = value;
                MainWindowViewModel.SelectedElementToPrint = _selectedChild;
                if (value != null)
                {
                    // A selection enables moving even under a customer root, where the constructor
                    // disabled it; clearing the selection does not disable it again.
                    CanMove = true;
                    IsDetailsVisible = true;
                }
                else
                {
                    IsDetailsVisible = false;
                }

                RaisePropertyChanged("SelectedChild");
            }
        }
        public Tree SelectedDevice
        {
            get
            {
                return _selectedDevice;
            }
            set
            {
                _selectedDevice = value;
                if (value != null)
                {
                    CanMove = true;
                }

                RaisePropertyChanged("SelectedDevice");
            }
        }


        /// <summary>
        /// Retrieves if the current root node has a parent.
        /// </summary>
        public bool HasParent
        {
            get
            {
                return _root != null && _root.Parent != null;
            }
        }
        private ObservableCollection<Tree> deviceTypeChilds;
        public ObservableCollection<Tree> DeviceTypeChilds
        {
            get
            {
                return deviceTypeChilds;
            }
            set
            {
                // Assigning a new collection raises the change notification, while items added to
                // the existing collection raise the collection's own notifications instead.
                deviceTypeChilds = value;
                RaisePropertyChanged("DeviceTypeChilds");
            }
        }

        private ObservableCollection<Tree> buildingTypeChilds;

        public ObservableCollection<Tree> BuildingTypeChilds
        {
            get
            {
                return buildingTypeChilds;
            }
            set
            {
                buildingTypeChilds = value;
                RaisePropertyChanged("BuildingTypeChilds");
            }
        }

        private ObservableCollection<DataGridColumn> columnCollection;
        public ObservableCollection<DataGridColumn> ColumnCollection
        {
            get { return columnCollection; }
            set
            {
                columnCollection = value;
                RaisePropertyChanged("ColumnCollection");
            }
        }

        public Test SelectedTest
        {
            get { return selectedTest; }
            set
            {
                selectedTest = value;
                RaisePropertyChanged("SelectedTest");
            }
        }

        private ObservableCollection<DataGridColumn> objectsColumnCollection;
        public ObservableCollection<DataGridColumn> ObjectsColumnCollection
        {
            get { return objectsColumnCollection; }
            set
            {
                objectsColumnCollection = value;
                RaisePropertyChanged("ObjectsColumnCollection");
            }
        }

        public IList SelectedItems
        {
            get { return _selectedItems; }
            // Every item of the incoming list must be a Tree, or the cast in the loop throws. A
            // null list throws after the collection has been cleared.
            set
            {
                _selectedItems.Clear();
                foreach (Tree i in value)
                {
                    // No change notification is raised for the property itself; the collection's
                    // own events report the refill.
                    _selectedItems.Add(i);
                }
            }
        }




        public bool IsDetailsVisible
        {
            get { return isDetailsVisible; }
            set
            {
                isDetailsVisible = value;
                RaisePropertyChanged("IsDetailsVisible");
            }
        }

        private int devicesAndObjectsIndex;
        public int DevicesAndObjectsIndex
        {
            get { return devicesAndObjectsIndex; }
            // Set to 0 by the double-click command when opening a node that is not a device.
            set
            {
                devicesAndObjectsIndex = value;
                RaisePropertyChanged("DevicesAndObjectsIndex");
            }
        }

        /// <summary>
        /// Like the headers, these labels are looked up on every read.
        /// </summary>
        public string DevicesLabel => ZalraNiaSettings.Lang.ReadValue("MainReportGrid", "Devices");
        public string LocationsLabel => ZalraNiaSettings.Lang.ReadValue("MainReportGrid", "Locations");

    }
}
