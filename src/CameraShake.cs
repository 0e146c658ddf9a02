using UnityEngine;

/// <summary>
/// Shakes this camera's local position by up to amount, fading to nothing over the given seconds.
/// The offset is added on top of whatever else moves the camera and taken off again at the end,
/// so the camera is left where it was.
/// </summary>
public class CameraShake : MonoBehaviour
{
    float amount;
    float duration;
    float timeLeft;
    Vector3 offset;

    public void DoShake(float amount, float duration)
    {
        this.amount = amount;
        this.duration = duration;
        timeLeft = duration;
    }

    void Update()
    {
        transform.localPosition -= offset;
        offset = Vector3.zero;
        if (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            float strength = amount * Mathf.Clamp01(timeLeft / duration);
            offset = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0);
            transform.localPosition += offset;
        }
    }
}
