// Stand-in for Unity's ParticleSystem, Terrain and TerrainData (Unity engine): the state scripts set and read back.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool loop = true;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public MainModule main => new MainModule(this);
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) => this.system = system;
            public bool loop { get => system.loop; set => system.loop = value; }
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        /// <summary>The stand-in holds no heightmap: the ground is flat at the terrain's height.</summary>
        public float SampleHeight(Vector3 worldPosition) => 0f;
    }

    public class TerrainLayer : Object { public Texture2D diffuseTexture { get; set; } }

    public class TerrainData : Object
    {
        float[,,] alphamaps = new float[0, 0, 0];
        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
        public TerrainLayer[] terrainLayers { get; set; } = new TerrainLayer[0];
        public int alphamapWidth => alphamaps.GetLength(1);
        public int alphamapHeight => alphamaps.GetLength(0);
        /// <summary>The texture weights [y, x, layer] of a block of the alphamap.</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            var r = new float[height, width, alphamaps.GetLength(2)];
            for (int j = 0; j < height; j++) for (int i = 0; i < width; i++) for (int l = 0; l < r.GetLength(2); l++) r[j, i, l] = alphamaps[y + j, x + i, l];
            return r;
        }
        /// <summary>Host-side: writes a block of texture weights at (x, y); the map grows to hold it.</summary>
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            int h = System.Math.Max(alphamapHeight, y + map.GetLength(0)), w = System.Math.Max(alphamapWidth, x + map.GetLength(1)), n = System.Math.Max(alphamaps.GetLength(2), map.GetLength(2));
            var grown = new float[h, w, n];
            for (int j = 0; j < alphamapHeight; j++) for (int i = 0; i < alphamapWidth; i++) for (int l = 0; l < alphamaps.GetLength(2); l++) grown[j, i, l] = alphamaps[j, i, l];
            for (int j = 0; j < map.GetLength(0); j++) for (int i = 0; i < map.GetLength(1); i++) for (int l = 0; l < map.GetLength(2); l++) grown[y + j, x + i, l] = map[j, i, l];
            alphamaps = grown;
        }
    }
}
