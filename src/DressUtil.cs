/*
 * Maps a dress id to its localized DressRoom name under the key "Armature" plus the id.
 */
using ValsaNor;

public class DressUtil
{
    public static string GetName(string dressId)
    {
        return Language.GetStr("DressRoom", "Armature" + dressId);
    }
}
