namespace DragonBones
{
    /// <summary>
    /// - The slot display type.
    /// </summary>
    /// <version>DragonBones 3.0</version>
    /// <language>en_US</language>
    /// <summary>
    /// - 插槽显示对象类型。
    /// </summary>
    /// <version>DragonBones 3.0</version>
    /// <language>zh_CN</language>
    public enum DisplayType
    {
        /// <summary>
        /// None marks a slot that has no display.
        /// </summary>
        None = -1,
        /// <summary>
        /// - The display object is a normal image.
        /// </summary>
        /// <version>DragonBones 3.0</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 显示对象为普通图片。
        /// </summary>
        /// <version>DragonBones 3.0</version>
        /// <language>zh_CN</language>
        Image = 0,
        /// <summary>
        /// - The display object is a armature.
        /// </summary>
        /// <version>DragonBones 3.0</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 显示对象为骨架。
        /// </summary>
        /// <version>DragonBones 3.0</version>
        /// <language>zh_CN</language>
        Armature = 1,
        /// <summary>
        /// - The display object is a mesh.
        /// </summary>
        /// <version>DragonBones 3.0</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 显示对象为网格。
        /// </summary>
        /// <version>DragonBones 3.0</version>
        /// <language>zh_CN</language>
        Mesh = 2,
        /// <summary>
        /// - The display object is a bounding box.
        /// </summary>
        /// <version>DragonBones 5.0</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 显示对象为边界框。
        /// </summary>
        /// <version>DragonBones 5.0</version>
        /// <language>zh_CN</language>
        BoundingBox = 3,
        /// <summary>
        /// - The display object is path.
        /// </summary>
        /// <version>DragonBones 5.0</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 显示对象为路径。
        /// </summary>
        /// <version>DragonBones 5.0</version>
        /// <language>zh_CN</language>
        Path = 4
    }
}
