using UnityEngine;

/// <summary>
/// Springs a SceneScrollScript's position to a target: each frame it covers a share of the
/// distance that grows with the strength, snaps when close, disables itself and calls onFinished.
/// </summary>
public class SceneScrollSpring : MonoBehaviour
{
    public delegate void OnFinished();

    public SceneScrollScript target;
    public Vector3 position;
    public float strength = 10f;
    public bool ignoreTimeScale = false;
    public OnFinished onFinished;

    public static SceneScrollSpring Begin(SceneScrollScript target, Vector3 position, float strength)
    {
        SceneScrollSpring spring = target.GetComponent<SceneScrollSpring>();
        if (spring == null) spring = target.gameObject.AddComponent<SceneScrollSpring>();
        spring.target = target;
        spring.position = position;
        spring.strength = strength;
        spring.enabled = true;
        return spring;
    }

    void Update()
    {
        float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        Vector3 pos = Vector3.Lerp(target.position, position, 1f - Mathf.Exp(-strength * delta));
        bool arrived = (pos - position).sqrMagnitude < 0.01f;
        target.position = arrived ? position : pos;
        if (arrived)
        {
            enabled = false;
            if (onFinished != null) onFinished();
        }
    }
}
