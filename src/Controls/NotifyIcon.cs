/*
 * Bridges a Windows Forms tray icon into a WPF element tree. The constructor creates, configures
 * and shows the Forms icon. Its mouse and balloon events become WPF routed events raised from this
 * element, or open this element's ContextMenu. The balloon properties and ShowBalloonTip pass
 * straight through to the Forms icon, which lives as long as the dispatcher rather than the
 * element.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace BraveRel.Controls
{
    /// <summary>
    /// Shows the program's icon in the notification area (through the Windows Forms NotifyIcon)
    /// from an element placed in the main window. A right-click on the icon opens ContextMenu; a
    /// click on the balloon raises BalloonClick and a double-click on the icon MouseDoubleClick.
    /// </summary>
    public class NotifyIcon : FrameworkElement
    {
        /// <summary>
        /// Bubbling, so a handler on the window or any other ancestor receives it with this element
        /// as the source.
        /// </summary>
        public static readonly RoutedEvent BalloonClickEvent =
            EventManager.RegisterRoutedEvent("BalloonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NotifyIcon));

        public event RoutedEventHandler BalloonClick
        {
            add { AddHandler(BalloonClickEvent, value); }
            remove { RemoveHandler(BalloonClickEvent, value); }
        }

        public static readonly RoutedEvent MouseDoubleClickEvent =
            EventManager.RegisterRoutedEvent("MouseDoubleClick", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(NotifyIcon));

        public event MouseButtonEventHandler MouseDoubleClick
        {
            add { AddHandler(MouseDoubleClickEvent, value); }
            remove { RemoveHandler(MouseDoubleClickEvent, value); }
        }

        private System.Windows.Forms.NotifyIcon m_notifyIcon = new System.Windows.Forms.NotifyIcon();

        public NotifyIcon()
        {
            // The element only hosts the tray icon, so it takes no layout space and draws nothing.
            Visibility = Visibility.Collapsed;

            // Uses the icon stored in the entry executable's file, so the tray shows the program's
            // own icon.
            m_notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetEntryAssembly().Location);
            m_notifyIcon.Text = "BraveRel";
            m_notifyIcon.MouseClick += m_notifyIcon_MouseClick;
            m_notifyIcon.MouseDoubleClick += m_notifyIcon_MouseDoubleClick;
            m_notifyIcon.BalloonTipClicked += m_notifyIcon_BalloonTipClicked;
            m_notifyIcon.Visible = true;

            // The icon would stay in the notification area after exit unless it is removed.
            Dispatcher.ShutdownStarted += delegate { m_notifyIcon.Dispose(); };
        }

        public string BalloonTipTitle
        {
            get { return m_notifyIcon.BalloonTipTitle; }
            set { m_notifyIcon.BalloonTipTitle = value; }
        }

        public string BalloonTipText
        {
            get { return m_notifyIcon.BalloonTipText; }
            set { m_notifyIcon.BalloonTipText = value; }
        }

        /// <summary>
        /// nTimeout is in milliseconds and goes unchanged to Windows Forms, which rejects an empty
        /// BalloonTipText, so set the text before calling.
        /// </summary>
        public void ShowBalloonTip(int nTimeout)
        {
            m_notifyIcon.ShowBalloonTip(nTimeout);
        }

        private void m_notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right && ContextMenu != null)
            {
                // The tray icon is outside the WPF visual tree, so the menu is placed at the mouse
                // pointer instead of relative to this element.
                ContextMenu.Placement = PlacementMode.MousePoint;
                ContextMenu.IsOpen = true;
            }
        }

        private void m_notifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Forms arguments carry no WPF input data, so new args are built for the primary mouse
            // with the current tick count. They report the left button whichever button was
            // double-clicked.
            MouseButtonEventArgs args = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left);
            args.RoutedEvent = MouseDoubleClickEvent;
            RaiseEvent(args);
        }

        private void m_notifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(BalloonClickEvent, this));
        }
    }
}
