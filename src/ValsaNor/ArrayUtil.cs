namespace ValsaNor
{
    /// <summary>
    /// Array helpers. Only named by an alias in SaveData; no member is called.
    /// </summary>
    public class ArrayUtil
    {
    }
}
