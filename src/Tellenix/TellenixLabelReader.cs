/*
 * Holds the state for reading a label file: its path, the label categories to use, lists of clock
 * settings and error strings, and a file-error flag. The properties return the lists themselves
 * rather than copies, so callers share them and can change them.
 */
using System.Collections;

namespace BraveRel.Tellenix
{
    #region TellenixLabelReader
    public class TellenixLabelReader
    {
        private static int m_nNumParts = 5;
        /// <summary>
        /// Protected, so derived classes can fill this list; the ClockSettings property returns
        /// this same list.
        /// </summary>
        protected ArrayList m_alClockSettings = new ArrayList();
        /// <summary>
        /// Null unless the two-argument constructor or the LabelCategories setter supplies a list,
        /// which is stored by reference.
        /// </summary>
        protected ArrayList m_alLabelCategories = null;
        private ArrayList m_alErrors = new ArrayList();
        private bool m_bFileError = false;
        private string m_strLabelFilePath = "";

        #region Public Properties
        public ArrayList ErrorStrings
        {
            get
            {
                return m_alErrors;
            }
        }
        public string LabelFilePath
        {
            get
            {
                return m_strLabelFilePath;
            }
            set
            {
                m_strLabelFilePath = value;
            }
        }
        public bool FileError
        {
            get
            {
                return m_bFileError;
            }
        }
        public ArrayList ClockSettings
        {
            get
            {
                return m_alClockSettings;
            }
        }
        public ArrayList LabelCategories
        {
            get
            {
                return m_alLabelCategories;
            }
            set
            {
                m_alLabelCategories = value;
            }
        }
        #endregion

        #region Contructors

        public TellenixLabelReader()
        {
            m_alErrors.Clear();
        }
        public TellenixLabelReader(string strLabelFilePath, ArrayList alCategories)
        {
            m_strLabelFilePath = strLabelFilePath;
            m_alLabelCategories = alCategories;
            m_alErrors.Clear();
        }

        #endregion


    }
    #endregion

}
