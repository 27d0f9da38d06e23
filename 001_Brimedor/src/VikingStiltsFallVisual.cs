/*
 * Keeps Body shifted sideways by offset after animation each frame; casting is left entirely to
 * ActionVisual.
 */
using System.Collections;
using UnityEngine;

public class VikingStiltsFallVisual : ActionVisual
{
    public Transform Body;
    public int LandFrame;

    float offset;

    public override void DoCast(Ability ability)
    {
        base.DoCast(ability);
    }

    private IEnumerator Fall(float offset, float time)
    {
        var elapsed = 0f;
        while (true)
        {
            this.offset = Mathf.Lerp(0, offset, elapsed);
            elapsed += deltaTime / time;
            yield return null;
        }
    }

    private void LateUpdate()
    {
        // LateUpdate runs after animation, so the shift is added on top of the animated pose and
        // not overwritten, and a zero offset leaves Body untouched.
        if (Mathf.Abs(offset) > 0)
        {
            var pos = Body.transform.position;
            pos.x += offset;
            Body.transform.position = pos;
        }
    }
}
