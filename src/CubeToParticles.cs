/*
 * Turns a placed part into particles: replaceHandler emits numberOfSeparateParts particles for
 * each cell vector of the part's current rotation. It then places each particle on the ring at
 * that cell's world position, turns it to follow the circle and colours it from the part mesh.
 * Copies whose index has an entry in randomSeeds get a seed drawn from that entry, so copies of
 * one cell can look different. Particles finds the ParticleSystem on the same GameObject when none
 * is assigned.
 */
using UnityEngine;
using AdvancedInspector;

public class CubeToParticles : Singleton<CubeToParticles> {
	
    [SerializeField]
    public RandomSeed[] randomSeeds;

	public ParticleSystem particles;
    public uint[] findHelper;

    ParticleSystem.Particle[] parts;

    public float rotationOffset = 90, rotationMultiplier = -1;
    public float radiusOffset = -0.5f;
    public float heightOffset = 0.5f;
    public float posAngleOffset = 0.065f;

    public ParticleSystem Particles
    {
        get
        {
            if (particles == null)
            {
                particles = GetComponent<ParticleSystem>();
            }
            return particles;
        }
    }

    public PartHandler testHandler;

    public int numberOfSeparateParts = 3;

	// Use this for initialization
	void Start () {
	
	}

    [Inspect]
    void testReplacePartHandler()
    {
        replaceHandler(testHandler);
    }

    public void replaceHandler(PartHandler handler)
    {
        // One vector per cell: x is rounded and added to the handler's step position, and y is
        // added to its height.
        Vector2[] vectors = handler.part.vectors[handler.rotation];
        Particles.Emit(vectors.Length*numberOfSeparateParts);
        // Emits first and then reads all live particles back; the freshly emitted ones come last,
        // from index first on, and are overwritten below.
        parts = new ParticleSystem.Particle[Particles.particleCount];
        // Example: 4 cells with 3 separate parts emit 12 particles; if 20 are then alive, first is
        // 8.
        int first = Particles.GetParticles(parts) - vectors.Length*numberOfSeparateParts;

        for(int i = 0; i< vectors.Length;i++)
        {
            float angle = CollisionResolver.getPositionAngle(handler.position + Mathf.RoundToInt(vectors[i].x)) + posAngleOffset;
            // radiusOffset pulls the particles in from the level radius and heightOffset lifts
            // them; the defaults are -0.5 and 0.5.
            Vector3 pos = CollisionResolver.toWorldPos(angle, handler.transform.position.y + vectors[i].y + heightOffset, Singleton<Level>.Instance.radius + radiusOffset);

            Color color = handler.part.meshes[handler.rotation].colors[0]; //<- by appere only the first

            for (int j = 0; j < numberOfSeparateParts; j++)
            {
                // The particles for vector i take up the block i*numberOfSeparateParts through
                // i*numberOfSeparateParts+numberOfSeparateParts-1 after first.
                int partIndex = first + i * numberOfSeparateParts + j;
                parts[partIndex].position = pos;
                // With the defaults, multiplier -1 and offset 90, an angle of 30 gives a Y
                // rotation of 60.
                parts[partIndex].rotation3D = new Vector3(0, angle * rotationMultiplier + rotationOffset, 0);
                parts[partIndex].startSize = 1;
                parts[partIndex].startColor = color;
                // Copies past the end of randomSeeds keep the seed the emitter gave them.
                if (randomSeeds.Length>j)
                {
                    uint randomSeed = randomSeeds[j].seeds[Random.Range(0, randomSeeds[j].seeds.Length)];
                    parts[partIndex].randomSeed = randomSeed;
                }
            }
        }
        // Writes the whole array back, so the older particles before first are kept unchanged.
        Particles.SetParticles(parts,parts.Length);
    }

    private void emit(RoundVector position)
    {
        var pos = position.GetVector();
        for (int i = 0; i < 3;i++)
        {
            ParticleSystem.EmitParams parameters = new ParticleSystem.EmitParams();
            parameters.position = pos;
            parameters.startColor = Color.white;
            parameters.startLifetime = 1;
            parameters.startSize = 1;
            Particles.Emit(parameters,1);
        }
    }

    /// <summary>
    /// One list of seeds for each copy index j, editable in the inspector.
    /// </summary>
    [System.Serializable]
    public struct RandomSeed{
        public uint[] seeds;
    }
}
