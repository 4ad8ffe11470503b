// Stand-in for the outside 3DTools library: the three texture-coordinate generators that
// src/_3DTools/3dtools.cs calls. dir is the "up" direction of the projection.

using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace _3DTools
{
    public static class MeshUtils
    {
        /// <summary>
        /// Projects the mesh onto the plane at right angles to dir and stretches its bounds over 0..1.
        /// </summary>
        public static PointCollection GeneratePlanarTextureCoordinates(MeshGeometry3D mesh, Vector3D dir)
        {
            Point3D[] points = ToUpAxis(mesh, dir);
            Rect3D bounds = Bounds(points);
            PointCollection texcoords = new PointCollection(points.Length);
            foreach (Point3D p in points)
            {
                texcoords.Add(new Point(Scale(p.X, bounds.X, bounds.SizeX), 1 - Scale(p.Z, bounds.Z, bounds.SizeZ)));
            }
            return texcoords;
        }

        /// <summary>
        /// Longitude around dir gives u, the angle from dir gives v, both seen from the centre of the bounds.
        /// </summary>
        public static PointCollection GenerateSphericalTextureCoordinates(MeshGeometry3D mesh, Vector3D dir)
        {
            Point3D[] points = ToUpAxis(mesh, dir);
            Rect3D bounds = Bounds(points);
            Point3D center = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
            PointCollection texcoords = new PointCollection(points.Length);
            foreach (Point3D p in points)
            {
                Vector3D v = p - center;
                double r = v.Length;
                double fV = r == 0 ? 0.5 : Math.Acos(Math.Max(-1, Math.Min(1, v.Y / r))) / Math.PI;
                texcoords.Add(new Point(U(v), fV));
            }
            return texcoords;
        }

        /// <summary>
        /// Longitude around dir gives u, the height along dir gives v.
        /// </summary>
        public static PointCollection GenerateCylindricalTextureCoordinates(MeshGeometry3D mesh, Vector3D dir)
        {
            Point3D[] points = ToUpAxis(mesh, dir);
            Rect3D bounds = Bounds(points);
            Point3D center = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
            PointCollection texcoords = new PointCollection(points.Length);
            foreach (Point3D p in points)
            {
                texcoords.Add(new Point(U(p - center), 1 - Scale(p.Y, bounds.Y, bounds.SizeY)));
            }
            return texcoords;
        }

        private static double U(Vector3D v)
        {
            return (Math.Atan2(v.X, v.Z) + Math.PI) / (2 * Math.PI);
        }

        private static double Scale(double value, double min, double size)
        {
            return size == 0 ? 0 : (value - min) / size;
        }

        /// <summary>
        /// The mesh positions turned so that dir lies along +Y.
        /// </summary>
        private static Point3D[] ToUpAxis(MeshGeometry3D mesh, Vector3D dir)
        {
            Matrix3D rotation = Matrix3D.Identity;
            if (MathUtils.TryNormalize(ref dir))
            {
                Vector3D axis = Vector3D.CrossProduct(dir, MathUtils.YAxis);
                double angle = Vector3D.AngleBetween(dir, MathUtils.YAxis);
                if (MathUtils.TryNormalize(ref axis))
                {
                    rotation.Rotate(new Quaternion(axis, angle));
                }
                else if (angle > 90)
                {
                    rotation.Rotate(new Quaternion(new Vector3D(1, 0, 0), 180));
                }
            }
            Point3D[] points = new Point3D[mesh.Positions.Count];
            mesh.Positions.CopyTo(points, 0);
            rotation.Transform(points);
            return points;
        }

        private static Rect3D Bounds(Point3D[] points)
        {
            Rect3D bounds = Rect3D.Empty;
            foreach (Point3D p in points)
            {
                bounds.Union(p);
            }
            return bounds;
        }
    }
}
