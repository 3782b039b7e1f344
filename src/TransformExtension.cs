/*
 * Extension methods that overwrite one or two components of a transform's world or local position
 * and keep the rest. Each reads the position into a copy, edits it and assigns it back, since
 * Vector3 is a struct and assigning transform.position.x directly does not compile.
 */
using UnityEngine;

public static class TransformExtension
{
    public static void SetPositionX(this Transform transform, float x)
    {
        Vector3 temp = transform.position;
        temp.x = x;
        transform.position = temp;
    }

    public static void SetPositionY(this Transform transform, float y)
    {
        Vector3 temp = transform.position;
        temp.y = y;
        transform.position = temp;
    }

    public static void SetPositionXY(this Transform transform, Vector2 xy)
    {
        Vector3 temp = transform.position;
        temp.x = xy.x;
        temp.y = xy.y;
        transform.position = temp;
    }

    public static void SetLocalPositionX(this Transform transform, float x)
    {
        Vector3 temp = transform.localPosition;
        temp.x = x;
        transform.localPosition = temp;
    }

    public static void SetLocalPositionY(this Transform transform, float y)
    {
        Vector3 temp = transform.localPosition;
        temp.y = y;
        transform.localPosition = temp;
    }
}
