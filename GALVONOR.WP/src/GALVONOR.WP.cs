/*
 * Defines a workplace base class and its supporting types: a serializable list that pairs element
 * IDs with class names, two enums and a flag delegate. Every virtual method of dfWPlace does
 * nothing in this base class, and Invoke returns null, until a subclass overrides it.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;

namespace GALVONOR.WP
{
    /// <summary>
    /// Имя класса элемента по его ID - используется при десериализации
    /// </summary>
    [Serializable]
    public class DF_id_classnames : List<DF_id_classname> { }

    /// <summary>
    /// Имя класса элемента по его ID - используется при десериализации
    /// </summary>
    [Serializable]
    public class DF_id_classname
    {
        public string id;
        public string ClassName;
        /// <summary>
        /// Stores both arguments as given, with no checks, so null values are kept.
        /// </summary>
        public DF_id_classname(string inID, string inClassName) { id = inID; ClassName = inClassName; }
    }

    /// <summary>
    /// Рабочее место
    /// </summary>
    public class dfWPlace : dfItem
    {
        public Form MainForm;
        public virtual bool Closing { get; set; }
        /// <summary>
        /// Created with each instance, but it is a public field and can be reassigned.
        /// </summary>
        public dfItemForms Forms = new dfItemForms();
        public virtual dfItem SelectedItem { get; set; }
        public virtual dfItemForm SelectedForm { get; set; }
        public virtual void FormAdd(dfItemForm inForm) { }
        public virtual void FormShow(dfItemForm inForm) { }
        public virtual void FormRemove(dfItemForm inForm) { }
        /// <summary>
        /// The base version runs nothing and ignores its arguments.
        /// </summary>
        public virtual Object Invoke(Delegate method, object[] args) { return null; }
        public virtual void OnItemItit(dfItem inItem) { }
        public virtual void OnItemDeleted(dfItem inItem) { }
        public virtual void OnFormChanged(dfItemForm inForm) { }
        public virtual void LoadStartPageFromBytes(byte[] inBytes) { }
        public PrintDialog WPPrintDialog;
    }

    /// <summary>
    /// A parameterless callback that returns a true or false flag.
    /// </summary>
    public delegate bool dfFlagFunc();

    public enum dfItemDefaultAction { DefActNone, DefActOpen, DefActInfo, DefActEdit }

    public enum dfItemType { itFolder, itItem }

}
