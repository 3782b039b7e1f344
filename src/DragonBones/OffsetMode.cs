/*
 * Three offset modes, None 0, Additive 1 and Override 2, numbered by order.
 */
namespace DragonBones
{
    /// <inheritDoc/>
    public enum OffsetMode
    {
        None,
        Additive,
        Override
    }
}
