/*
 * A WPF dialog that keeps a latitude and a longitude in two linked forms: decimal-degree text
 * boxes, and degree/minute/second boxes with hemisphere radio buttons. Setting the Latitude or
 * Longitude property fills both forms. Editing either form recomputes the stored double and
 * rewrites the other form. Each programmatic write to a box or radio button happens while
 * m_bUpdating is true, so the change handlers it fires return early instead of feeding back.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BraveRel
{
    /// <summary>
    /// Interaction logic for Geocoordinates.xaml
    /// </summary>
    public partial class Geocoordinates : Window
    {
        /// <summary>
        /// While true, the handlers skip recomputing. Without it, a rewritten box would be parsed
        /// back and replace the stored value with its rounded display form.
        /// </summary>
        bool m_bUpdating = false;
        /// <summary>
        /// Signed decimal degrees, negative for south. Both sets of boxes are derived from this
        /// value.
        /// </summary>
        double m_fLat = 0.0;
        double m_fLon = 0.0;

        public double Latitude
        {
            set
            {
                // The four-decimal text uses the invariant culture, so GetSafeDoubleValue can
                // parse it back.
                m_fLat = value; m_bUpdating = true; txtDecimalLatitude.Text = m_fLat.ToString("f4", System.Globalization.CultureInfo.InvariantCulture); FillDMSLatitude(); m_bUpdating = false;
            }
            get { return m_fLat; }
        }

        public double Longitude
        {
            set { m_fLon = value; m_bUpdating = true; txtDecimalLongitude.Text = m_fLon.ToString("f4", System.Globalization.CultureInfo.InvariantCulture); FillDMSLongitude(); m_bUpdating = false; }
            get { return m_fLon; }
        }

        public Geocoordinates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult closes a dialog shown with ShowDialog and makes that call return
        /// true. The caller then reads Latitude and Longitude.
        /// </summary>
        private void OnClickOK(object sender, RoutedEventArgs args)
        {
            this.DialogResult = true;
        }


        private void OnDecimalLatitudeChanged(object sender, RoutedEventArgs args)
        {
            if (!m_bUpdating)
            {
                // Unparseable text, such as a lone "-" while typing, sets the latitude to 0 rather
                // than raising an error.
                m_fLat = GetSafeDoubleValue(txtDecimalLatitude.Text);
                m_bUpdating = true;
                FillDMSLatitude();
                m_bUpdating = false;
            }
        }

        private void OnDecimalLongitudeChanged(object sender, RoutedEventArgs args)
        {
            if (!m_bUpdating)
            {
                m_fLon = GetSafeDoubleValue(txtDecimalLongitude.Text);
                m_bUpdating = true;
                FillDMSLongitude();
                m_bUpdating = false;
            }
        }
        private void ComputeDMSLatitude(object sender, RoutedEventArgs args)
        {
            if (!m_bUpdating)
            {
                // The DMS boxes carry no sign, so the hemisphere comes only from the S button. For
                // example, 10, 30, 36 with S checked gives -(10 + 0.5 + 0.01) = -10.51.
                m_fLat = ComputeLatitude(GetSafeDoubleValue(txtLatitudeD.Text), GetSafeDoubleValue(txtLatitudeM.Text), GetSafeDoubleValue(txtLatitudeS.Text), (bool)rbS.IsChecked);
                m_bUpdating = true;
                txtDecimalLatitude.Text = m_fLat.ToString("f4");
                m_bUpdating = false;
            }
        }

        private void ComputeDMSLongitude(object sender, RoutedEventArgs args)
        {
            if (!m_bUpdating)
            {
                // As for latitude, W checked makes the summed degrees negative.
                m_fLon = ComputeLongitude(GetSafeDoubleValue(txtLongitudeD.Text), GetSafeDoubleValue(txtLongitudeM.Text), GetSafeDoubleValue(txtLongitudeS.Text), (bool)rbW.IsChecked);
                m_bUpdating = true;
                txtDecimalLongitude.Text = m_fLon.ToString("f4");
                m_bUpdating = false;
            }
        }

        private double GetSafeDoubleValue(string strVal)
        {
            double fVal = 0.0;
            // Commas become dots, so "12,5" and "12.5" both parse as 12.5 under the invariant
            // format.
            strVal = strVal.Replace(',', '.');
            // Any parse failure, including empty text, falls through the empty catch and returns
            // 0.0.
            try
            {
                fVal = double.Parse(strVal, System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            catch
            {
            }
            return fVal;
        }

        /// <summary>
        /// Minutes and seconds are added before the sign is applied, so the sign covers the whole
        /// value. For example, 48, 51, 24 gives 48 + 0.85 + 0.00667 ≈ 48.8567.
        /// </summary>
        private double ComputeLatitude(double fDegrees, double fMinutes, double fSeconds, bool bSouth)
        {
            double fLat = fDegrees;
            fLat += fMinutes / 60.0;
            fLat += fSeconds / 3600.0;
            if (bSouth) fLat *= -1.0;
            return fLat;
        }

        private double ComputeLongitude(double fDegrees, double fMinutes, double fSeconds, bool bWest)
        {
            double fLon = fDegrees;
            fLon += fMinutes / 60.0;
            fLon += fSeconds / 3600.0;
            if (bWest) fLon *= -1.0;
            return fLon;
        }

        /// <summary>
        /// The value is rounded to whole seconds and then split, and the sign is shown only
        /// through N/S. Example: -10.51 gives -10, then -30, then -36, which display as 10°30'36"
        /// with S checked.
        /// </summary>
        private void FillDMSLatitude()
        {
            int iLatDeg = 0;
            int iLatMin = 0;
            int iLatSec = 0;
            if (m_fLat == 0) iLatDeg = iLatMin = iLatSec = 0;
            else
            {
                // Rounding to whole seconds before splitting lets 10.99999 (39599.964 s) carry up
                // to 39600, which shows as 11°0'0" rather than 60 seconds.
                iLatSec = (int)Math.Round(m_fLat * 3600);
                iLatDeg = iLatSec / 3600;
                iLatMin = iLatSec / 60 % 60;
                iLatSec = iLatSec % 60;
            }
            // Integer division keeps each part's sign equal to the sign of m_fLat, so Abs only
            // strips that sign.
            iLatDeg = Math.Abs(iLatDeg);
            iLatMin = Math.Abs(iLatMin);
            iLatSec = Math.Abs(iLatSec);
            m_bUpdating = true;
            txtLatitudeD.Text = iLatDeg.ToString();
            txtLatitudeM.Text = iLatMin.ToString();
            txtLatitudeS.Text = iLatSec.ToString();
            // Zero counts as north.
            if (m_fLat < 0)
            {
                rbN.IsChecked = false;
                rbS.IsChecked = true;
            }
            else
            {
                rbN.IsChecked = true;
                rbS.IsChecked = false;
            }
            m_bUpdating = false;
        }

        private void FillDMSLongitude()
        {
            int iLonDeg = 0;
            int iLonMin = 0;
            int iLonSec = 0;
            if (m_fLon == 0) iLonDeg = iLonMin = iLonSec = 0;
            else
            {
                // Example: -73.9857 × 3600 = -266348.52 rounds to -266349. That gives -73 degrees,
                // -59 minutes and -9 seconds, which display as 73°59'9" with W checked.
                iLonSec = (int)Math.Round(m_fLon * 3600);
                iLonDeg = iLonSec / 3600;
                iLonMin = iLonSec / 60 % 60;
                iLonSec = iLonSec % 60;
            }
            iLonDeg = Math.Abs(iLonDeg);
            iLonMin = Math.Abs(iLonMin);
            iLonSec = Math.Abs(iLonSec);
            m_bUpdating = true;
            txtLongitudeD.Text = iLonDeg.ToString();
            txtLongitudeM.Text = iLonMin.ToString();
            txtLongitudeS.Text = iLonSec.ToString();
            // Zero and positive values select E.
            if (m_fLon < 0)
            {
                rbE.IsChecked = false;
                rbW.IsChecked = true;
            }
            else
            {
                rbE.IsChecked = true;
                rbW.IsChecked = false;
            }
            m_bUpdating = false;
        }

    }
}
