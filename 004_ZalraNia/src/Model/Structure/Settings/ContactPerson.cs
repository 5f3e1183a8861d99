/*
 * A contact person record from the ContactPersons table. Each editable text field raises a change
 * notification through StructureBase's RaisePropertyChanged, using its own property name. Trees
 * refer to a record by Id through Tree.ContactPersonId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZalraNia.Model.Structure.Settings
{
    [Table("ContactPersons")]
    public class ContactPerson : StructureBase
    {
        #region Constructor
        public ContactPerson()
        {
            IsNew = false;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Tree.ContactPerson compares this Id with its ContactPersonId, and only looks up ids
        /// above zero.
        /// </summary>
        [Key]
        public long Id { get; set; }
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
        private string _telephone;
        public string Telephone
        {
            get { return _telephone; }
            set
            {
                _telephone = value;
                RaisePropertyChanged("Telephone");
            }
        }
        private string _address;
        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                RaisePropertyChanged("Address");
            }
        }
        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }
        /// <summary>
        /// Starts false and, unlike the text fields, raises no notification when changed.
        /// </summary>
        public bool IsNew { get; set; }
        #endregion
    }
}
