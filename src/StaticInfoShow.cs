using UnityEngine;

/// <summary>
/// Shows the build's static information on screen when no SDK is used.
/// </summary>
public class StaticInfoShow : MonoBehaviour
{
    // TODO(issue 10)
}
