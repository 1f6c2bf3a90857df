using UnityEngine;

/// <summary>
/// First-order lead targeting: where to aim a shot of constant speed so that it meets a target
/// moving at constant velocity.
/// </summary>
public static class ShootInterception
{
    /// <summary>
    /// The point where the shot meets the target; the target's position when no interception is
    /// possible (the target outruns the shot).
    /// </summary>
    public static Vector3 FirstOrderIntercept(Vector3 shooterPosition, Vector3 shooterVelocity, float shotSpeed, Vector3 targetPosition, Vector3 targetVelocity)
    {
        Vector3 relativePosition = targetPosition - shooterPosition;
        Vector3 relativeVelocity = targetVelocity - shooterVelocity;
        float t = firstOrderInterceptTime(shotSpeed, relativePosition, relativeVelocity);
        return targetPosition + relativeVelocity * t;
    }

    /// <summary>
    /// The least time t >= 0 with |position + velocity * t| = shotSpeed * t, or 0 when there is none.
    /// </summary>
    private static float firstOrderInterceptTime(float shotSpeed, Vector3 position, Vector3 velocity)
    {
        float a = Vector3.Dot(velocity, velocity) - shotSpeed * shotSpeed;
        float b = 2f * Vector3.Dot(position, velocity);
        float c = Vector3.Dot(position, position);

        if (Mathf.Abs(a) < 0.001f)
        {
            // Shot and target equally fast: the equation is linear.
            if (Mathf.Abs(b) < 0.0001f)
            {
                return 0f;
            }
            return Mathf.Max(-c / b, 0f);
        }

        float discriminant = b * b - 4f * a * c;
        if (discriminant < 0f)
        {
            return 0f;
        }
        float root = Mathf.Sqrt(discriminant);
        float t1 = (-b + root) / (2f * a);
        float t2 = (-b - root) / (2f * a);
        if (t1 > 0f)
        {
            return t2 > 0f ? Mathf.Min(t1, t2) : t1;
        }
        return Mathf.Max(t2, 0f);
    }
}
