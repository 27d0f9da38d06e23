using UnityEngine;

public static class Angle
{
    public const float TwoPI = 2f * Mathf.PI;

    public static float Norm180(float angle)
    {
        // Maps into -180 inclusive to 180 exclusive; 190 gives -170 and -180 stays -180.
        return Mathf.Repeat(angle + 180, 360) - 180; //positive division remainder
    }

    public static float NormPi(float angle)
    {
        // Radian form of Norm180, into -PI to PI.
        return Mathf.Repeat(angle + Mathf.PI, TwoPI) - Mathf.PI;
    }

    public static float Norm360(float angle)
    {
        return Mathf.Repeat(angle, 360);
    }

    public static float Norm2Pi(float angle)
    {
        return Mathf.Repeat(angle, TwoPI);
    }

    /// <param name="current">angle to detect</param>
    /// <param name="target">angle to determine</param>
    /// <param name="face">for targeting if the same sign</param>
    /// <param name="step">max abstract abs angle change per step</param>
    /// <param name="maxArc">arc from target which allowed to be jumped throw</param>
    public static float RotateVia(float current, float target, float face, float step, float maxArc)
    {
        // Both deltas are shortest signed turns; their signs say which way is shorter.
        var delta = Norm180(target - current);
        var facedelta = Norm180(face - current);
        //if faceDelta is zero or signs are the same or the long way exceeds maxArc then follow delta, else follow faceDelta
        var followDelta = Mathf.Abs(facedelta) < Mathf.Epsilon ||
            Mathf.Sign(delta) == Mathf.Sign(facedelta) || 360 - Mathf.Abs(delta) > maxArc;
        // True means turn the positive way; false turns negative.
        var doAbsRotation = followDelta ? delta >= 0 : facedelta >= 0;
        if (doAbsRotation)
        {
            if (followDelta)
                return Mathf.MoveTowardsAngle(current, target, step);
            //rotate in positive direction
            var upDest = Norm360(target);
            var upFrom = Norm360(current);
            if (upDest < upFrom)
                upDest = upDest + 360;
            return Mathf.MoveTowards(upFrom, upDest, step);
        }
        //rotate in negative direction
        var dest = Norm360(target);
        var from = Norm360(current);
        // Lifts from above dest so MoveTowards only decreases; current 10 toward 350 becomes 370
        // down to 350. The result may exceed 360.
        if (from < dest)
            from = from + 360;
        return Mathf.MoveTowards(from, dest, step);
    }

    public static Vector2 GetDirection(float angle)
    {
        var rad = angle * Mathf.Deg2Rad;
        // Angle 0 points up along Y and grows toward +X, so 90 gives (1, 0).
        return new Vector2(Mathf.Sin(rad), Mathf.Cos(rad));
    }
}
