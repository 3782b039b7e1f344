namespace DragonBones
{
    /// <summary>
    /// - The interface of animatable objects. Usually used for advance time to drive the animation.
    /// @see dragonBones.Armature
    /// @see dragonBones.WorldClock
    /// @version DragonBones 4.5
    /// @language en_US
    /// </summary>
    /// <summary>
    /// - 可更新时间的接口，通常用于推进骨架的动画，帧事件和子骨架的时间。
    /// @see dragonBones.Armature
    /// @see dragonBones.WorldClock
    /// @version DragonBones 4.5
    /// @language zh_CN
    /// </summary>
    public interface IAnimatable
    {
        /// <summary>
        /// - Advance the time.
        /// @param passedTime - The delta time. (In seconds)
        /// @version DragonBones 3.0
        /// @language en_US
        /// </summary>
        /// <summary>
        /// - 更新时间。
        /// @param passedTime - 前进的时间。 (以秒为单位)
        /// @version DragonBones 3.0
        /// @language zh_CN
        /// </summary>
        void AdvanceTime(float passedTime);
        /// <summary>
        /// - The clock instance that this object is included in. You can directly set this property to adjust the clock instance that this animatable object is included in.
        /// @version DragonBones 3.0
        /// @language en_US
        /// </summary>
        /// <summary>
        /// - 本对象所包含的 clock 实例。您可以直接设置此属性，来调整本骨架所属的 clock 实例。
        /// @version DragonBones 3.0
        /// @language zh_CN
        /// </summary>
        WorldClock clock { get; set; }
    }
}
