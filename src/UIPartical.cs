/*
 * Draws the live particles of the ParticleSystem on its own GameObject as UI quads inside this
 * Image, one sprite-sized quad per particle. Update marks the graphic dirty every frame, so
 * OnPopulateMesh rebuilds the mesh from the current particles. Begin starts the effect together
 * with an Animator found on this object or a parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPartical : Image
{
    private Animator _Animator;
    public Animator Animator
    {
        get
        {
            if (_Animator == null)
            {
                // Looked up lazily and cached; GetComponentInParent also checks this GameObject.
                _Animator = GetComponentInParent<Animator>();
            }

            return _Animator;
        }
        set { _Animator = value; }
    }

    private ParticleSystem _ParticleSystem;
    public ParticleSystem ParticleSystem
    {
        get
        {
            if (_ParticleSystem == null)
                _ParticleSystem = GetComponent<ParticleSystem>();

            return _ParticleSystem;
        }
        set { _ParticleSystem = value; }
    }

    void Update()
    {
		this.SetAllDirty();
    }

    public void Begin()
    {
        if (Animator == null ||
            ParticleSystem == null)
        {
            return;
        }

        // The trigger is set only once the Animator is initialized; the particles play regardless.
        if (Animator.isInitialized)
            Animator.SetTrigger("Play");

        ParticleSystem.Play();
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        if (ParticleSystem == null)
        {
            Debug.Log("There is no ParticalSystem");
            return;
        }

        toFill.Clear();

        // The array is sized to particleCount, so GetParticles copies every live particle.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ParticleSystem.particleCount];

        ParticleSystem.GetParticles(particles);

        for (int i = 0; i < particles.Length; i++)
        {
            DrawParticle(toFill, particles[i]);
        }
    }

    protected void DrawParticle(VertexHelper toFill, ParticleSystem.Particle particle)
    {
        UIVertex[] quad = new UIVertex[4];

        Vector3 up = new Vector3(0, 1, 0);

        Vector3 right = new Vector3(1, 0, 0);

        // Near-zero rotations keep the unrotated axes. Rotation is in degrees, and particle is a
        // copy, so converting it to radians here leaves the system untouched. At 90 degrees, up
        // becomes (-1, 0, 0) and right becomes (0, 1, 0).
        if (System.Math.Abs(particle.rotation) > 0.0005f)
        {

            particle.rotation *= Mathf.Deg2Rad;
            up = new Vector3(-Mathf.Sin(particle.rotation), Mathf.Cos(particle.rotation), 0);
            right = new Vector3(Mathf.Cos(particle.rotation), Mathf.Sin(particle.rotation), 0);
        }

        // Half-extents are the sprite's pixel size divided by 50; a 100 by 50 sprite gives offsets
        // of 2 along right and 1 along up.
        quad[0].position = particle.position + up * sprite.rect.height / 50 - right * sprite.rect.width / 50;
        quad[1].position = particle.position + up * sprite.rect.height / 50 + right * sprite.rect.width / 50;
        quad[2].position = particle.position - up * sprite.rect.height / 50 + right * sprite.rect.width / 50;
        quad[3].position = particle.position - up * sprite.rect.height / 50 - right * sprite.rect.width / 50;

        quad[0].color = particle.GetCurrentColor(ParticleSystem);
        quad[1].color = particle.GetCurrentColor(ParticleSystem);
        quad[2].color = particle.GetCurrentColor(ParticleSystem);
        quad[3].color = particle.GetCurrentColor(ParticleSystem);

        // Corners go top-left, top-right, bottom-right, bottom-left, each mapped to the full 0 to
        // 1 texture range.
        quad[0].uv0 = new Vector2(0, 1);
        quad[1].uv0 = new Vector2(1, 1);
        quad[2].uv0 = new Vector2(1, 0);
        quad[3].uv0 = new Vector2(0, 0);


        toFill.AddUIVertexQuad(quad);

    }


}
