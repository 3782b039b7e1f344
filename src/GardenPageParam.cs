/*
 * Shared page layout: slots per page and horizontal page spacing.
 */
using UnityEngine;

public class GardenPageParam
{
    public static int slot = 9;
    public static float width = 18.9f;
}
