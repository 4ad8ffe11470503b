using System.Windows.Controls;

namespace BraveRel.Controls
{
    /// <summary>
    /// Tags our menu items.  When we click on a context menu item fall back
    /// to this object to display information based on the menu item
    /// </summary>
    public class MenuTagInfo
    {
        /// <summary>
        /// Both fields stay null until set, so the parameterless constructor yields a tag with no
        /// name and no reference.
        /// </summary>
        string  m_strName;
        object  m_obj;

        /// <summary>
        /// Name in the menu.  
        /// </summary>
        public string Name
        { get { return m_strName; } set { m_strName = value; } }
        /// <summary>
        /// External reference.  useful for calling back to some other external codebase
        /// to process information based on what the menu item is.
        /// </summary>
        public object ObjectReference
        { get { return m_obj; } set { m_obj = value; } }

        /// <summary>
        /// Parameterless constructor keeps the tag usable from XAML or object initializers, which
        /// set the properties afterwards.
        /// </summary>
        public MenuTagInfo()
        { }

        /// <summary>
        /// Contructor to make sure we fill name and object properly
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="objReference"></param>
        public MenuTagInfo(string strName, object objReference)
        { m_strName = strName; m_obj = objReference; }
    }
}
