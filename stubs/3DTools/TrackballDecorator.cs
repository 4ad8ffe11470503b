// Stand-in for the outside 3DTools library: TrackballDecorator, the members BraveRel uses.
// A decorator whose content is a Viewport3D: dragging with the left mouse button turns the
// scene (through a rotation on the viewport's camera) as if it were a ball under the mouse.

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace _3DTools
{
    public class TrackballDecorator : Decorator
    {
        private readonly AxisAngleRotation3D m_rotation = new AxisAngleRotation3D();
        private readonly RotateTransform3D m_transform;
        private Point m_ptPrevious;
        private bool m_bTracking;

        public TrackballDecorator()
        {
            m_transform = new RotateTransform3D(m_rotation);
        }

        /// <summary>
        /// While true, mouse drags no longer turn the scene.
        /// </summary>
        public bool TrackingDisabled { get; set; }

        /// <summary>
        /// Turns the scene back to where it was before any drag, over two seconds. Returns true
        /// when there was a turn to undo, false when the scene was already at zero.
        /// </summary>
        public bool ReturntoZero()
        {
            StopAnimation();
            double fAngle = m_rotation.Angle;
            if (fAngle == 0)
            {
                return false;
            }
            DoubleAnimation animation = new DoubleAnimation(fAngle, 0, new Duration(TimeSpan.FromSeconds(2.0)));
            animation.FillBehavior = FillBehavior.Stop;
            m_rotation.Angle = 0;
            m_rotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, animation);
            return true;
        }

        // A transparent background, so drags over the empty parts of the viewport are seen too.
        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (TrackingDisabled || !AttachCamera())
            {
                return;
            }
            StopAnimation();
            m_ptPrevious = e.GetPosition(this);
            m_bTracking = CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!m_bTracking || TrackingDisabled)
            {
                return;
            }
            Point pt = e.GetPosition(this);
            Vector3D v1 = ProjectToTrackball(m_ptPrevious);
            Vector3D v2 = ProjectToTrackball(pt);
            m_ptPrevious = pt;

            Vector3D axis = Vector3D.CrossProduct(v1, v2);
            double fAngle = Vector3D.AngleBetween(v1, v2);
            if (!MathUtils.TryNormalize(ref axis) || fAngle == 0)
            {
                return;
            }
            // The camera turns the opposite way to the drag, so the scene follows the mouse.
            Quaternion q = new Quaternion(m_rotation.Axis, m_rotation.Angle);
            q *= new Quaternion(axis, -fAngle);
            m_rotation.Axis = q.Axis;
            m_rotation.Angle = q.Angle;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (m_bTracking)
            {
                m_bTracking = false;
                ReleaseMouseCapture();
            }
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            m_bTracking = false;
        }

        /// <summary>
        /// Puts the trackball rotation on the camera of the content viewport.
        /// </summary>
        private bool AttachCamera()
        {
            Viewport3D viewport = Child as Viewport3D;
            if (viewport == null || viewport.Camera == null)
            {
                return false;
            }
            if (viewport.Camera.Transform != m_transform)
            {
                viewport.Camera.Transform = m_transform;
            }
            return true;
        }

        /// <summary>
        /// Ends a running return to zero where it stands.
        /// </summary>
        private void StopAnimation()
        {
            double fAngle = m_rotation.Angle;
            m_rotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, null);
            m_rotation.Angle = fAngle;
        }

        /// <summary>
        /// The point on a unit half-sphere lying over the control under pt.
        /// </summary>
        private Vector3D ProjectToTrackball(Point pt)
        {
            double fWidth = Math.Max(ActualWidth, 1);
            double fHeight = Math.Max(ActualHeight, 1);
            double x = pt.X / (fWidth / 2) - 1;
            double y = 1 - pt.Y / (fHeight / 2);
            double z2 = 1 - x * x - y * y;
            Vector3D v = new Vector3D(x, y, z2 > 0 ? Math.Sqrt(z2) : 0);
            MathUtils.TryNormalize(ref v);
            return v;
        }
    }
}
