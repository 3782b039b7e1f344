namespace DragonBones
{
    /// <summary>
    /// - The event listener delegate.
    /// @version DragonBones 4.5
    /// @language en_US
    /// </summary>
    /// <summary>
    /// - 事件监听委托。
    /// @version DragonBones 4.5
    /// @language zh_CN
    /// </summary>
    public delegate void ListenerDelegate<T>(string type, T eventObject);
}
