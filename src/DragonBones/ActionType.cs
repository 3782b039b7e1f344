namespace DragonBones
{
    /// <summary>
    /// - The action type.
    /// </summary>
    /// <version>DragonBones 4.5</version>
    /// <language>en_US</language>
    /// <summary>
    /// - 动作类型。
    /// </summary>
    /// <version>DragonBones 4.5</version>
    /// <language>zh_CN</language>
    public enum ActionType
    {
        /// <summary>
        /// - Play the animation.
        /// </summary>
        /// <version>DragonBones 4.5</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 播放动画。
        /// </summary>
        /// <version>DragonBones 4.5</version>
        /// <language>zh_CN</language>
        Play = 0,
        /// <summary>
        /// - Play the frame.
        /// </summary>
        /// <version>DragonBones 4.5</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 播放帧动作。
        /// </summary>
        /// <version>DragonBones 4.5</version>
        /// <language>zh_CN</language>
        Frame = 10,
        /// <summary>
        /// - Play the sound.
        /// </summary>
        /// <version>DragonBones 4.5</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 播放音效。
        /// </summary>
        /// <version>DragonBones 4.5</version>
        /// <language>zh_CN</language>
        Sound = 11
    }
}
