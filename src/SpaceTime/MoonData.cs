/*
 * Holds one set of moon and sun values as plain read-write properties over private fields. It does
 * no calculation itself, so whatever fills it decides the units and meaning. A new instance starts
 * with every number at zero and Set false, and nothing in this class changes Set afterwards.
 */
namespace BraveRel.SpaceTime
{
	/// <summary>
	/// MoonData is a data class containing the basic calculated moon data.
	/// </summary>
	public class MoonData
	{
		/// <summary>
		/// Zero is the only starting value, so a zero read back does not by itself show whether a
		/// value was ever assigned.
		/// </summary>
		public MoonData()
		{
			fJulianDate = 0.0;
			fMoonPhase = 0.0;
			fMoonAge = 0.0;
			fMoonDist = 0.0;
			fMoonAngDia = 0.0;
			fSunDist = 0.0;
			fSunAngDia = 0.0;
			fLastNewMoon = 0.0;
			fFirstQuarter = 0.0;
			fFullMoon = 0.0;
			fLastQuarter = 0.0;
			fNextNewMoon = 0.0;
			fPhase = 0.0;
			bSet = false;								
		}

		public double JulianDate
		{
			get { return fJulianDate;}
			set { fJulianDate = value;}
		}

		public double MoonPhase
		{
			get { return fMoonPhase;}
			set { 	fMoonPhase = value;}
		}

		public double MoonAge
		{
			get { return fMoonAge;}
			set { fMoonAge = value	;}
		}

		public double MoonDist
		{
			get { return fMoonDist;}
			set { fMoonDist = value	;}
		}

		public double MoonAngDia
		{
			get { return fMoonAngDia;}
			set { fMoonAngDia = value	;}
		}

		public double SunDist
		{
			get { return fSunDist;}
			set { fSunDist = value;}
		}

		public double SunAngDia
		{
			get { return fSunAngDia;}
			set { fSunAngDia = value	;}
		}

		public double LastNewMoon
		{
			get { return fLastNewMoon;}
			set { fLastNewMoon = value	;}
		}

		public double FirstQuarter
		{
			get { return fFirstQuarter;}
			set { fFirstQuarter = value	;}
		}

		public double FullMoon
		{
			get { return fFullMoon;}
			set { fFullMoon = value	;}
		}

		public double LastQuarter
		{
			get { return fLastQuarter;}
			set { fLastQuarter = value;}
		}

		public double NextNewMoon
		{
			get { return fNextNewMoon;}
			set { fNextNewMoon = value;}
		}

		public double Phase
		{
			get { return fPhase;}
			set { fPhase = value;}
		}
			
		/// <summary>
		/// Set is stored apart from the numeric fields, and assigning those fields does not change
		/// it.
		/// </summary>
		public bool Set
		{
			get { return bSet;}
			set { bSet = value;}
		}

		/// <summary>
		/// The setters store any double, including negative values or NaN, with no range check.
		/// </summary>
		private double fJulianDate;
		private double fMoonPhase;
		private double fMoonAge;
		private double fMoonDist;
		private double fMoonAngDia;
		private double fSunDist;
		private double fSunAngDia;
		private double fLastNewMoon;
		private double fFirstQuarter;
		private double fFullMoon;
		private double fLastQuarter;
		private double fNextNewMoon;
		private double fPhase;
		private bool bSet;
	}
}
