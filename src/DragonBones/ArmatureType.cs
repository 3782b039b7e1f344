namespace DragonBones
{
    /// <summary>
    /// - The armature type defines the behavior of the armature, such as whether to update the animationState or whether to update the bone.
    /// @see dragonBones.Armature
    /// </summary>
    /// <version>DragonBones 3.0</version>
    /// <language>en_US</language>
    /// <summary>
    /// - 骨架类型定义了骨架的行为，例如是否更新动画状态，是否更新骨骼等。
    /// @see dragonBones.Armature
    /// </summary>
    /// <version>DragonBones 3.0</version>
    /// <language>zh_CN</language>
    public enum ArmatureType
    {
        /// <summary>
        /// None marks an unset type.
        /// </summary>
        None = -1,
        /// <summary>
        /// - The instance of the armature does not exist.
        /// @private
        /// </summary>
        /// <version>DragonBones 3.0</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 骨架实例不存在。
        /// @private
        /// </summary>
        /// <version>DragonBones 3.0</version>
        /// <language>zh_CN</language>
        Armature = 0,
        /// <summary>
        /// - The armature will automatically update the animation and bone, and its child armatures will also be updated.
        /// </summary>
        /// <version>DragonBones 3.0</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 骨架会自动更新动画和骨骼，其子骨架也会被更新。
        /// </summary>
        /// <version>DragonBones 3.0</version>
        /// <language>zh_CN</language>
        MovieClip = 1,
        /// <summary>
        /// - The instance is the stage of the armature, which has all the properties of the component of the armature, but the instance itself does not represent the actual armature.
        /// </summary>
        /// <version>DragonBones 3.0</version>
        /// <language>en_US</language>
        /// <summary>
        /// - 实例为骨架的舞台，具有骨架中组件的所有属性，但实例本身不代表实际的骨架。
        /// </summary>
        /// <version>DragonBones 3.0</version>
        /// <language>zh_CN</language>
        Stage = 2
    }
}
