/*
 * Edits tree field-set templates kept in the settings context, alongside a lock-guarded holder for
 * a message box result and a view-model of localized tooltip texts. The editor builds its list
 * from visible templates, puts an unsaved placeholder named from the "New" language key at index
 * 0, and selects it. The SelectedTemplate setter then seeds or syncs the template's values, its
 * icon and the container flag. SelectedIcon and IsContainer write straight into whichever template
 * is selected, so they act on the template set before them. The save, hide and show-hidden
 * commands reshape the list and the selection through these same setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ZalraNia.Model.SettingsProvider;

using System.Windows.Resources;
using ZalraNia.Model.Structure.Settings;
using System.ComponentModel;
using ZalraNia.Model;
using System.Windows.Threading;
using System.Drawing.Printing;

namespace ZalraNia.ViewModel
{
    /// <summary>
    /// Modal editor whose state centers on _selectedTemplate: the setters below read or change that
    /// template, and the commands built in the constructor replace it.
    /// </summary>
    public class TemplateEditorViewModel : ModalViewModel
    {
        /// <summary>
        /// Icon ids offered to the view, filled once in the constructor with 0 through 15 and never
        /// reassigned.
        /// </summary>
        private List<int> _icons;
        /// <summary>
        /// Mirrors the selected template's IconId, because the SelectedTemplate setter copies that
        /// value here on every selection.
        /// </summary>
        private int _selectedIcon;
        /// <summary>
        /// Container or device mode. It carries over between selections: a new template takes its
        /// type from the value left here by the previous selection.
        /// </summary>
        private bool _isContainer;
        private RelayCommand<object> _onHideTemplate;
        private RelayCommand<object> _onSaveSettings;
        private RelayCommand<object> _onShowHiddenValues;
        /// <summary>
        /// List bound to the view; index 0 normally holds an unsaved placeholder.
        /// </summary>
        private ObservableCollection<Template> _availableTemplates;
        private Template _selectedTemplate;

        public List<int> Icons
        {
            get
            {
                return _icons;
            }
        }
        public int SelectedIcon
        {
            get
            {
                return _selectedIcon;
            }
            // Writes the chosen icon into the selected template object at once, so picking an icon
            // changes that template in place. With no selection, only the field changes.
            set
            {
                _selectedIcon = value;
                if (_selectedTemplate != null)
                {
                    _selectedTemplate.IconId = _selectedIcon;
                }
                // Raised even when the value is unchanged, so every template selection refreshes
                // the icon binding.
                RaisePropertyChanged("SelectedIcon");
            }
        }
        public bool IsContainer
        {
            get
            {
                return _isContainer;
            }
            // True makes the selected template a container field set and drops its "Cycle" value.
            // False makes it a device field set and adds one required "Cycle" value if none
            // exists. Example: switching a device template to container and back removes Cycle,
            // then adds a fresh one whose Value is "Cycle". With no template selected, only the
            // flag and the notification change.
            set
            {
                _isContainer = value;
                if (_isContainer && _selectedTemplate != null)
                {
                    _selectedTemplate.Type = TemplateType.TreeFiledSetForContainer;
                    // Only the first entry keyed "Cycle" is removed; FirstOrDefault yields null
                    // when there is none, and the removal is then skipped.
                    var cycle = _selectedTemplate
                        .Values.Where(v => v.Key == "Cycle").FirstOrDefault();
                    if (cycle != null) _selectedTemplate.Values.Remove(cycle);

                }
                else if (_selectedTemplate != null)
                {
                    _selectedTemplate.Type = TemplateType.TreeFiledSetForDevice;
                    var cycle = _selectedTemplate
                       .Values.Where(v => v.Key == "Cycle").FirstOrDefault();
                    // Added only when missing, so repeated false assignments never add a second
                    // Cycle entry.
                    if (cycle == null) _selectedTemplate.Values.
                        Add(new TemplateValue()
                        {
                            Key = "Cycle",
                            Template = _selectedTemplate,
                            Value = "Cycle",
                            IsRequired = true
                        });
                }
                // Raised on every assignment, including when the flag already had this value.
                RaisePropertyChanged("IsContainer");
            }
        }
        /// <summary>
        /// Builds the icon list, the filtered template list and the three commands. The placeholder
        /// is assigned through SelectedTemplate before it is inserted, so the setter has already
        /// seeded its Id and Name values. Because IsContainer starts false, it has also given the
        /// placeholder the device type and a Cycle value.
        /// </summary>
        public TemplateEditorViewModel()
            : base()
        {
            _icons = new List<int>();
            // Sixteen ids, 0 through 15.
            for (int iconId = 0; iconId < 16; iconId++)
                _icons.Add(iconId);

            _selectedIcon = 0;
            // Excludes hidden templates and those whose ObjectType is Device, Object or Customer.
            // The ObservableCollection holds its own copy of the matches, so adding or removing
            // entries here leaves the settings collection unchanged.
            _availableTemplates = new ObservableCollection<Template>(ZalraNiaSettings.SettingsContext.Templates.Where(t => t.IsHidden == false && t.ObjectType != Model.Structure.Settings.ObjectType.Device &&
                                                                                                                              t.ObjectType != Model.Structure.Settings.ObjectType.Object && t.ObjectType != Model.Structure.Settings.ObjectType.Customer).ToList());
            // Going through the property rather than the field runs the seeding logic for new
            // templates and raises the SelectedIcon and SelectedTemplate notifications.
            SelectedTemplate = new Template() { IsNew = true, Description = string.Empty, IconId = 0, Name = ZalraNiaSettings.Lang.ReadValue("New"), Type = TemplateType.TreeFieldSet };

            // Index 0 keeps the placeholder above the stored templates.
            _availableTemplates.Insert(0, _selectedTemplate);

            // Show hidden replaces the list with every stored template, including hidden ones and
            // the object types excluded above, then selects a fresh placeholder at index 0. It
            // does nothing while no template is selected.
            this._onShowHiddenValues = new RelayCommand<object>(x =>
            {
                if (SelectedTemplate != null)
                {
                    AvailableTemplates = new ObservableCollection<Template>(ZalraNiaSettings.SettingsContext.Templates);
                    SelectedTemplate = new Template() { IsNew = true, Description = string.Empty, IconId = 0, Name = ZalraNiaSettings.Lang.ReadValue("New"), Type = TemplateType.TreeFieldSet };
                    AvailableTemplates.Insert(0, SelectedTemplate);
                }
            });
            // Save acts only on an unsaved template. IsNew is cleared before the add, so the
            // stored entry is not marked new.
            this._onSaveSettings = new RelayCommand<object>(x =>
            {
                if (SelectedTemplate != null && SelectedTemplate.IsNew)
                {

                    SelectedTemplate.IsNew = false;

                    // The list keeps the instance returned by Add, not the placeholder. That
                    // instance moves from index 0 to the end of the list.
                    var savedTemplate = ZalraNiaSettings.SettingsContext.Templates.Add(SelectedTemplate);

                    AvailableTemplates.Remove(SelectedTemplate);
                    AvailableTemplates.Add(savedTemplate);
                    // Reselecting runs the existing-template branch of the setter, which syncs
                    // IsContainer from the type. For a device template, this adds Cycle only if it
                    // is missing.
                    SelectedTemplate = savedTemplate;

                    // A new placeholder goes back to index 0 but is not selected. Its Id, Name and
                    // Cycle values are seeded only when the user picks it.
                    Template dummyTemplate = new Template() { IsNew = true, Description = string.Empty, IconId = 0, Name = ZalraNiaSettings.Lang.ReadValue("New"), Type = TemplateType.TreeFieldSet };
                    AvailableTemplates.Insert(0, dummyTemplate);
                }
            });
            // Hide works only on saved templates and only after the user confirms in a modal whose
            // caption and message come from the "Dialogs" language section. The template is
            // flagged IsHidden and dropped from this list rather than removed from the settings
            // collection.
            this._onHideTemplate = new RelayCommand<object>(x =>
            {
                if (SelectedTemplate != null && SelectedTemplate.IsNew == false)
                {
                    ModalViewModel modal = new ModalViewModel()
                    {
                        Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "Confirmation"),
                        Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "UniwersalDeletion")
                    };
                    // The confirm handler reads SelectedTemplate when it runs, so it acts on
                    // whatever is selected at confirmation time.
                    modal.OnConfirmRequest = new RelayCommand<object>(y =>
                    {
                        SelectedTemplate.IsHidden = true;
                        AvailableTemplates.Remove(SelectedTemplate);
                        modal.CloseModalWindow();
                    });
                    // Assigning to the inherited ModalPopup property hands the dialog to the base
                    // view-model. The hide itself waits for the confirm command.
                    ModalPopup = modal;
                }
            });
        }
        /// <summary>
        /// Tooltip and header texts are looked up in the language source on every read; nothing is
        /// cached here.
        /// </summary>
        public string SaveToolTip
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "SaveToolTip");
            }
        }
        public string DeleteToolTip
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "DeleteToolTip");
            }

        }
        /// <summary>
        /// Command setters raise a change notification only when a different command instance is
        /// assigned.
        /// </summary>
        public RelayCommand<object> OnHideTemplate
        {
            get
            {
                return _onHideTemplate;
            }
            set
            {
                if (_onHideTemplate != value)
                {
                    _onHideTemplate = value;
                    RaisePropertyChanged("OnHideTemplate");
                }
            }
        }
        public RelayCommand<object> OnSaveSettings
        {
            get
            {
                return _onSaveSettings;
            }
            set
            {
                if (_onSaveSettings != value)
                {
                    _onSaveSettings = value;
                    RaisePropertyChanged("OnSaveSettings");
                }
            }
        }
        public RelayCommand<object> OnShowHiddenValues
        {
            get
            {
                return _onShowHiddenValues;
            }
            // This setter only stores the command and raises no change notification.
            set
            {
                _onShowHiddenValues = value;
            }
        }
        public string PropertyHeader
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("TemplateEditor", "PropertyHeader");
            }
        }
        public string ValueHeader
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("TemplateEditor", "ValueHeader");
            }
        }
        public ObservableCollection<Template> AvailableTemplates
        {
            // Replacing the whole collection raises AvailableTemplates so bindings pick up the new
            // instance. Edits inside the collection notify through ObservableCollection itself.
            set
            {
                _availableTemplates = value;
                RaisePropertyChanged("AvailableTemplates");
            }
            get
            {
                return _availableTemplates;
            }
        }
        public Template SelectedTemplate
        {
            // Stores the template and copies its IconId into SelectedIcon. It then either seeds a
            // new template or syncs IsContainer from an existing one's type. Assigning null clears
            // the field but skips all of this, including the change notification.
            set
            {
                _selectedTemplate = value;
                if (_selectedTemplate != null)
                {
                    SelectedIcon = _selectedTemplate.IconId;
                    if (_selectedTemplate.IsNew == true)
                    {

                        // A new template restarts from an empty value list each time it is
                        // selected. Any values it held before, including ones added during an
                        // earlier selection, are discarded.
                        _selectedTemplate.Values.Clear();

                        // Id and Name are required in both container and device templates.
                        _selectedTemplate.Values.Add(new TemplateValue()
                        {
                            Key = "Id",
                            Value = "Id",
                            IsRequired = true
                        });
                        _selectedTemplate.Values.Add(new TemplateValue()
                        {
                            Key = "Name",
                            Value = "Name",
                            IsRequired = true
                        });

                        // The type is set to container first and switched to device, with a
                        // required Cycle value, only when the container flag is not true. Example:
                        // with IsContainer false, a new template ends up with Id, Name and Cycle
                        // and the device type.
                        _selectedTemplate.Type = TemplateType.TreeFiledSetForContainer;

                        if (IsContainer != true)
                        {
                            _selectedTemplate.Type = TemplateType.TreeFiledSetForDevice;
                            _selectedTemplate.Values.Add(new TemplateValue()
                            {
                                Key = "Cycle",
                                Template = _selectedTemplate,
                                Value = "Cycle",
                                IsRequired = true
                            });
                        }
                    }
                    else
                    {
                        // For an existing template, the type drives the flag. These assignments go
                        // through the IsContainer setter, which may remove or add the Cycle value
                        // to match the type. Any other type leaves the flag as it was.
                        if (_selectedTemplate.Type == TemplateType.TreeFiledSetForContainer)
                            IsContainer = true;
                        else if (_selectedTemplate.Type == TemplateType.TreeFiledSetForDevice)
                            IsContainer = false;
                    }
                    // Raised last, after values, icon and flag agree, so bindings read the
                    // finished state.
                    RaisePropertyChanged("SelectedTemplate");
                }
            }
            get
            {
                return _selectedTemplate;
            }
        }
    }
    /// <summary>
    /// Lazily creates one shared instance with double-checked locking; the public constructor still
    /// lets callers create separate instances.
    /// </summary>
    public class ThreadSingleton
    {
        private MessageBoxResult result;
        /// <summary>
        /// volatile makes the unlocked null check read the most recently published reference.
        /// </summary>
        private static volatile ThreadSingleton instance = null;
        /// <summary>
        /// One static lock serves both instance creation and ResultWindow access on every instance,
        /// so all of these operations wait on each other.
        /// </summary>
        private static readonly object _lock = new object();

        public ThreadSingleton()
        {
        }
        public static ThreadSingleton Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check, inside
                // the lock, stops two threads that both saw null from each creating one.
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                            instance = new ThreadSingleton();
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// Each get and set takes the shared lock, so a read never overlaps a write of the stored
        /// result.
        /// </summary>
        public MessageBoxResult ResultWindow
        {
            get
            {
                lock (_lock)
                {
                    return this.result;
                }
            }
            set
            {
                lock (_lock)
                {
                    this.result = value;
                }
            }
        }
    }
    /// <summary>
    /// Exposes localized tooltip titles and texts for binding. Each getter looks up its key in the
    /// "ToolTips" section on every read, and these properties raise no notifications themselves.
    /// </summary>
    public class ToolTipViewModel : ObservableObject
    {
        /// <summary>
        /// Property names match their language keys, except for Close.
        /// </summary>
        public string NewCustomerText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "NewCustomerText");
            }
        }
        public string SelectCustomerText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "SelectCustomerText");
            }
        }
        public string CreateCustomerText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "CreateCustomerText");
            }
        }
        public string NewCustomerTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "NewCustomerTitle");
            }
        }
        public string ChangeCustomerTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ChangeCustomerTitle");
            }
        }
        public string ChangeCustomerText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ChangeCustomerText");
            }
        }

        public string PatReportTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "PatReportTitle");
            }
        }
        public string PatReportText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "PatReportText");
            }
        }

        public string OverallReportTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "OverallReportTitle");
            }
        }
        public string OverallReportText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "OverallReportText");
            }
        }
        public string DetailedReportTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "DetailedReportTitle");
            }
        }
        public string DetailedReportText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "DetailedReportText");
            }
        }
        public string SummaryReportTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "SummaryReportTitle");
            }
        }
        public string SummaryReportText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "SummaryReportText");
            }
        }

        public string LabelTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "LabelTitle");
            }
        }
        public string LabelText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "LabelText");
            }
        }

        public string DownloadTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "DownloadTitle");
            }
        }
        public string DownloadText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "DownloadText");
            }
        }
        public string SendTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "SendTitle");
            }
        }
        public string SendText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "SendText");
            }
        }

        /// <summary>
        /// Header and Body pairs follow the same title-and-text scheme as the Title and Text pairs,
        /// with different key suffixes.
        /// </summary>
        public string BackHeader
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "BackHeader");
            }
        }
        public string BackBody
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "BackBody");
            }
        }

        public string AddHeader
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "AddHeader");
            }
        }
        public string AddBody
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "AddBody");
            }
        }

        public string EditHeader
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "EditHeader");
            }
        }
        public string EditBody
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "EditBody");
            }
        }

        public string DeleteHeader
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "DeleteHeader");
            }
        }
        public string DeleteBody
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "DeleteBody");
            }
        }

        public string MoveHeader
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "MoveHeader");
            }
        }
        public string MoveBody
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "MoveBody");
            }
        }

        public string MergeHeader
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "MergeHeader");
            }
        }
        public string MergeBody
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "MergeBody");
            }
        }

        public string ExportHeader
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ExportHeader");
            }
        }
        public string ExportBody
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ExportBody");
            }
        }

        public string SearchHeader
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "SearchHeader");
            }
        }
        public string SearchBody
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "SearchBody");
            }
        }

        public string AddTestHeader
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "AddTestHeader");
            }
        }
        public string AddTestBody
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "AddTestBody");
            }
        }

        public string ImportTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ImportTitle");
            }
        }
        public string ImportText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ImportText");
            }
        }

        public string ExportTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ExportTitle");
            }
        }
        public string ExportText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ExportText");
            }
        }

        public string ScheduleTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ScheduleTitle");
            }
        }
        public string ScheduleText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ScheduleText");
            }
        }

        public string TesterConfigTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "TesterConfigTitle");
            }
        }
        public string TesterConfigText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "TesterConfigText");
            }
        }
        public string TemplateTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "TemplateTitle");
            }
        }
        public string TemplateText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "TemplateText");
            }
        }

        public string TestersTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "TestersTitle");
            }
        }
        public string TestersText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "TestersText");
            }
        }

        public string ContactPersonsTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ContactPersonsTitle");
            }
        }
        public string ContactPersonsText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ContactPersonsText");
            }
        }

        public string ShowInspectorsTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ShowInspectorsTitle");
            }
        }
        public string ShowInspectorsText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ShowInspectorsText");
            }
        }

        public string BackupTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "BackupTitle");
            }
        }
        public string BackupText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "BackupText");
            }
        }

        public string LoadBackupTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "LoadBackupTitle");
            }
        }
        public string LoadBackupText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "LoadBackupText");
            }
        }

        public string LogoLabelTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "LogoLabelTitle");
            }
        }
        public string LogoLabelText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "LogoLabelText");
            }
        }

        public string ManageTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ManageTitle");
            }
        }
        public string ManageText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ManageText");
            }
        }

        public string KeyboardTitle
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "KeyboardTitle");
            }
        }
        public string KeyboardText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "KeyboardText");
            }
        }
        /// <summary>
        /// From here on, each property is a single tooltip string rather than half of a pair.
        /// </summary>
        public string DeleteUser
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "DeleteUser");
            }
        }
        public string PrintSettings
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "PrintSettings");
            }
        }
        public string Print
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "Print");
            }
        }
        public string PrintPreview
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "PrintPreview");
            }
        }

        public string CancelToolTip
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "CancelToolTip");
            }
        }
        public string OkToolTip
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "OkToolTip");
            }
        }
        public string DeleteContactPerson
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "DeleteContactPerson");
            }
        }
        public string EditContactPerson
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "EditContactPerson");
            }
        }
        public string AddContactPerson
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "AddContactPerson");
            }
        }
        public string AddNewSpecialist
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "AddNewSpecialist");
            }
        }
        public string EditSpecialist
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "EditSpecialist");
            }
        }
        public string DeleteSpecialist
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "DeleteSpecialist");
            }
        }
        public string DeleteDevice
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "DeleteDevice");
            }
        }
        public string EditDevice
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "EditDevice");
            }
        }
        public string AddNewDevice
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "AddNewDevice");
            }
        }
        /// <summary>
        /// The key read here is "CloseToolTip", not the property name.
        /// </summary>
        public string Close
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "CloseToolTip");
            }
        }
        public string ExportXLS
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ExportXLS");
            }
        }
        /// <summary>
        /// Reads the same key as the template editor's SaveToolTip.
        /// </summary>
        public string SaveToolTip
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "SaveToolTip");
            }
        }
    }
}
