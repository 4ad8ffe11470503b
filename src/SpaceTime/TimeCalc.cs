/*
 * Encrypts and decrypts a pipe-delimited record of key:value fields with Rijndael, moving it
 * between the typed properties and a Base64 text form. NutationConstant builds the plain record
 * from the properties when none is set, then encrypts it under the given key or a new one with a
 * fresh IV, and by default splices the IV into the output. Kepler reverses this and parses the
 * fields back into the properties. The string constructors feed these two methods, and the
 * two-argument one first strips framing and pulls out an embedded IV with ExtractIV. Both methods
 * report through Status and set TimeCalcType to Invalid on failure.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;

namespace BraveRel.SpaceTime
{
    public class TimeCalc
	{
		private TimeCalcSubType m_LicenseSubType;

        public string Application
        {
            get { return m_strApplication; }
            set { m_strApplication = value; }
        }

        public int Version
        {
            get { return m_nVersion; }
            set { m_nVersion = value; }
        }

        public int MinorVersion
        {
            get { return m_nMinorVersion; }
            set { m_nMinorVersion = value; }
        }

        public TimeCalcType TimeCalcType
        {
            get { return m_LicenseType; }
            set { m_LicenseType = value;  }
        }

        public TimeCalcSubType TimeCalcSubType
        {
            get { return m_LicenseSubType; }
            set { m_LicenseSubType = value; }
        }
		
        public DateTime EB
        {
            get { return m_dtEvalBegins; }
            set { m_dtEvalBegins = value; }
        }

        public int ED
        {
            get { return m_nEvalDays; }
            set { m_nEvalDays = value; }
        }

        /// <summary>
        /// Whole days left until the EE date, counted from now and truncated toward zero by
        /// TimeSpan.Days. It is 0 while either date still has year 1900. An expiry 10.7 days ahead
        /// gives 10, and a past expiry gives a negative count.
        /// </summary>
        public int EDR
        {
            get 
			{ 
				if (m_dtEvalBegins.Year != 1900 && m_dtEvalExpire.Year != 1900)
					return (m_dtEvalExpire - DateTime.Now).Days; 
				else
					return 0;
            }
        }

        public DateTime EE
        {
            get { return m_dtEvalExpire; }
            set { m_dtEvalExpire= value; }
        }

        public string Binding
        {
            get { return m_strBinding; }
            set { m_strBinding = value;  }
        }

        public string Data
        {
            // Returns the stored text with each '^' turned into ':'. The stored form keeps '^', so
            // the ':' split in ParseDecryptedString still finds exactly two parts for the D field.
            get { return m_strData.Replace("^", ":"); }
            set { m_strData = value;  }
        }

        public string EL
        {
            get { return m_strEncryptedString; }
            set { m_strEncryptedString = value;  }
        }

        /// <summary>
        /// Plain record text. If it is set before NutationConstant, it is encrypted as is instead
        /// of being built from the properties.
        /// </summary>
        public string DL
        {
            get { return m_strDecryptedString; }
            set { m_strDecryptedString = value;  }
        }

        public string K
        {
            get { return m_strKey; }
            set { m_strKey = value;  }
        }

        public string vi
        {
            get { return m_strIV; }
            set { m_strIV = value;  }
        }

        public string Status
        {
            get { return m_strStatus; }
        }

        public bool evi
        {
            // When true, NutationConstant splices the IV into the Base64 output held in EL.
            get { return m_bEmbedIV; }
            set { m_bEmbedIV = value; }
        }

        string m_strApplication = "";
        int m_nVersion = -1;
        int m_nMinorVersion = -1;
        TimeCalcType m_LicenseType = TimeCalcType.Eval;
        /// <summary>
        /// A year of 1900 marks a date as unset throughout the class. BuildDecryptedString leaves
        /// such dates out of the record, and EDR returns 0 for them.
        /// </summary>
        DateTime m_dtEvalBegins = DateTime.Parse("1/1/1900", CultureInfo.InvariantCulture);
        int m_nEvalDays = 30;
        DateTime m_dtEvalExpire = DateTime.Parse("1/1/1900", CultureInfo.InvariantCulture);
        string m_strBinding = "";
        string m_strData = "";
        string m_strEncryptedString = "";
        string m_strDecryptedString = "";
        string m_strKey = "";
        string m_strIV = "";
        bool m_bEmbedIV = true;
        /// <summary>
        /// Stays "NULL" until NutationConstant or Kepler runs; after that it is "OK", "Error" or an
        /// exception message.
        /// </summary>
        string m_strStatus = "NULL";

        public TimeCalc()
        {
        }

        public TimeCalc(string strData)
        {
            // Treats the argument as an already built plain record and encrypts it at once,
            // generating a key because none is set.
            m_strDecryptedString = strData;
            NutationConstant();
        }

        public TimeCalc(string strTimeCalc, string strM, string strEcc)
        {
            // For ciphertext whose IV is supplied separately. It decrypts without ExtractIV, so
            // the text must not carry an embedded IV.
            m_strEncryptedString = strTimeCalc;
            m_strKey = strM;
            m_strIV = strEcc;
            Kepler();
        }

        public TimeCalc(string strTimeCalc, string strM)
        {
            // An empty argument leaves everything at its default, including Status "NULL".
            // Otherwise the text is reduced to bare Base64 by dropping whitespace, line breaks and
            // the key marker lines. ExtractIV must run before Kepler so the IV is in place for
            // decryption.
            if (strTimeCalc.Length > 0)
            {
                m_strEncryptedString = strTimeCalc;
                m_strEncryptedString = m_strEncryptedString.Trim();
                m_strEncryptedString = m_strEncryptedString.Replace("\r", "");
                m_strEncryptedString = m_strEncryptedString.Replace("\n", "");
                m_strEncryptedString = m_strEncryptedString.Replace("---BEGIN KEY---", "");
                m_strEncryptedString = m_strEncryptedString.Replace("---END KEY---", "");
                m_strEncryptedString = m_strEncryptedString.Replace(" ", "");
                m_strKey = strM;
                ExtractIV();
                Kepler();
            }
        }

        private void ExtractIV()
        {
            // Reads two layouts. A leading '=' with at least 30 characters means a 22-character
            // IV, with its "==" padding dropped, sits after the first 7 ciphertext characters. For
            // "=" + c0..c6 + 22 IV characters + rest, the IV becomes those 22 characters plus
            // "==", and the ciphertext becomes c0..c6 followed by rest.
            string strTemp = m_strEncryptedString;
            if (strTemp[0] == '=' && strTemp.Length >= 30)
            {
                strTemp = m_strEncryptedString.Substring(1, m_strEncryptedString.Length - 1);
                m_strIV = strTemp.Substring(7, 22);
                m_strIV += "==";
                m_strEncryptedString = strTemp.Substring(0, 7);
                m_strEncryptedString += strTemp.Substring(29, strTemp.Length - 29);
            }
            else
            {
                // Otherwise the text before the first '=' is read as the IV length. The IV is
                // taken from offset 7 of the text that starts at that '=', and the ciphertext is
                // the first 7 characters of that text joined to what follows the IV. A non-numeric
                // prefix clears both IV and key, so Kepler then reports "Error".
                string[] strSplit = m_strEncryptedString.Split((Char)'=');
                if (strSplit.Length > 0)
                {
                    int iTemp = 0;
                    try
                    {
                        iTemp = int.Parse(strSplit[0]);
                        strTemp = m_strEncryptedString.Substring(m_strEncryptedString.IndexOf('='), m_strEncryptedString.Length - m_strEncryptedString.IndexOf('='));
                        m_strIV = strTemp.Substring(7, iTemp);
                        m_strEncryptedString = strTemp.Substring(0, 7);
                        m_strEncryptedString += strTemp.Substring(7 + iTemp, strTemp.Length - (7 + iTemp));
                    }
                    catch
                    {
                        m_strIV = "";
                        m_strKey = "";
                    }
                }
            }
        }

        private void EmbedTheIV()
        {
            // Mirrors the first ExtractIV layout. A 24-character IV ending in "==", the size
            // Base64 gives a 16-byte IV, loses its padding, and the output is marked with a
            // leading '='. Any other IV is written with its length and '=' in front, so a
            // 32-character IV gets the prefix "32=". In both cases the IV goes in after the first
            // 7 ciphertext characters.
            string strTemp = "";
            string strIV = m_strIV;
            if (strIV.LastIndexOf("==") == strIV.Length - 2 && strIV.Length == 24)
            {
                strIV = strIV.Substring(0, strIV.Length - 2);
                strTemp += "=";
            }
            else
            {
                strTemp += strIV.Length.ToString();
                strTemp += "=";
            }
            strTemp += m_strEncryptedString.Substring(0, 7);
            strTemp += strIV;
            strTemp += m_strEncryptedString.Substring(7, m_strEncryptedString.Length - 7);
            m_strEncryptedString = strTemp;
        }

        private void BuildDecryptedString()
        {
            // Called only when the plain record is empty, so appending starts from nothing, and
            // with no application name the record starts with '|'. For application X, version 2
            // and no dates, binding or data, it yields "A:X|V:2|L:" and the type name, then "|L2:"
            // and the subtype name, then "|E:30".
            if (m_strApplication.Length > 0)
                m_strDecryptedString = "A:" + m_strApplication;
            if (m_nVersion != -1)
                m_strDecryptedString += "|V:" + m_nVersion.ToString();
            if (m_nMinorVersion != -1)
                m_strDecryptedString += "|mV:" + m_nMinorVersion;
            m_strDecryptedString += "|L:" + m_LicenseType.ToString();
			m_strDecryptedString += "|L2:" + m_LicenseSubType.ToString();
            if (m_dtEvalBegins.Year != 1900)
                m_strDecryptedString += "|EB:" + m_dtEvalBegins.ToString("d",CultureInfo.InvariantCulture);
            m_strDecryptedString += "|E:" + m_nEvalDays.ToString();
            if (m_dtEvalExpire.Year != 1900)
                m_strDecryptedString += "|ED:" + m_dtEvalExpire.ToString("d", CultureInfo.InvariantCulture);
            if (m_strBinding.Length > 0)
                m_strDecryptedString += "|B:" + m_strBinding;
            if (m_strData.Length > 0)
                m_strDecryptedString += "|D:" + m_strData;
        }

        private void ParseDecryptedString()
        {
            // Fields are split on '|' and then on ':'. A field with no ':' or with more than one
            // is skipped, as are unknown keys. Bad numbers fall back to -1 or 30, and bad dates
            // fall back to now or to year 1900. A bad type name makes Enum.Parse throw, which
            // Kepler turns into Invalid.
            if (m_strDecryptedString.Length > 0)
            {
                foreach (string str in m_strDecryptedString.Split((Char)'|'))
                {
                    string [] strSplit = str.Split((Char)':');
                    if (strSplit.Length == 2)
                    {
                        switch (strSplit[0])
                        {
                            case "A":
                                m_strApplication = strSplit[1];
                                break;
                            case "V":
                                try
                                {
                                    m_nVersion = int.Parse(strSplit[1]);
                                }
                                catch
                                {
                                    m_nVersion = -1;
                                }
                                    break;
                            case "mV":
                                try
                                {
                                    m_nMinorVersion = int.Parse(strSplit[1]);
                                }
                                catch
                                {
                                    m_nMinorVersion = -1;
                                }
                                break;
                            case "L":
                                m_LicenseType = (TimeCalcType) Enum.Parse(typeof (TimeCalcType), strSplit[1]);
                                break;
                            case "L2":
                                m_LicenseSubType = (TimeCalcSubType)Enum.Parse(typeof(TimeCalcSubType), strSplit[1]);
                                break;
                            case "EB":
                                try
                                {
                                    m_dtEvalBegins = DateTime.Parse(strSplit[1], CultureInfo.InvariantCulture);
                                }
                                catch
                                {
                                    m_dtEvalBegins = DateTime.Now;
                                }
                                break;
                            case "E":
                                try
                                {
                                    m_nEvalDays = int.Parse(strSplit[1]);
                                }
                                catch
                                {
                                    m_nEvalDays = 30;
                                }
                                break;
                            case "ED":
                                try
                                {
                                    m_dtEvalExpire = DateTime.Parse(strSplit[1], CultureInfo.InvariantCulture);
                                }
                                catch
                                {
                                    m_dtEvalExpire = DateTime.Parse("1/1/1900", CultureInfo.InvariantCulture);
                                }
                                break;
                            case "B":
                                m_strBinding = strSplit[1];
                                break;
                            case "D":
                                m_strData = strSplit[1];
                                break;
                        }
                    }
                }
                // For the Eval type, missing dates are filled in, including when the record has no
                // L field, since Eval is the default. With no EB or ED field and E:30, begins
                // becomes now and expiry becomes now plus 30 days, so EDR then gives 29 or 30.
                if (m_LicenseType == TimeCalcType.Eval)
                {
                    if (m_dtEvalBegins.Year == 1900)
                        m_dtEvalBegins = DateTime.Now;
                    if (m_dtEvalExpire.Year == 1900)
                        m_dtEvalExpire = m_dtEvalBegins.AddDays(m_nEvalDays);
                }
            }
        }

        public void NutationConstant()
        {
            try
            {
                // An empty record is first built from the properties. K is used as the Base64 key,
                // or a new key is generated and stored back in K. A new IV is generated on every
                // call, so vi changes each time.
                if (m_strDecryptedString.Length == 0)
                    BuildDecryptedString();

                byte[] bToEncrypt;
                ASCIIEncoding encoding = new ASCIIEncoding();
                RijndaelManaged myRijndael = new RijndaelManaged();

                byte[] Key;
                if (m_strKey.Length > 0)
                {
                    Key = Convert.FromBase64String(m_strKey);
                    myRijndael.Key = Key;
                }
                else
                {
                    myRijndael.GenerateKey();
                    Key = myRijndael.Key;
                    m_strKey = Convert.ToBase64String(Key);
                }
                myRijndael.GenerateIV();
                byte[] IV = myRijndael.IV;
                m_strIV = Convert.ToBase64String(IV);

                ICryptoTransform encryptor = myRijndael.CreateEncryptor(Key,IV);

                MemoryStream msEncrypt = new MemoryStream();
                CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);

                // The record is encoded as ASCII, so characters outside that range do not survive
                // the round trip.
                bToEncrypt = encoding.GetBytes(m_strDecryptedString);
                csEncrypt.Write(bToEncrypt, 0, bToEncrypt.Length);
				// FlushFinalBlock writes the padded last block; without it the ciphertext would be
				// cut short.
				csEncrypt.FlushFinalBlock();
				byte[] enc = msEncrypt.ToArray();
                m_strEncryptedString = Convert.ToBase64String(enc);

				// Splicing happens after Base64 encoding, so EL then holds the combined text.
				if (m_bEmbedIV)
					EmbedTheIV();

            }
            catch (Exception e)
            {
                m_strStatus = e.Message;
                m_LicenseType = TimeCalcType.Invalid;
                return;
            }
            m_strStatus = "OK";
        }

        public void Kepler()
        {
            byte[] bDecrypted, bEncrypted;
            // Key, IV and ciphertext must all be non-empty. Otherwise the type is marked Invalid
            // with Status "Error" and no decryption is attempted.
            if (m_strKey.Length > 0 && m_strIV.Length > 0 && m_strEncryptedString.Length > 0)
            {
                try
                {
                    ASCIIEncoding encoding = new ASCIIEncoding();
                    RijndaelManaged myRijndael = new RijndaelManaged();

                    byte[] Key = Convert.FromBase64String(m_strKey);
                    byte[] IV = Convert.FromBase64String(m_strIV);
                    myRijndael.Key = Key;
                    myRijndael.IV = IV;
                    ICryptoTransform decryptor = myRijndael.CreateDecryptor(Key, IV);

                    bEncrypted = Convert.FromBase64String(m_strEncryptedString);

                    MemoryStream msDecrypt = new MemoryStream(bEncrypted); 
                    CryptoStream stream = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read); 
                    // The buffer is sized to the ciphertext, which is never shorter than the plain
                    // text once padding is removed. The bytes are read back as ASCII and handed to
                    // ParseDecryptedString.
                    bDecrypted = new Byte[bEncrypted.Length];
                    stream.Read(bDecrypted, 0, bDecrypted.Length);

                    m_strDecryptedString = encoding.GetString(bDecrypted);

                    ParseDecryptedString();
                }
                catch (Exception e)
                {
                    // Any failure, such as bad Base64 or a type name that Enum.Parse rejects,
                    // marks the type Invalid and puts the exception message in Status.
                    m_strStatus = e.Message;
                    m_LicenseType = TimeCalcType.Invalid;
                    return;
                }
                m_strStatus = "OK";
            }
            else
            {
                m_LicenseType = TimeCalcType.Invalid;
                m_strStatus = "Error";
            }
        }
    }
}
