using System;

namespace ZalraNia.Helpers.Tools
{
    /// <summary>
    /// Specjalny Event Arg już nie taki rzeba specjalny
    /// 
    /// </summary>
    public class PatEventArg : EventArgs
    {
        Type _valueType;

        /// <summary>
        /// The type is fixed at construction. No measured value is carried, only its type.
        /// </summary>
        public PatEventArg(Type ValueType)
        {
            _valueType = ValueType;
        }

        /// <summary>
        /// Typ pomiaru ktory został wykonany
        /// </summary>
        public Type ValueType
        {
            get { return _valueType; }

        }
    }
}
