/*
 * Stores user-scoped settings in an XML file at the per-user configuration path and reads them
 * back for the settings framework. The constructor loads that file into m_doc. GetPropertyValues
 * then answers each read from m_doc by XPath, without going back to disk. SetPropertyValues builds
 * the whole file again as text from the values it is given, parses that text into m_doc and saves
 * it, so later reads see what was written. Every property must carry exactly one of the user or
 * application scope attributes, or the scope checks throw; application-scoped values are neither
 * written nor looked up here.
 */
using System;

namespace BraveRel.Tools
{
    internal class AESettingsProvider : System.Configuration.SettingsProvider, System.Configuration.IApplicationSettingsProvider
    {
	    /// <summary>
	    /// Reads query this document, not the file; after a failed write it may be empty or hold
	    /// content that never reached disk.
	    /// </summary>
	    private System.Xml.XmlDocument m_doc = null;
	    private string m_strSettingsPath = "";

        public AESettingsProvider()
        {
            m_doc = new System.Xml.XmlDocument();
            // A missing or malformed file is silently ignored, leaving an empty document, so every
            // read finds no stored value until a save succeeds.
            try
            {
                this.SetSettingsPath();
                m_doc.Load(m_strSettingsPath);
            }
            catch
            {
            }
        }

	    private void SetSettingsPath()
        {
            // The per-user configuration file, the one App copies older settings into and
            // deletes on /reset.
            m_strSettingsPath = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            // Creates the folder that Settings.GetPath names for this file path, so the later Save
            // does not fail on a missing directory.
            System.IO.Directory.CreateDirectory(BraveRel.Properties.Settings.GetPath(m_strSettingsPath));
        }

	    public override string ApplicationName
        {
    	    get {
    		    // This is the file name of the assembly's first module, extension included.
    		    return System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].Name;
    	    }
    	    // Assignments are discarded, so the name always comes from the assembly.
    	    set {
    	    }
        }

	    public override void Initialize(string name, System.Collections.Specialized.NameValueCollection col)
        {
    	    // The name passed in is ignored and the application name is used instead.
    	    base.Initialize(this.ApplicationName, col);
        }

        public override void SetPropertyValues(System.Configuration.SettingsContext context, System.Configuration.SettingsPropertyValueCollection collection)
        {
	        this.SetSettingsPath();
            // The file is rebuilt from nothing on each save, so any element not produced by this
            // loop is dropped from disk.
            string section = "<configuration>\n\t<userSettings>\n\t\t<BraveRel.Properties.Settings>";

	        foreach (System.Configuration.SettingsPropertyValue propvalue in collection)
	        {
		        System.Diagnostics.Trace.WriteLine(propvalue.Name);
		        if (!IsApplicationScoped(propvalue.Property))
		        {
			        section += "\n\t\t\t<setting name=\"" + propvalue.Name + "\" serializeAs=\"" + propvalue.Property.SerializeAs + "\">";
			        string value = "";
			        // When no serialized form exists, the current value from Settings.Default is
			        // written as its ToString text.
			        if (propvalue.SerializedValue != null)
			        {
                        value = propvalue.SerializedValue.ToString();
			        }
			        else
			        {
				        value = BraveRel.Properties.Settings.Default[propvalue.Name].ToString();
			        }
			        // An XML-serialized value carries a declaration, which may not stand inside an
			        // element; stripping both common encodings lets the fragment nest under value.
			        value = value.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", "");
			        value = value.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "");
			        // A plain string setting is escaped, so one holding & or < still loads.
			        if (propvalue.Property.SerializeAs == System.Configuration.SettingsSerializeAs.String)
			        {
				        value = System.Security.SecurityElement.Escape(value);
			        }
			        // Values not serialized as String go in unescaped, so their markup becomes
			        // child elements that GetPropertyValue returns through InnerXml.
			        section += "\n\t\t\t\t<value>" + value + "</value>";
			        section += "\n\t\t\t</setting>";
		        }
	        }
	        section += "\n\t\t</BraveRel.Properties.Settings>\n\t</userSettings>\n</configuration>";

	        m_doc = new System.Xml.XmlDocument();
            // A scope error is not caught here, because IsApplicationScoped runs earlier in the
            // loop, outside this block.
            try
            {
                // An error is only traced, and the file on disk stays as it was.
                m_doc.LoadXml(section);
                m_doc.Save(m_strSettingsPath);
            }
            catch(Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }

        public override System.Configuration.SettingsPropertyValueCollection GetPropertyValues(System.Configuration.SettingsContext context, System.Configuration.SettingsPropertyCollection collection)
        {
	        System.Configuration.SettingsPropertyValueCollection retcol = new System.Configuration.SettingsPropertyValueCollection();

            string strVersion = GetCurrentVersionNumber();

            foreach (System.Configuration.SettingsProperty prop in collection)
	        {
		        // One value is added per requested property, even when the file has none for it.
		        retcol.Add(GetPropertyValue(prop, strVersion));
	        }
	        return retcol;
        }

        private System.Configuration.SettingsPropertyValue GetPropertyValue(System.Configuration.SettingsProperty prop, string version)
        {
	        System.Configuration.SettingsPropertyValue propval = new System.Configuration.SettingsPropertyValue(prop);

	        if (this.IsUserScoped(prop))
	        {
                // The name is placed inside the XPath quotes as it stands; when no node matches,
                // SerializedValue stays unset.
                System.Xml.XmlNode xn = m_doc.SelectSingleNode("//configuration/userSettings/BraveRel.Properties.Settings/setting[@name = '" + prop.Name + "']/value");
		        if (xn != null)
		        {
			        // InnerXml keeps nested markup, so values written as XML (and string values an
			        // older file holds unescaped) come back as the same fragment that was saved; an
			        // escaped string comes back as its text.
			        propval.SerializedValue = xn.SelectSingleNode("*") == null ? xn.InnerText : xn.InnerXml;
		        }
	        }
	        // Values that were just loaded are marked unchanged, so they are not reported as
	        // edits.
	        propval.IsDirty = false;
	        return propval;
        }

        private bool IsApplicationScoped(System.Configuration.SettingsProperty prop)
        {
	        return this.HasSettingScope(prop, typeof(System.Configuration.ApplicationScopedSettingAttribute));
        }

        private bool IsUserScoped(System.Configuration.SettingsProperty prop)
        {
	        return this.HasSettingScope(prop, typeof(System.Configuration.UserScopedSettingAttribute));
        }

        private bool HasSettingScope(System.Configuration.SettingsProperty prop, System.Type attributeType)
        {
	        // Both attributes are looked up whatever scope is asked about, so a property carrying
	        // both fails every check, not only one.
	        bool bAppScoped = prop.Attributes[typeof(System.Configuration.ApplicationScopedSettingAttribute)] != null;
	        bool bUserScoped = prop.Attributes[typeof(System.Configuration.UserScopedSettingAttribute)] != null;
	        if (bUserScoped && bAppScoped)
	        {
		        throw new System.Exception("Can't mark a setting as User and Application-scoped: " + prop.Name);
	        }
	        if (bUserScoped || bAppScoped)
	        {
		        if (attributeType == typeof(System.Configuration.ApplicationScopedSettingAttribute))
		        {
			        return bAppScoped;
		        }
		        if (attributeType == typeof(System.Configuration.UserScopedSettingAttribute))
		        {
			        return bUserScoped;
		        }
		        // Any attribute type other than the two scope types gets false.
		        return false;
	        }
	        // Because every read and write checks scope, one unmarked property aborts the whole
	        // load or save.
	        throw new System.Exception("Must mark a setting as User or Application-scoped: " + prop.Name);
        }

        private string GetPreviousVersionNumber()
        {
            new System.Version(this.GetCurrentVersionNumber());
	        System.Version version2 = null;
	        if (version2 != null)
	        {
		        return version2.ToString();
	        }
	        return null;
        }

        private string GetCurrentVersionNumber()
        {
	        System.Reflection.AssemblyName name = System.Reflection.Assembly.GetExecutingAssembly().GetName();
	        return name.Version.Major + "." + name.Version.Minor;
        }

        public System.Configuration.SettingsPropertyValue GetPreviousVersion(System.Configuration.SettingsContext context, System.Configuration.SettingsProperty prop)
        {
            string strVersion = GetPreviousVersionNumber();
            // For an application-scoped property, or when no earlier version number is available,
            // the result is a value whose PropertyValue is null.
            if (this.IsApplicationScoped(prop) || string.IsNullOrEmpty(strVersion))
            {
                return new System.Configuration.SettingsPropertyValue(prop) { PropertyValue = null };
            }
            return GetPropertyValue(prop, strVersion);
        }

        public void Reset(System.Configuration.SettingsContext context)
        {
        }

        public void Upgrade(System.Configuration.SettingsContext context, System.Configuration.SettingsPropertyCollection properties)
        {
	        string strVersion = GetPreviousVersionNumber();
	        // With no earlier version number, Upgrade returns without touching any settings.
	        if (string.IsNullOrEmpty(strVersion))
	        {
		        return;
	        }
	        this.Reset(context);
        }
    }
}
