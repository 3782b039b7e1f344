namespace DragonBones
{
    /// <summary>
    /// Specifies fade out animation mode.
    /// </summary>
    public enum AnimationFadeOutMode
    {
        /// <summary>
        /// Do not fade out of any animation.
        /// </summary>
        None,
        /// <summary>
        /// Fade out the animation on the same layer.
        /// </summary>
        SameLayer,
        /// <summary>
        /// Fade out the animation in the same group.
        /// </summary>
        SameGroup,
        /// <summary>
        /// Fade out the animation in the same layer or group.
        /// </summary>
        SameLayerAndGroup,
        /// <summary>
        /// Fade out of all animations.
        /// </summary>
        All,
        /// <summary>
        /// Does not replace the animation with the same name.
        /// </summary>
        Single
    }
}
