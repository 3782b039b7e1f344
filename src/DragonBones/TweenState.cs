/*
 * Three internal tween states, None 0, Once 1 and Always 2.
 */
namespace DragonBones
{
    /**
     * @internal
     * @private
     */
    internal enum TweenState
    {
        None = 0,
        Once = 1,
        Always = 2
    }
}
