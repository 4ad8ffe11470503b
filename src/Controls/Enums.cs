/*
 * Declares the enumerations used by the controls for clock, screen-saver, media, map and
 * slide-show settings; each member takes its default value, counting up from zero in declaration
 * order.
 */
namespace BraveRel.Controls
{
    /// <summary>
    /// Stating int as the base changes nothing, since int is already the default.
    /// </summary>
    public enum ClockType : int { Analog, Digital }
    public enum DigitalBorderStyle { None, Sunken, Solid }
    public enum VaryGlowColor { None, ByMinute, ByHour }
    public enum BalloonTipIcon { None, Info, Warning, Error }
    public enum ScreenSaverContent { Map, Clock, Countdown }
    public enum MediaLocation { LocalImage, WebImage, LocalImageFolder, ImageFeed }
    public enum DisplayOption { FillPrimaryScreen, RandomLocations }
    public enum GlobeDisplayOption { UseMoreInfo, RotateThroughCities }
    public enum ClockSort { User, AZ, ZA, WE, EW, NS, SN, CNTAZ, CNTZA, CNTEL, CNTLE }
    public enum MovementOption { Animate, MoveOnInterval }
    public enum MapContentProjection { AESetting, Latlon, Robinson, Globe }
    public enum SlideShowTransition { None, Fade }
}
