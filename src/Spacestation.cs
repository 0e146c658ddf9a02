/*
 * Spins the station and, whenever goalEffect is set to true, plays a colour wave across 24
 * material slots spread over six renderers. Each slot has a blend amount in cFloat that Update
 * moves between 0 (the default colour) and 1 (the goal colour), and the matching li flag records
 * that the slot has fully lit and not yet faded back. A trigger lights the first slot at once, and
 * each following slot starts rising when its predecessor reaches cSpeed1. Once the second slot
 * passes halfway, the goal flag drops and slots fade out in the same order, each after its
 * predecessor falls to cSpeed2. The blend amounts are written to the materials at the end of every
 * frame.
 */
using UnityEngine;

public class Spacestation : MonoBehaviour
{
    /// <summary>
    /// The inspector value is replaced in Start by the current colour of slot 2 on the first
    /// renderer, so that colour becomes the "off" colour for all 24 slots.
    /// </summary>
    public Color defaultColor;
    public Color goalColor;
    /// <summary>
    /// Must hold at least six renderers, each with at least six materials, because Update writes
    /// material slots 2 to 5 on ren[0] through ren[5].
    /// </summary>
    public MeshRenderer[] ren;
    public float rotationSpeed = 5f;
    /// <summary>
    /// A one-shot trigger: the next Update consumes it, resets the whole wave and clears it again,
    /// so setting it mid-wave restarts the effect from the first slot.
    /// </summary>
    public bool goalEffect;

    /// <summary>
    /// Rise threshold: a slot starts ramping up only once the slot before it has reached 0.1.
    /// </summary>
    float cSpeed1 = 0.1f;
    /// <summary>
    /// Fade threshold: a slot starts ramping down only once the slot before it has dropped to 0.9
    /// or below.
    /// </summary>
    float cSpeed2 = 0.9f;
    /// <summary>
    /// True from a trigger until the second slot's blend reaches 0.5; while it is true, the fade
    /// section of Update is skipped entirely.
    /// </summary>
    bool goal;
    /// <summary>
    /// Blend amounts per slot, with 0 giving defaultColor and 1 giving goalColor; needs at least 24
    /// entries, since Update reads indices 0 to 23 every frame.
    /// </summary>
    public float[] cFloat;
    /// <summary>
    /// liN belongs to cFloat[N-1]: it is set when that value reaches 1 (li1 directly on trigger)
    /// and cleared when it fades back to 0, so it blocks the slot from rising again and is what
    /// allows it to fade.
    /// </summary>
    bool li1, li2, li3, li4, li5, li6, li7, li8, li9, li10, li11, li12, li13, li14, li15, li16, li17, li18, li19, li20, li21, li22, li23, li24;

    void Start()
    {
        // Reading materials gives this renderer its own material instances, so the colour changes
        // below affect only this object.
        defaultColor = ren[0].materials[2].color;
    }

    void Update()
    {
        // Turns about the local forward axis at rotationSpeed degrees per second, in the negative
        // direction; this runs every frame whether or not a wave is playing.
        transform.Rotate(Vector3.forward, Time.deltaTime * -rotationSpeed);

        if(goalEffect)
        {
            // Clearing every flag first lets a trigger that arrives mid-wave start cleanly, since
            // a leftover true flag would block its slot from rising.
            li1 = false;
            li2 = false;
            li3 = false;
            li4 = false;
            li5 = false;
            li6 = false;
            li7 = false;
            li8 = false;
            li9 = false;
            li10 = false;
            li11 = false;
            li12 = false;
            li13 = false;
            li14 = false;
            li15 = false;
            li16 = false;
            li17 = false;
            li18 = false;
            li19 = false;
            li20 = false;
            li21 = false;
            li22 = false;
            li23 = false;
            li24 = false;

            for (int i = 0; i < cFloat.Length; i++)
            {
                cFloat[i] = 0f;
            }
            // The first slot jumps straight to the goal colour with no ramp; every other slot
            // ramps from here.
            cFloat[0] = 1f;
            li1 = true;
            goal = true;
            // goal stays true, so nothing fades until the second slot has lit halfway.
            goalEffect = false;
        }

        // Each rise stage adds 3 per second, so a slot goes from 0 to 1 in about a third of a
        // second and is then clamped and flagged.
        if(cFloat[0] >= cSpeed1 && cFloat[1] < 1f && !li2)
        {
            cFloat[1] += Time.deltaTime * 3f;
            // This is the only place goal is cleared: at 0.5, about a sixth of a second after the
            // trigger, the fade section below starts working on the first slot.
            if(cFloat[1] >= 0.5f)
            {
                goal = false;
            }

            if(cFloat[1] >= 1f)
            {
                cFloat[1] = 1f;
                li2 = true;
            }
        }
        // Stages run in index order within one Update, so a slot can start in the same frame its
        // predecessor crosses 0.1. At 60 fps (step about 0.05) each slot lags its predecessor by
        // one frame; at 20 fps (step 0.15) every later slot starts in the same frame.
        if(cFloat[1] >= cSpeed1 && cFloat[2] < 1f && !li3)
        {
            cFloat[2] += Time.deltaTime * 3f;

            if(cFloat[2] >= 1f)
            {
                cFloat[2] = 1f;
                li3 = true;
            }
        }
        if(cFloat[2] >= cSpeed1 && cFloat[3] < 1f && !li4)
        {
            cFloat[3] += Time.deltaTime * 3f;

            if(cFloat[3] >= 1f)
            {
                cFloat[3] = 1f;
                li4 = true;
            }
        }
        if(cFloat[3] >= cSpeed1 && cFloat[4] < 1f && !li5)
        {
            cFloat[4] += Time.deltaTime * 3f;

            if(cFloat[4] >= 1f)
            {
                cFloat[4] = 1f;
                li5 = true;
            }
        }
        if(cFloat[4] >= cSpeed1 && cFloat[5] < 1f && !li6)
        {
            cFloat[5] += Time.deltaTime * 3f;

            if(cFloat[5] >= 1f)
            {
                cFloat[5] = 1f;
                li6 = true;
            }
        }
        if(cFloat[5] >= cSpeed1 && cFloat[6] < 1f && !li7)
        {
            cFloat[6] += Time.deltaTime * 3f;

            if(cFloat[6] >= 1f)
            {
                cFloat[6] = 1f;
                li7 = true;
            }
        }
        if(cFloat[6] >= cSpeed1 && cFloat[7] < 1f && !li8)
        {
            cFloat[7] += Time.deltaTime * 3f;

            if(cFloat[7] >= 1f)
            {
                cFloat[7] = 1f;
                li8 = true;
            }
        }
        if(cFloat[7] >= cSpeed1 && cFloat[8] < 1f && !li9)
        {
            cFloat[8] += Time.deltaTime * 3f;

            if(cFloat[8] >= 1f)
            {
                cFloat[8] = 1f;
                li9 = true;
            }
        }
        if(cFloat[8] >= cSpeed1 && cFloat[9] < 1f && !li10)
        {
            cFloat[9] += Time.deltaTime * 3f;

            if(cFloat[9] >= 1f)
            {
                cFloat[9] = 1f;
                li10 = true;
            }
        }
        if(cFloat[9] >= cSpeed1 && cFloat[10] < 1f && !li11)
        {
            cFloat[10] += Time.deltaTime * 3f;

            if(cFloat[10] >= 1f)
            {
                cFloat[10] = 1f;
                li11 = true;
            }
        }
        // From here on each stage is the same pattern, one index further along the chain.
        if(cFloat[10] >= cSpeed1 && cFloat[11] < 1f && !li12)
        {
            cFloat[11] += Time.deltaTime * 3f;

            if(cFloat[11] >= 1f)
            {
                cFloat[11] = 1f;
                li12 = true;
            }
        }
        if(cFloat[11] >= cSpeed1 && cFloat[12] < 1f && !li13)
        {
            cFloat[12] += Time.deltaTime * 3f;

            if(cFloat[12] >= 1f)
            {
                cFloat[12] = 1f;
                li13 = true;
            }
        }
        if(cFloat[12] >= cSpeed1 && cFloat[13] < 1f && !li14)
        {
            cFloat[13] += Time.deltaTime * 3f;

            if(cFloat[13] >= 1f)
            {
                cFloat[13] = 1f;
                li14 = true;
            }
        }
        if(cFloat[13] >= cSpeed1 && cFloat[14] < 1f && !li15)
        {
            cFloat[14] += Time.deltaTime * 3f;

            if(cFloat[14] >= 1f)
            {
                cFloat[14] = 1f;
                li15 = true;
            }
        }
        if(cFloat[14] >= cSpeed1 && cFloat[15] < 1f && !li16)
        {
            cFloat[15] += Time.deltaTime * 3f;

            if(cFloat[15] >= 1f)
            {
                cFloat[15] = 1f;
                li16 = true;
            }
        }
        if(cFloat[15] >= cSpeed1 && cFloat[16] < 1f && !li17)
        {
            cFloat[16] += Time.deltaTime * 3f;

            if(cFloat[16] >= 1f)
            {
                cFloat[16] = 1f;
                li17 = true;
            }
        }
        if(cFloat[16] >= cSpeed1 && cFloat[17] < 1f && !li18)
        {
            cFloat[17] += Time.deltaTime * 3f;

            if(cFloat[17] >= 1f)
            {
                cFloat[17] = 1f;
                li18 = true;
            }
        }
        if(cFloat[17] >= cSpeed1 && cFloat[18] < 1f && !li19)
        {
            cFloat[18] += Time.deltaTime * 3f;

            if(cFloat[18] >= 1f)
            {
                cFloat[18] = 1f;
                li19 = true;
            }
        }
        if(cFloat[18] >= cSpeed1 && cFloat[19] < 1f && !li20)
        {
            cFloat[19] += Time.deltaTime * 3f;

            if(cFloat[19] >= 1f)
            {
                cFloat[19] = 1f;
                li20 = true;
            }
        }
        if(cFloat[19] >= cSpeed1 && cFloat[20] < 1f && !li21)
        {
            cFloat[20] += Time.deltaTime * 3f;

            if(cFloat[20] >= 1f)
            {
                cFloat[20] = 1f;
                li21 = true;
            }
        }
        if(cFloat[20] >= cSpeed1 && cFloat[21] < 1f && !li22)
        {
            cFloat[21] += Time.deltaTime * 3f;

            if(cFloat[21] >= 1f)
            {
                cFloat[21] = 1f;
                li22 = true;
            }
        }
        if(cFloat[21] >= cSpeed1 && cFloat[22] < 1f && !li23)
        {
            cFloat[22] += Time.deltaTime * 3f;

            if(cFloat[22] >= 1f)
            {
                cFloat[22] = 1f;
                li23 = true;
            }
        }
        // The last stage: nothing depends on cFloat[23] reaching 0.1, so the rise wave ends once
        // this slot is full.
        if(cFloat[22] >= cSpeed1 && cFloat[23] < 1f && !li24)
        {
            cFloat[23] += Time.deltaTime * 3f;

            if(cFloat[23] >= 1f)
            {
                cFloat[23] = 1f;
                li24 = true;
            }
        }
        
        // Fade section, run only after goal has been cleared. It mirrors the rise chain with the
        // same rate of 3 per second.
        if(!goal)
        {
            // The first slot fades from 1 as soon as goal drops. The value can overshoot below 0
            // within a frame before being clamped, and clearing li1 is what stops further fading.
            if(cFloat[0] >= 0f && li1)
            {
                cFloat[0] -= Time.deltaTime * 3f;
                
                if(cFloat[0] <= 0f)
                {
                    cFloat[0] = 0f;
                    li1 = false;
                }
            }
            // A slot fades only after it has fully lit (li2 true) and its predecessor has dropped
            // to 0.9. For example, cFloat[0] reaches 0.9 about 0.03 s after goal clears, at
            // roughly 0.2 s, but cFloat[1] reaches 1 only at about 0.33 s, so it starts fading
            // then.
            if(cFloat[0] <= cSpeed2 && cFloat[1] >= 0f && li2)
            {
                cFloat[1] -= Time.deltaTime * 3f;
                
                if(cFloat[1] <= 0f)
                {
                    cFloat[1] = 0f;
                    li2 = false;
                }
            }
            if(cFloat[1] <= cSpeed2 && cFloat[2] >= 0f && li3)
            {
                cFloat[2] -= Time.deltaTime * 3f;
                
                if(cFloat[2] <= 0f)
                {
                    cFloat[2] = 0f;
                    li3 = false;
                }
            }
            if(cFloat[2] <= cSpeed2 && cFloat[3] >= 0f && li4)
            {
                cFloat[3] -= Time.deltaTime * 3f;
                
                if(cFloat[3] <= 0f)
                {
                    cFloat[3] = 0f;
                    li4 = false;
                }
            }
            if(cFloat[3] <= cSpeed2 && cFloat[4] >= 0f && li5)
            {
                cFloat[4] -= Time.deltaTime * 3f;
                
                if(cFloat[4] <= 0f)
                {
                    cFloat[4] = 0f;
                    li5 = false;
                }
            }
            if(cFloat[4] <= cSpeed2 && cFloat[5] >= 0f && li6)
            {
                cFloat[5] -= Time.deltaTime * 3f;
                
                if(cFloat[5] <= 0f)
                {
                    cFloat[5] = 0f;
                    li6 = false;
                }
            }
            if(cFloat[5] <= cSpeed2 && cFloat[6] >= 0f && li7)
            {
                cFloat[6] -= Time.deltaTime * 3f;
                
                if(cFloat[6] <= 0f)
                {
                    cFloat[6] = 0f;
                    li7 = false;
                }
            }
            if(cFloat[6] <= cSpeed2 && cFloat[7] >= 0f && li8)
            {
                cFloat[7] -= Time.deltaTime * 3f;
                
                if(cFloat[7] <= 0f)
                {
                    cFloat[7] = 0f;
                    li8 = false;
                }
            }
            if(cFloat[7] <= cSpeed2 && cFloat[8] >= 0f && li9)
            {
                cFloat[8] -= Time.deltaTime * 3f;
                
                if(cFloat[8] <= 0f)
                {
                    cFloat[8] = 0f;
                    li9 = false;
                }
            }
            if(cFloat[8] <= cSpeed2 && cFloat[9] >= 0f && li10)
            {
                cFloat[9] -= Time.deltaTime * 3f;
                
                if(cFloat[9] <= 0f)
                {
                    cFloat[9] = 0f;
                    li10 = false;
                }
            }
            if(cFloat[9] <= cSpeed2 && cFloat[10] >= 0f && li11)
            {
                cFloat[10] -= Time.deltaTime * 3f;
                
                if(cFloat[10] <= 0f)
                {
                    cFloat[10] = 0f;
                    li11 = false;
                }
            }
            // Same fade pattern continues down the chain, each slot waiting on the one before it.
            if(cFloat[10] <= cSpeed2 && cFloat[11] >= 0f && li12)
            {
                cFloat[11] -= Time.deltaTime * 3f;
                
                if(cFloat[11] <= 0f)
                {
                    cFloat[11] = 0f;
                    li12 = false;
                }
            }
            if(cFloat[11] <= cSpeed2 && cFloat[12] >= 0f && li13)
            {
                cFloat[12] -= Time.deltaTime * 3f;
                
                if(cFloat[12] <= 0f)
                {
                    cFloat[12] = 0f;
                    li13 = false;
                }
            }
            if(cFloat[12] <= cSpeed2 && cFloat[13] >= 0f && li14)
            {
                cFloat[13] -= Time.deltaTime * 3f;
                
                if(cFloat[13] <= 0f)
                {
                    cFloat[13] = 0f;
                    li14 = false;
                }
            }
            if(cFloat[13] <= cSpeed2 && cFloat[14] >= 0f && li15)
            {
                cFloat[14] -= Time.deltaTime * 3f;
                
                if(cFloat[14] <= 0f)
                {
                    cFloat[14] = 0f;
                    li15 = false;
                }
            }
            if(cFloat[14] <= cSpeed2 && cFloat[15] >= 0f && li16)
            {
                cFloat[15] -= Time.deltaTime * 3f;
                
                if(cFloat[15] <= 0f)
                {
                    cFloat[15] = 0f;
                    li16 = false;
                }
            }
            if(cFloat[15] <= cSpeed2 && cFloat[16] >= 0f && li17)
            {
                cFloat[16] -= Time.deltaTime * 3f;
                
                if(cFloat[16] <= 0f)
                {
                    cFloat[16] = 0f;
                    li17 = false;
                }
            }
            if(cFloat[16] <= cSpeed2 && cFloat[17] >= 0f && li18)
            {
                cFloat[17] -= Time.deltaTime * 3f;
                
                if(cFloat[17] <= 0f)
                {
                    cFloat[17] = 0f;
                    li18 = false;
                }
            }
            if(cFloat[17] <= cSpeed2 && cFloat[18] >= 0f && li19)
            {
                cFloat[18] -= Time.deltaTime * 3f;
                
                if(cFloat[18] <= 0f)
                {
                    cFloat[18] = 0f;
                    li19 = false;
                }
            }
            if(cFloat[18] <= cSpeed2 && cFloat[19] >= 0f && li20)
            {
                cFloat[19] -= Time.deltaTime * 3f;
                
                if(cFloat[19] <= 0f)
                {
                    cFloat[19] = 0f;
                    li20 = false;
                }
            }
            if(cFloat[19] <= cSpeed2 && cFloat[20] >= 0f && li21)
            {
                cFloat[20] -= Time.deltaTime * 3f;
                
                if(cFloat[20] <= 0f)
                {
                    cFloat[20] = 0f;
                    li21 = false;
                }
            }
            if(cFloat[20] <= cSpeed2 && cFloat[21] >= 0f && li22)
            {
                cFloat[21] -= Time.deltaTime * 3f;
                
                if(cFloat[21] <= 0f)
                {
                    cFloat[21] = 0f;
                    li22 = false;
                }
            }
            if(cFloat[21] <= cSpeed2 && cFloat[22] >= 0f && li23)
            {
                cFloat[22] -= Time.deltaTime * 3f;
                
                if(cFloat[22] <= 0f)
                {
                    cFloat[22] = 0f;
                    li23 = false;
                }
            }
            // The last fade stage; once cFloat[23] is back at 0 and li24 is cleared, every slot is
            // at the default colour until the next trigger.
            if(cFloat[22] <= cSpeed2 && cFloat[23]>= 0f && li24)
            {
                cFloat[23] -= Time.deltaTime * 3f;
                
                if(cFloat[23] <= 0f)
                {
                    cFloat[23] = 0f;
                    li24 = false;
                }
            }
        }

        // Applied every frame, even when no wave is playing. Color.Lerp clamps its blend to 0–1.
        // The blend index is renderer index times four plus (material slot minus 2), so cFloat[0]
        // to cFloat[3] drive slots 2–5 of ren[0].
        ren[0].materials[2].color = Color.Lerp(defaultColor, goalColor, cFloat[0]);
        ren[0].materials[3].color = Color.Lerp(defaultColor, goalColor, cFloat[1]);
        ren[0].materials[4].color = Color.Lerp(defaultColor, goalColor, cFloat[2]);
        ren[0].materials[5].color = Color.Lerp(defaultColor, goalColor, cFloat[3]);
        // Second renderer: cFloat[4] to cFloat[7], continuing the wave order from where ren[0]
        // stops.
        ren[1].materials[2].color = Color.Lerp(defaultColor, goalColor, cFloat[4]);
        ren[1].materials[3].color = Color.Lerp(defaultColor, goalColor, cFloat[5]);
        ren[1].materials[4].color = Color.Lerp(defaultColor, goalColor, cFloat[6]);
        ren[1].materials[5].color = Color.Lerp(defaultColor, goalColor, cFloat[7]);
        ren[2].materials[2].color = Color.Lerp(defaultColor, goalColor, cFloat[8]);
        ren[2].materials[3].color = Color.Lerp(defaultColor, goalColor, cFloat[9]);
        ren[2].materials[4].color = Color.Lerp(defaultColor, goalColor, cFloat[10]);
        ren[2].materials[5].color = Color.Lerp(defaultColor, goalColor, cFloat[11]);
        // Fourth renderer: cFloat[12] to cFloat[15].
        ren[3].materials[2].color = Color.Lerp(defaultColor, goalColor, cFloat[12]);
        ren[3].materials[3].color = Color.Lerp(defaultColor, goalColor, cFloat[13]);
        ren[3].materials[4].color = Color.Lerp(defaultColor, goalColor, cFloat[14]);
        ren[3].materials[5].color = Color.Lerp(defaultColor, goalColor, cFloat[15]);
        ren[4].materials[2].color = Color.Lerp(defaultColor, goalColor, cFloat[16]);
        ren[4].materials[3].color = Color.Lerp(defaultColor, goalColor, cFloat[17]);
        ren[4].materials[4].color = Color.Lerp(defaultColor, goalColor, cFloat[18]);
        ren[4].materials[5].color = Color.Lerp(defaultColor, goalColor, cFloat[19]);
        // Sixth renderer: cFloat[20] to cFloat[23], the last slots to light and the last to fade.
        ren[5].materials[2].color = Color.Lerp(defaultColor, goalColor, cFloat[20]);
        ren[5].materials[3].color = Color.Lerp(defaultColor, goalColor, cFloat[21]);
        ren[5].materials[4].color = Color.Lerp(defaultColor, goalColor, cFloat[22]);
        ren[5].materials[5].color = Color.Lerp(defaultColor, goalColor, cFloat[23]);
    }
}
