/*
 * Power-of-two flags, so sides combine by OR; InSide is zero, meaning no flag set.
 */
namespace DragonBones
{
    internal enum OutCode
    {
        InSide = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8
    }
}
