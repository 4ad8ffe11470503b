using System;
using System.Xml.Serialization;

namespace BraveRel.Controls
{
	// *WARNING*  This class must be in sync with the AESpaceTime XSD
	[XmlRoot(ElementName="CornerObjectSettings", IsNullable = false)]
	public class CornerObjectSettings
	{
		#region private components
		// container members
		private CornerPosition m_cornerPosition;
		/// <summary>
		/// This is stored as an enum whose numeric value is persisted, so the member order below is
		/// part of the saved format.
		/// </summary>
		private CornerContent m_cornerContent;

		/// <summary>
		/// Guid.Empty means "not chosen yet". SetContentMode then substitutes the first available
		/// clock or countdown.
		/// </summary>
		private Guid m_guidClockSettingsID = Guid.Empty;
		private Guid m_guidCountdownClockSettingsID = Guid.Empty;
		private Guid m_guidClockSettingsIDRight = Guid.Empty;
		/// <summary>
		/// 250 is the default size, matching the "Default size (250)" menu item. The slider keeps
		/// it within 100 to 500.
		/// </summary>
		private int m_nObjectSize = 250;
		#endregion
		#region public enum CornerContent
		/// <summary>
		/// This enum defines the possible uses for a corner display
		/// </summary>
		public enum CornerContent
		{
			Blank,
			Clock,
			CountdownClock,
			CurrentConditions,
			Moon,
			Globe,
			Text,
			TimeDifference

			// !!!**** WARNING *** !!!
			// Rearranging these settings will wreak havoc
			// with any existing user data created before
			// the rearrangement!
			//
			// An option to rearrange this might be to add
			// an incrementing version number
			// to the AESpaceTimeData class, and do a change on read.
		};
		#endregion
		#region public enum CornerPosition
		public enum CornerPosition
		{
			ULCorner,
			URCorner,
			LLCorner,
			LRCorner
		};
		#endregion
		#region Constructors
		/// <summary>
		/// A parameterless constructor is required for XmlSerializer. Content defaults to Blank and
		/// position to ULCorner.
		/// </summary>
		public CornerObjectSettings() { }	// default constructor
		//--
		public CornerObjectSettings(CornerPosition cp)
		{
			this.ThisCornerPosition = cp;
		}
		//--
		public CornerObjectSettings(CornerPosition cp, CornerContent cc)
		{
			this.ThisCornerPosition = cp;
			this.ThisCornerContent = cc;
		}
		#endregion
		public CornerPosition ThisCornerPosition
		{
			get { return m_cornerPosition; }
			set { m_cornerPosition = value; }
		}
		public CornerContent ThisCornerContent
		{
			get { return m_cornerContent; }
			set { m_cornerContent = value; }
		}
		/// <summary>
		/// This is the ID of the clock providing data for this thread
		/// </summary>
		public Guid ClockSettingsID
		{
			get { return m_guidClockSettingsID; }
			set { m_guidClockSettingsID = value; }
		}
		public Guid CountdownClockSettingsID
		{
			get { return m_guidCountdownClockSettingsID; }
			set { m_guidCountdownClockSettingsID = value; }
		}
		public Guid ClockSettingsIDRight
		{	// This is not an ID for the left of a two clock thread, it
			// 'right' is used with relation to the status of other packages
			get { return m_guidClockSettingsIDRight; }
			set { m_guidClockSettingsIDRight = value; }
		}
		/// <summary>
		/// Get or sets size of the corner object.
		/// </summary>
		public int ObjectSize
		{
			get { return m_nObjectSize; }
			set { m_nObjectSize = value; }
		}
	}
}
