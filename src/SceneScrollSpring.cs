using UnityEngine;

/// <summary>
/// Springs a SceneScrollScript's position to a target.
/// </summary>
public class SceneScrollSpring : MonoBehaviour
{
    public delegate void OnFinished();

    // TODO(issue 10)
    public bool ignoreTimeScale = false;
    public OnFinished onFinished;

    public static SceneScrollSpring Begin(SceneScrollScript target, Vector3 position, float strength)
    {
        SceneScrollSpring spring = target.GetComponent<SceneScrollSpring>();
        if (spring == null) spring = target.gameObject.AddComponent<SceneScrollSpring>();
        return spring;
    }
}
