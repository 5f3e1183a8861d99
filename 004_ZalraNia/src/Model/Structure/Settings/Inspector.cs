/*
 * An inspector record from the Inspectors table, with identity, login and contact fields and the
 * Tests linked to it. Most setters raise change notifications through StructureBase, but Password,
 * DocumentNo and Type do not. Clone makes a detached copy of the scalar values.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZalraNia.Model.Structure.Settings
{
    [Table("Inspectors")]
    public class Inspector : StructureBase, ICloneable
    {
        #region Constructor
        public Inspector()
        {
            Tests = new ObservableCollection<Test>();
            // New inspectors default to ProgramOnlyInspector with IsNew false.
            Type = InspectorType.ProgramOnlyInspector;
            IsNew = false;
        }
        #endregion

        #region Properties

        [Key]
        public long Id { get; set; }
        public virtual ObservableCollection<Test> Tests { get; set; }
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        private string _surrname;
        public string Surrname
        {
            get { return _surrname; }
            set
            {
                _surrname = value;
                RaisePropertyChanged("Surrname");
            }
        }
        public string DocumentNo { get; set; }
        private string _password;
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
        private string _login;
        public string Login
        {
            get { return _login; }
            set
            {
                _login = value;
                RaisePropertyChanged("Login");
            }
        }
        private string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                RaisePropertyChanged("Email");
            }
        }
        public InspectorType Type { get; set; }
        private bool _isNew;
        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                _isNew = value;
                RaisePropertyChanged("IsNew");
            }
        }
        #endregion

        /// <summary>
        /// Copies Id and every scalar value, writing the text fields and IsNew straight into
        /// backing fields, so no notifications fire while the copy is built. Tests is not copied;
        /// the copy keeps the empty collection created by its constructor.
        /// </summary>
        public object Clone()
        {
            return new Inspector()
            {
                Id = Id,
                _isNew = IsNew,
                _email = Email,
                _login = Login,
                _name = Name,
                _password = Password,
                _surrname = Surrname,
                Type = Type,
                DocumentNo = DocumentNo
            };
        }
    }
}
