using System;
using System.Collections;
using System.Xml;

namespace BraveRel.SpaceTime
{
	/// <summary>
	/// Encapsulates a list of Time Servers.
	/// </summary>
public class TimeServerList : Hashtable
{
    #region constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public TimeServerList()
    {
        // Empty
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="strFilePath">The path to the file containing the definitions.</param>
    public TimeServerList(string strFilePath)
    {
        // Status starts as "OK" and is replaced by the exception message if loading fails, so this
        // constructor never throws; callers must check Status.
        m_strStatus = "OK";

        try
        {
            XmlDocument docDefinition = new XmlDocument();
            docDefinition.Load(strFilePath);

            // A duplicate HostName makes Hashtable.Add throw, which ends up here and leaves only
            // the servers added before it.
            XmlNodeList nodelistTimeServers = docDefinition.SelectNodes("//TimeServer");
            LoadTimeServers(nodelistTimeServers);
        }
        catch (Exception e)
        {
            m_strStatus = e.Message;
        }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="nodeTimeServers">A node containing TimeServer nodes.</param>
    public TimeServerList(XmlNode nodeTimeServers)
    {
        m_strStatus = "OK";

        try
        {
            // "//" searches the whole owning document, not only below nodeTimeServers, so
            // TimeServer elements anywhere in that document are loaded.
            XmlNodeList nodelistTimeServers = nodeTimeServers.SelectNodes("//TimeServer");
            LoadTimeServers(nodelistTimeServers);
        }
        catch (Exception e)
        {
            m_strStatus = e.Message;
        }
    }

    #endregion

    #region members

    /// <summary>
    /// Path to file containing the time server definitions.
    /// </summary>
    /// <returns>Path to the file.  Can be relative or absolute.</returns>
    public string FilePath
    {
        get { return m_strFilePath; }
        set { m_strFilePath = value; }
    }
    private string m_strFilePath = "";

    /// <summary>
    /// Status, "OK" or error message.
    /// </summary>
    public string Status { get { return m_strStatus; } }
    private string m_strStatus = "NULL";

    #endregion

    #region methods

    /// <summary>
    /// Loads the contained list with time servers from a list of XmlNodes.
    /// </summary>
    /// <param name="nodelistTimeServers">The list of time server nodes.</param>
    private void LoadTimeServers(XmlNodeList nodelistTimeServers)
    {
        TimeServer timeserver; 

        // Loading stops at the first invalid entry: servers already added stay in the table, and
        // Status becomes "Error" without naming the entry.
        foreach (XmlNode node in nodelistTimeServers)
        {
            timeserver = new TimeServer(node);
            if (timeserver.Status == "OK")
            {
                this.Add(timeserver.HostName, timeserver);
            }
            else
            {
                m_strStatus = "Error";
                break;
            }
        }
    }

    public TimeServer GetTimeServer(string strHostName)
    {
        // An unknown host name gives null, not an exception.
        if (!ContainsKey(strHostName)) return null;
        return (TimeServer) this[strHostName];
    }
    #endregion
}
}
