namespace DragonBones
{
    /// <summary>
    /// - The sorting mode.
    /// </summary>
    /// <version>DragonBones 5.4</version>
    /// <language>en_US</language>
    /// <summary>
    /// - 排序模式。
    /// </summary>
    /// <version>DragonBones 5.4</version>
    /// <language>zh_CN</language>
    public enum SortingMode
    {
        /// <summary>
        /// - Sort the slots and draw them according to the Z value.
        /// </summary>
        /// <version>DragonBones 5.4</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 根据 Z 值对插槽进行排序并绘制。
        /// </summary>
        /// <version>DragonBones 5.4</version>
        /// <language>zh_CN</language>
        SortByZ = 0,
        /// <summary>
        /// - Sort the slots and draw them in the order of the slots.
        /// </summary>
        /// <version>DragonBones 5.4</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 根据插槽顺序对插槽进行排序并绘制。
        /// </summary>
        /// <version>DragonBones 5.4</version>
        /// <language>zh_CN</language>
        SortByOrder = 1
    }
}
