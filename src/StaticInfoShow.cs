using Resource;
using Soldevio.Core;
using UnityEngine;

/// <summary>
/// Shows the build's static information on screen when no SDK is used: the version and build time
/// that UpdateParmsData keeps and the ping Lua last gave CSToLuaInterManager, read again each frame.
/// </summary>
public class StaticInfoShow : MonoBehaviour
{
    private static readonly Rect s_rect = new Rect(10, 10, 400, 20);
    private string m_text = string.Empty;

    void Update()
    {
        m_text = string.Format("version:{0}  build:{1}  ping:{2}", UpdateParmsData.version, UpdateParmsData.buildTime, CSToLuaInterManager.ping);
    }

    void OnGUI()
    {
        GUI.Label(s_rect, m_text);
    }
}
