/*
 * Backs the details editor for one tree node. The constructor decides which templates the node may
 * use, selects one, and fills the node's key/value list from it through ApplyTemplate, which runs
 * again whenever SelectedTemplate changes. Commands built in the constructor open modal popups
 * through ModalPopup, one for choosing a contact person and one for confirming a photo deletion,
 * and open a file dialog for adding a photo. NodeValues and NodeImages do not copy anything; they
 * read and write the collections on Node itself. A settings database context is opened in the
 * constructor and released in Dispose.
 */
using Microsoft.Win32;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using ZalraNia.Model.Structure.Settings;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Winforms = System.Windows.Forms;

namespace ZalraNia.ViewModel
{
    public class TreeDetailsViewModel : ModalViewModel
    {
        public ToolTipViewModel ToolTipViewModel { get; set; }
        private bool _HasError;

        /// <summary>
        /// Only a change of value does anything. Switching to true also raises an error box whose
        /// confirm and cancel commands both just close it, so setting true twice in a row shows the
        /// box once.
        /// </summary>
        public bool HasError
        {
            get { return _HasError; }
            set
            {
                if (_HasError != value)
                {
                    _HasError = value;
                    RaisePropertyChanged("HasError");

                    if (_HasError)
                    {
                        InformationBoxViewModel modal = new InformationBoxViewModel()
                        {
                            Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "UniwersalError"),
                            Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "InvalidNodeId")

                        };

                        modal.OnCancelRequest = new RelayCommand<object>((x) =>
                        {
                            modal.CloseModalWindow();

                        });
                        modal.OnConfirmRequest = modal.OnCancelRequest;

                        this.ModalPopup = modal;

                    }

                }
            }
        }

        /// <summary>
        /// True when the node held two or fewer values at construction. Such a node has its values
        /// rebuilt from the template, while any other node keeps its own.
        /// </summary>
        private bool _isNewNode;
        private ContactPerson _contactPerson;

        /// <summary>
        /// Set only inside this class: from the node when the view model is built, and from the
        /// contact picker on confirm.
        /// </summary>
        public ContactPerson ContatcPerson
        {
            get { return _contactPerson; }
            private set
            {
                _contactPerson = value;
                RaisePropertyChanged("ContatcPerson");
            }
        }


        private RelayCommand<object> _selectContactPerson;

        public ICommand SelectContactPerson
        {
            get { return _selectContactPerson; }
            set
            {
                _selectContactPerson = (RelayCommand<object>)value;
                RaisePropertyChanged("SelectContactPerson");

            }
        }


        public TreeDetailsViewModel(Tree CurrentNode, IDatabaseContext Context)
        {
            this.ToolTipViewModel = new ToolTipViewModel();
            _context = Context;

            // Opens the contact picker with the current person preselected. Confirm saves the
            // settings context and copies the chosen person's Id onto the node. Cancel rolls back
            // changes made to the settings context during the dialog.
            _selectContactPerson = new RelayCommand<object>((x) =>
            {
                ContactPersonsViewModel modal = new ContactPersonsViewModel();

                if (ContatcPerson != null)
                {
                    modal.SelectedPerson = ContatcPerson;
                }

                modal.OnConfirmRequest = new RelayCommand<object>((y) =>
                    {
                        ContatcPerson = modal.SelectedPerson;

                        ZalraNiaSettings.SettingsContext.SaveChanges();

                        // A confirmed empty selection clears the shown person but leaves the
                        // node's ContactPersonId as it was.
                        if (ContatcPerson != null)
                        {
                            CurrentNode.ContactPersonId = ContatcPerson.Id;
                        }

                        modal.CloseModalWindow();

                    });

                modal.OnCancelRequest = new RelayCommand<object>((y) =>
                    {
                        ZalraNiaSettings.SettingsContext.CancelChanges();
                        modal.CloseModalWindow();
                    });


                ModalPopup = modal;
            });


            _node = CurrentNode;

            _settingsContext = SettingsDBContext.GetSettingsContext();

            // The node limits the template list. A Customer gets only template 1, a node with Id 0
            // gets every visible template with Id above 1, and any other node gets only its own
            // TemplateId. Each list is ordered by Id, highest first.
            if (CurrentNode != null && CurrentNode.Type == TreeType.Customer)
            {
                _availableTemplates = _settingsContext.Templates.Where(t => t.Id == 1).OrderByDescending(t => t.Id).ToList();
            }
            else if (CurrentNode != null && CurrentNode.Id == 0)
            {
                _availableTemplates = _settingsContext.Templates.Where(t => t.Id > 1 && !t.IsHidden).OrderByDescending(t => t.Id).ToList();
            }
            else if (CurrentNode != null)
            {
                _availableTemplates = _settingsContext.Templates.Where(t => t.Id == CurrentNode.TemplateId).OrderByDescending(t => t.Id).ToList();
            }


            // The flag is set here and never recalculated, so later template changes on an
            // existing node never wipe its values.
            _isNewNode = _node.Values.Count <= 2;

            // A stored TemplateId wins. Otherwise a non-UserDefined node looks for a template
            // matching its type. A UserDefined node without a TemplateId ends with no template,
            // and no values are applied.
            if (_node.TemplateId > 0)
            {
                _selectedTemplate = _availableTemplates.Where(t => t.Id == _node.TemplateId).FirstOrDefault();
            }
            else
            {
                if (_node.Type != TreeType.UserDefined)
                {
                    ObjectType templateType = ObjectType.Device;
                    // If the TreeType name is also an ObjectType name, the match is by ObjectType;
                    // otherwise it is by a template Name equal to the type name.
                    if (!Enum.TryParse<ObjectType>(_node.Type.ToString(), out templateType))
                    {
                        _selectedTemplate = _availableTemplates.Where(t => t.Name == _node.Type.ToString()).FirstOrDefault();
                    }
                    else
                    {
                        _selectedTemplate = _availableTemplates.Where(t => t.ObjectType == templateType).FirstOrDefault();
                    }

                    // Falls back to fixed Ids for Customer, Device and Building, and to ObjectType
                    // for Object. Each fallback applies only if that template is in the list
                    // chosen above. Other types stay without a template.
                    if (_selectedTemplate == null)
                    {
                        switch (_node.Type)
                        {
                            case TreeType.Customer:
                                {
                                    _selectedTemplate = _availableTemplates.Where(t => t.Id == 1).FirstOrDefault();
                                    break;
                                }
                            case TreeType.Device:
                                {
                                    _selectedTemplate = _availableTemplates.Where(t => t.Id == 2).FirstOrDefault();
                                    break;
                                }
                            case TreeType.Building:
                                {
                                    _selectedTemplate = _availableTemplates.Where(t => t.Id == 3).FirstOrDefault();
                                    break;
                                }
                            case TreeType.Object:
                                {
                                    _selectedTemplate = _availableTemplates.Where(t => t.ObjectType == ObjectType.Object).FirstOrDefault();
                                    break;
                                }

                        }
                    }
                }
            }

            if (_selectedTemplate != null)
            {
                ApplyTemplate();
            }


            // Localization takes whatever path StoreFile returns for the picked file.
            _onAddPhotoRequest = new RelayCommand<object>((x) =>
                {
                    Winforms.OpenFileDialog addImage = new Winforms.OpenFileDialog();
                    addImage.Filter = "Images (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";
                    if (addImage.ShowDialog() == Winforms.DialogResult.OK)
                    {
                        /// save to configured folder and save url of the stored file to database
                        TreeImage _image = new TreeImage()
                        {
                            Localization = ZalraNiaSettings.StoreFile(addImage.FileName),
                            Parent = this.Node

                        };
                        Node.Images.Add(_image);
                    }
                });
            // Does nothing without a selected image; otherwise asks for confirmation first.
            _onDeletePhotoRequest = new RelayCommand<object>((x) =>
                {
                    if (_selectedImage != null)
                    {
                        ModalViewModel modal = new ModalViewModel();
                        modal.Caption = "Confirmation required.";
                        modal.Message =
                            "The following photo will be deleted:" +
                            "\n" + Path.GetFileName(_selectedImage.Localization) +
                            "\nDo you want to proceed?";
                        modal.OnConfirmRequest = new RelayCommand<object>((y) =>
                            {
                                // The image is captured before removal so the background task
                                // keeps its path even if SelectedImage changes afterwards.
                                var _image = this._selectedImage;
                                Node.Images.Remove(_selectedImage);
                                // Deletion runs off the UI thread and retries. Each of up to 20
                                // attempts waits one second and then deletes. A failed delete
                                // moves on to the next attempt, and the first success ends the
                                // loop, so the file is removed within about 20 seconds or stays on
                                // disk.
                                Task.Factory.StartNew(() =>
                                {
                                    for (int i = 0; i < 20; i++)
                                    {
                                        try
                                        {
                                            Thread.Sleep(1000);
                                            File.Delete(_image.Localization);
                                            
                                        }
                                        catch
                                        {
                                            continue;
                                        }
                                        break;
                                    }
                                });

                                modal.CloseModalWindow();

                            });
                        modal.OnCancelRequest = new RelayCommand<object>((y) =>
                            {
                                modal.CloseModalWindow();

                            });
                        this.ModalPopup = modal;
                    }
                });

            // HasImages is set once here from the node's image count; the add and delete photo
            // commands do not change it.
            try
            {
                if (this.Node.Images != null)
                {
                    _hasImages = this.Node.Images != null && this.Node.Images.Count > 0;
                }

                if (this.Node != null && this.Node.ContactPerson != null)
                {
                    ContatcPerson = this.Node.ContactPerson;
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading images or the contact person is logged, and the view
                // model is still built.
                Logger.LogError(ex);
            }
        }

        private Tree _node;

        public Tree Node
        {
            get { return _node; }
            set
            {
                _node = value;
                RaisePropertyChanged("Node");
            }
        }





        private Template _selectedTemplate;
        private SettingsDBContext _settingsContext;
        private IDatabaseContext _context;

        /// <summary>
        /// The template is applied before the change is raised, so bound views already see the
        /// rebuilt values.
        /// </summary>
        public Template SelectedTemplate
        {
            get { return _selectedTemplate; }
            set
            {
                _selectedTemplate = value;
                ApplyTemplate();
                RaisePropertyChanged("SelectedTemplate");
            }
        }

        /// <summary>
        /// Reads and replaces Node.Values directly; a set swaps the node's own collection.
        /// </summary>
        public ObservableCollection<TreeValue> NodeValues
        {
            get { return this.Node.Values; }
            set { this.Node.Values = value; RaisePropertyChanged("NodeValues"); }
        }

        /// <summary>
        /// Example: take a new Device node and a default TreeFiledSetForDevice template whose
        /// ObjectType is Device, with keys Id and Name. The result is Id set to an id generated for
        /// TreeType.Device, Name empty, plus an empty SequenceId.
        /// </summary>
        private void ApplyTemplate()
        {
            if (_isNewNode)
            {
                // The old collection is emptied, not just replaced, so anything still holding it
                // sees no values.
                this.NodeValues.Clear();
                List<TreeValue> _preparedValues = new List<TreeValue>();
                foreach (TemplateValue val in _selectedTemplate.Values)
                {
                    // Only the Id key of a non-Customer node gets a generated value, and only when
                    // a database context exists. Every other key starts empty.
                    if (val != null && val.Key == "Id" && _context != null && Node.Type != TreeType.Customer)
                    {
                        TreeType _type = Node.Type;
                        // The kind used for the id comes from the template. A default template
                        // maps by its Type, and a TreeFieldSet parses its ObjectType name as a
                        // TreeType, falling back to UserDefined. A non-default template always
                        // uses UserDefined. An unmatched Type keeps the node's own type.
                        if (_selectedTemplate.IsDefault)
                        {
                            switch (_selectedTemplate.Type)
                            {
                                case TemplateType.TreeFieldSet:
                                    {
                                        if (!Enum.TryParse<TreeType>(_selectedTemplate.ObjectType.ToString(), out _type))
                                        {
                                            _type = TreeType.UserDefined;
                                        }
                                        break;
                                    }
                                case TemplateType.TreeFiledSetForContainer:
                                    {
                                        _type = TreeType.Object;
                                        break;
                                    }
                                case TemplateType.TreeFiledSetForDevice:
                                    {
                                        _type = TreeType.Device;
                                        break;
                                    }
                                default:
                                    {
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            _type = TreeType.UserDefined;
                        }

                        string _generatedId = _context.GenerateUniqueIdForNode(_type);
                        _preparedValues.Add(new TreeValue() { Key = val.Key, Parent = Node, Value = _generatedId });
                    }
                    else
                    {
                        _preparedValues.Add(new TreeValue() { Key = val.Key, Parent = Node, Value = "" });
                    }
                }
                // Device-type templates get a SequenceId entry that is not among the template's
                // own keys.
                if (_selectedTemplate.ObjectType == ObjectType.Device)
                {
                    _preparedValues.Add(new TreeValue() { Key = "SequenceId", Value = "", Parent = this.Node });
                }

                this.NodeValues = new ObservableCollection<TreeValue>(_preparedValues);
            }
            else
            {
                if (_isNewNode && _node.Type == TreeType.Customer)
                {
                    this.NodeValues.Clear();
                    List<TreeValue> _preparedValues = new List<TreeValue>();
                    foreach (TemplateValue val in _selectedTemplate.Values)
                    {
                        _preparedValues.Add(new TreeValue() { Key = val.Key, Parent = this.Node, Value = string.Empty });
                    }
                    this.NodeValues = new ObservableCollection<TreeValue>(_preparedValues);
                }
                else
                {
                    // An existing Device node gets an empty SequenceId only if it has none, so
                    // opening it twice adds no duplicate. Its other values are kept as they are.
                    if (this.Node.Type == TreeType.Device)
                    {
                        if (Node.Values.Where(v => v.Key == "SequenceId").Count() < 1)
                        {
                            Node.Values.Add(new TreeValue() { Key = "SequenceId", Value = "", Parent = this.Node });
                        }
                    }


                    // Assigning the same collection back raises NodeValues so bindings refresh.
                    this.NodeValues = this.Node.Values;
                }
            }

        }
        public List<Template> AvailableTemplates
        {
            get
            {
                return _availableTemplates;
            }
            set
            {
                _availableTemplates = value;
                RaisePropertyChanged("AvailableTemplates");
            }
        }
        private List<Template> _availableTemplates;




        private TreeImage _selectedImage;


        public TreeImage SelectedImage
        {
            get { return _selectedImage; }
            set
            {
                _selectedImage = value;
                RaisePropertyChanged("SelectedImage");
            }
        }


        /// <summary>
        /// Like NodeValues, this reads and writes the node's own collection.
        /// </summary>
        public ObservableCollection<TreeImage> NodeImages
        {
            get { return this.Node.Images; }
            set { this.Node.Images = value; RaisePropertyChanged("NodeImages"); }
        }






        private RelayCommand<object> _onDeletePhotoRequest;

        public ICommand OnDeletePhotoRequest
        {
            get { return _onDeletePhotoRequest; }
            set { _onDeletePhotoRequest = (RelayCommand<object>)value; RaisePropertyChanged("OnDeletePhotoRequest"); }
        }

        private RelayCommand<object> _onAddPhotoRequest;

        public ICommand OnAddPhotoRequest
        {
            get { return _onAddPhotoRequest; }
            set { _onAddPhotoRequest = (RelayCommand<object>)value; RaisePropertyChanged("OnAddPhotoRequest"); }
        }

        private bool _hasImages;

        public bool HasImages
        {
            get { return _hasImages; }
            set { _hasImages = value; RaisePropertyChanged("HasImages"); }
        }

        /// <summary>
        /// Localized captions from the TreeDetails section of the language resources.
        /// </summary>
        public string Properties
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("TreeDetails", "Properties");
            }
        }
        public string Values
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("TreeDetails", "Values");
            }
        }

        /// <summary>
        /// Releases the settings context opened by the constructor. The database context passed in
        /// is only dropped, not disposed.
        /// </summary>
        public override void Dispose()
        {
            _settingsContext.Dispose();
            _context = null;
            base.Dispose();
        }

        public string AddContactPersonLabel
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ContactPersonLabel");
            }
        }
    }
}
