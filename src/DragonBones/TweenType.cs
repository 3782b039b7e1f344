namespace DragonBones
{
    /// <summary>
    /// - Bone animation tween type.
    /// </summary>
    /// <version>DragonBones 5.0</version>
    /// <language>en_US</language>
    /// <summary>
    /// - 骨骼动画补间类型。
    /// </summary>
    /// <version>DragonBones 5.0</version>
    /// <language>zh_CN</language>
    public enum TweenType
    {
        /// <summary>
        /// Values 3 to 5 are private variants of the easing types.
        /// </summary>
        None = 0,
        Line = 1,
        Curve = 2,
        /**
         * @language zh_CN
         * @private
         */
        QuadIn = 3,
        /**
         * @language zh_CN
         * @private
         */
        QuadOut = 4,
        /**
         * @language zh_CN
         * @private
         */
        QuadInOut = 5
    }
}
