// Description: IValueConverter to convert from MeshGeometry3D to PointCollection
//
// Notes:
//   This allows us to gnerate planar texture coordinates.
//   There are many ways to define these, this is just one.
// 

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace _3DTools
{
    /// <summary>
    /// MeshConverter is an IValueConverter, which will convert from a MeshGeometry3D
    /// to some other type.  TargetType must be defined on the derived class to make
    /// a concrete instance.
    /// </summary>
    /// <typeparam name="TargetType">The type this converter will return, this will also be the type reported during binding</typeparam>
    /// <see cref="System.Windows.Data.IValueConverter"/>
    public abstract class MeshConverter<TargetType> : IValueConverter
    {
        /// <summary>
        /// Called only after the interface method has checked the inputs, so mesh is never null
        /// here.
        /// </summary>
        public abstract object Convert(MeshGeometry3D mesh, object parameter);

        /// <summary>
        /// WPF binding entry point. The checks run in order: null source, then target type, then
        /// source type.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null source returns DependencyProperty.UnsetValue, so the binding uses its
            // fallback value instead of throwing.
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // The target type must equal TargetType exactly. A property typed as a base class or
            // object is rejected.
            if (targetType != typeof(TargetType))
            {
                throw new ArgumentException(string.Format("MeshConverter must target a {0}", typeof(TargetType).Name));
            }

            MeshGeometry3D mesh = value as MeshGeometry3D;

            if (mesh == null)
            {
                throw new ArgumentException("MeshConverter can only convert from a MeshGeometry3D");
            }

            return this.Convert(mesh, parameter);
        }

        /// <summary>
        /// This converter is one-way, so a TwoWay binding throws when it writes back.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Abstract class for generators of Texture Coordinates
    /// </summary>
    public abstract class MeshTextureCoordinateConverter : MeshConverter<PointCollection>
    {
        public override object Convert(MeshGeometry3D mesh, object parameter)
        {
            string strDir = parameter as string;

            // The parameter is optional, but if one is given it must be a string.
            if (parameter != null && strDir == null)
            {
                throw new ArgumentException("Parameter must be a string.");
            }

            // Without a parameter, the direction is MathUtils.YAxis.
            Vector3D dir = MathUtils.YAxis;
            if (strDir != null)
            {
                // The string is a comma-separated vector such as "0,0,1". Text that cannot be
                // parsed makes Vector3D.Parse throw.
                dir = Vector3D.Parse(strDir);
                MathUtils.TryNormalize(ref dir);
            }

            return Convert(mesh, dir);
        }

        public abstract object Convert(MeshGeometry3D mesh, Vector3D dir);
    }

    /// <summary>
    ///  Generates texture coordinates that are flat against a plane
    /// 
    /// </summary>
    public class PlanarTextureCoordinateGenerator : MeshTextureCoordinateConverter
    {
        public override object Convert(MeshGeometry3D mesh, Vector3D dir)
        {
            return MeshUtils.GeneratePlanarTextureCoordinates(mesh, dir);
        }
    }

    /// <summary>
    ///   Texture coordinates that align to a sphere
    ///
    /// </summary>
    public class SphericalTextureCoordinateGenerator : MeshTextureCoordinateConverter
    {
        public override object Convert(MeshGeometry3D mesh, Vector3D dir)
        {
            return MeshUtils.GenerateSphericalTextureCoordinates(mesh, dir);
        }
    }

    /// <summary>
    ///  Texture coordinates that wrap around a cylinder
    /// 
    /// </summary>
    public class CylindricalTextureCoordinateGenerator : MeshTextureCoordinateConverter
    {
        public override object Convert(MeshGeometry3D mesh, Vector3D dir)
        {
            return MeshUtils.GenerateCylindricalTextureCoordinates(mesh, dir);
        }
    }
}
