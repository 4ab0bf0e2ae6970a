namespace Soldevio.Core
{
    /// <summary>
    /// A message for the Lua listener: its command number and a reader over its body.
    /// </summary>
    public delegate void OnLuaSocketMessage(ushort cmd, ByteReader buffer);

    /// <summary>
    /// An HTTP answer: whether it succeeded, and the response text (null on failure).
    /// </summary>
    public delegate void HttpCallback(bool isSuccess, string text);
}
