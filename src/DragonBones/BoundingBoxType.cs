namespace DragonBones
{
    /// <summary>
    /// - Bounding box type.
    /// @see dragonBones.BoundingBoxData
    /// </summary>
    /// <version>DragonBones 5.0</version>
    /// <language>en_US</language>
    /// <summary>
    /// - 边界框类型。
    /// @see dragonBones.BoundingBoxData
    /// </summary>
    /// <version>DragonBones 5.0</version>
    /// <language>zh_CN</language>
    public enum BoundingBoxType
    {
        /// <summary>
        /// @private
        /// </summary>
        None = -1,
        /// <summary>
        /// - The bounding box is Rectangle.
        /// </summary>
        /// <version>DragonBones 5.0</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 该边界框为矩形。
        /// </summary>
        /// <version>DragonBones 5.0</version>
        /// <language>zh_CN</language>
        Rectangle = 0,
        /// <summary>
        /// - The bounding box is ellipse.
        /// </summary>
        /// <version>DragonBones 5.0</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 该边界框为椭圆。
        /// </summary>
        /// <version>DragonBones 5.0</version>
        /// <language>zh_CN</language>
        Ellipse = 1,
        /// <summary>
        /// - The bounding box is polygon.
        /// </summary>
        /// <version>DragonBones 5.0</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 该边界框为多边形。
        /// </summary>
        /// <version>DragonBones 5.0</version>
        /// <language>zh_CN</language>
        Polygon = 2
    }
}
