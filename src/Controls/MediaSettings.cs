/*
 * Holds the slide-show settings for a media display: the image source, the display time per image,
 * shuffling, subfolder scanning and the transition. The settings with public setters and no
 * XmlIgnore are the ones written by XmlSerializer. The image list, current index and last update
 * time are runtime state kept out of the XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BraveRel.Controls
{
    [XmlInclude(typeof(MediaSettings))]
    public class MediaSettings
    {
        public MediaSettings() { }
        /// <summary>
        /// Copies only the six persisted settings, so the new object starts with a null ImagePaths,
        /// index 0 and a fresh LastImageUpdate.
        /// </summary>
        public MediaSettings(MediaSettings ms)
        {
            MediaLocation = ms.MediaLocation;
            MediaPath = ms.MediaPath;
            ImageDisplayTime = ms.ImageDisplayTime;
            ShuffleImages = ms.ShuffleImages;
            SlideShowTransition = ms.SlideShowTransition;
            IncludeSubfolders = ms.IncludeSubfolders;
        }
        public MediaLocation MediaLocation
        {
            get { return m_mediaLocation; }
            set { m_mediaLocation = value; }
        }
        public string MediaPath
        {
            get { return m_strMediaPath; }
            set { m_strMediaPath = value; }
        }
 
        /// <summary>
        /// XmlIgnore keeps the loaded image list out of the saved settings, so it has to be rebuilt
        /// after deserialization.
        /// </summary>
        [XmlIgnore]
        public List<String> ImagePaths
        {
            get { return m_alImagePaths; }
            set { m_alImagePaths = value; }
        }
        [XmlIgnore]
        public int CurrentImageIndex
        {
            get { return m_nCurrentImageIndex; }
            set { m_nCurrentImageIndex = value; }
        }
        public int ImageDisplayTime
        {
            get { return m_nImageDisplayTime; }
            set { m_nImageDisplayTime = value; }
        }
        [XmlIgnore]
        public DateTime LastImageUpdate
        {
            get { return m_dtLastImageUpdate; }
            set { m_dtLastImageUpdate = value; }
        }
        public bool IncludeSubfolders
        {
            get { return m_bIncludeSubfolders; }
            set { m_bIncludeSubfolders = value; }
        }
        public bool ShuffleImages
        {
            get { return m_bShuffleImages; }
            set { m_bShuffleImages = value; }
        }
        public SlideShowTransition SlideShowTransition
        {
            get { return m_slideShowTransition; }
            set { m_slideShowTransition = value; }
        }

        MediaLocation m_mediaLocation;
		/// <summary>
		/// The default is a pack URI to an image compiled into the application, used until
		/// MediaPath is set.
		/// </summary>
		string m_strMediaPath = "pack://application:,,,/Controls/AEPhotoClockDefault.jpg";
        /// <summary>
        /// Null until assigned; nothing here creates the list.
        /// </summary>
        List<String> m_alImagePaths;
		int m_nCurrentImageIndex = 0;
        int m_nImageDisplayTime = 5; // seconds
        /// <summary>
        /// Starts one day before construction, in UTC, so the time since the last update already
        /// reads as about a day.
        /// </summary>
        DateTime m_dtLastImageUpdate = DateTime.UtcNow.AddDays(-1.0);
        bool m_bIncludeSubfolders = false;
        bool m_bShuffleImages = false;
        SlideShowTransition m_slideShowTransition = SlideShowTransition.None;
    }
}
