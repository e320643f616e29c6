/*
 * Drives a per-instance copy of a squiggle material on this object's sprite renderer or mesh
 * renderer. It steps the _Offset vector at most once per frameTime, so the wobble moves at a low,
 * fixed rate. Awake sets the textures, the RAMP_ON keyword and the sprite bounds, and picks a
 * random phase from offsetRange. Update writes the scroll position and squigglePower, and DOPower
 * tweens the power.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace Mivitec
{
public class Squiggler : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;
    public Vector2 textureScrollSpeed = Vector2.one;
    public Vector2 squigglePower = Vector2.one * 0.1f;
    public Vector2 offsetRange;
    [Range(0f, 3)] public float frameTime = 0.1f;
    public float offset = 0;
    public Texture2D squiggleMap;
    public Texture2D squiggleRamp;
    public Material mat;
    public bool updateBounds;

    private float GetTime() => Time.time;
    private float lastUpdate = 0;

    private void Awake()
    {
        // The copy keeps changes from reaching the shared material asset or other squigglers.
        mat = Instantiate(mat);
        if (squiggleMap != null)
            mat.SetTexture("_SquiggleMap", squiggleMap);
        if (squiggleRamp != null)
        {
            mat.EnableKeyword("RAMP_ON");
            mat.SetTexture("_SquiggleRamp", squiggleRamp);
        }
        if ((spriteRenderer = GetComponent<SpriteRenderer>()) != null)
        {
            if (spriteRenderer.sprite != null)
                mat.SetBounds(spriteRenderer.sprite);
            spriteRenderer.material = mat;
        }
        else
        {
            GetComponent<MeshRenderer>().material = mat;
        }
        lastUpdate = GetTime();
        // For example, offsetRange (2, 5) gives a phase between 2 and 5.
        offset = UnityEngine.Random.value * (offsetRange.y - offsetRange.x) + offsetRange.x;
    }
    private void Update()
    {
        if (updateBounds && spriteRenderer.sprite != null)
            mat.SetBounds(spriteRenderer.sprite);
        var t = GetTime();
        if (t - lastUpdate >= frameTime)
        {
            lastUpdate = t;
            mat.SetVector("_Offset",
                (new Vector4
                (
                    (t + offset) * textureScrollSpeed.x,
                    (t + offset) * textureScrollSpeed.y,
                    squigglePower.x,
                    squigglePower.y
                ))
            );
        }
        
    }

    public void ForceUpdate()
    {
        // Moving lastUpdate back 60 seconds makes Update's frameTime check pass for any frameTime
        // under 60.
        lastUpdate = Time.time - 60;
        Update();
    }

    public Tweener DOPower(Vector2 to, float duration)
    {
        // Kills any earlier tween targeting this component first, so only one power tween runs at
        // a time.
        DOTween.Kill(this);
        return DOTween.To
        (
			() => squigglePower,
			v => squigglePower = v,
			to,
			duration
		)
        .SetTarget(this);
    }
}

}
