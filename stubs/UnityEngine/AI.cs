// Stand-in for the Unity engine (UnityEngine.AI): NavMeshAgent and NavMeshObstacle as plain state (there is no navigation mesh; agents do not move).
namespace UnityEngine.AI
{
    public enum NavMeshObstacleShape
    {
        Capsule = 0,
        Box = 1
    }

    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0,
        HighQualityObstacleAvoidance = 4
    }

    public class NavMeshAgent : Behaviour
    {
        private bool m_hasDestination;
        private Vector3 m_destination;

        public float radius = 0.5f;
        public float speed = 3.5f;
        public float baseOffset;
        public float acceleration = 8f;
        public float angularSpeed = 120f;
        public bool autoRepath = true;
        public bool isStopped;
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

        // The agent's own position until a destination is set.
        public Vector3 destination
        {
            get { return m_hasDestination ? m_destination : transform.position; }
            set
            {
                m_destination = value;
                m_hasDestination = true;
            }
        }

        // The whole world counts as walkable: an enabled agent on an active object is on the mesh.
        public bool isOnNavMesh
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public NavMeshObstacleShape shape = NavMeshObstacleShape.Box;
        public float radius = 0.5f;
        public float height = 2f;
        public bool carving;
        public bool carveOnlyStationary = true;
        public float carvingMoveThreshold = 0.1f;
        public float carvingTimeToStationary = 0.5f;
    }
}
