namespace _3DTools {
    /// <summary>
    /// This enumeration lists the different states that a TrackBall can be in.
    /// </summary>
    public enum ViewMode {
        /// <summary>
        /// When in the Solid mode, an externally provided MeshGeometry3D is used.
        /// </summary>
        Solid,
        /// <summary>
        /// When in the Wireframe mode, an externally provided MeshGeometry3D is ignored.
        /// Instead, a LinesVisual3D is programmatically constructed so that it resembles the
        /// provided MeshGeometry3D.
        /// </summary>
        Wireframe
    }
}
