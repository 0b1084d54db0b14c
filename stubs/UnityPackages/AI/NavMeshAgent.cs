// Stand-in for UnityEngine.AI.NavMeshAgent (Unity AI navigation): walks straight to its destination at its speed; no navmesh.
namespace UnityEngine.AI
{
    /// <summary>A MonoBehaviour here (a Behaviour in Unity) so that it gets Update: each frame it moves its transform
    /// toward the destination by speed * deltaTime, unless stopped.</summary>
    public class NavMeshAgent : MonoBehaviour
    {
        bool hasPath;
        Vector3 target;
        public float speed { get; set; } = 3.5f;
        public bool isStopped { get; set; }
        public Vector3 velocity { get; private set; }
        /// <summary>Paths are straight lines, computed at once.</summary>
        public bool pathPending => false;
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0f;
        public Vector3 destination { get => hasPath ? target : transform.position; set => SetDestination(value); }
        public bool SetDestination(Vector3 target) { this.target = target; hasPath = true; return true; }

        void Update()
        {
            var from = transform.position;
            if (!hasPath || isStopped || from == target) { velocity = Vector3.zero; return; }
            transform.position = Vector3.MoveTowards(from, target, speed * Time.deltaTime);
            velocity = Time.deltaTime > 0f ? (transform.position - from) / Time.deltaTime : Vector3.zero;
        }
    }
}
