// Stand-in for the A* Pathfinding Project (Pathfinding, Pathfinding.RVO): no grid search — agents move straight toward their
// destination at their speed, local-avoidance agents keeping clear of each other; graphs keep their settings (read from the
// game's graph data) and answer nearest-node queries.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Pathfinding;
using UnityEngine;

/// <summary>The scene's pathfinding system (global namespace, as in the package): its graphs, their work items, nearest-node queries.</summary>
[StandIn.System]
public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public PathLog logPathResults = PathLog.Normal;

    [NonSerialized] AstarData m_Data;
    readonly List<Action> m_WorkItems = new List<Action>();

    static AstarPath()
    {
        Runtime.s_ResetHandlers.Add(() => active = null);
    }

    public AstarData data => m_Data ??= new AstarData();
    public NavGraph[] graphs => data.graphs;

    void Awake() => active = this;

    void OnDestroy()
    {
        if (ReferenceEquals(active, this)) active = null;
    }

    void Update() => FlushWorkItems();

    /// <summary>Queues work that changes the graphs; it runs in AstarPath's next Update or at FlushWorkItems.</summary>
    public void AddWorkItem(Action callback) => m_WorkItems.Add(callback);

    public void FlushWorkItems()
    {
        while (m_WorkItems.Count > 0)
        {
            var item = m_WorkItems[0];
            m_WorkItems.RemoveAt(0);
            item();
        }
    }

    /// <summary>The stand-in keeps no nodes (agents ignore walkability), so a graph update changes nothing.</summary>
    public void UpdateGraphs(GraphUpdateObject ob) { }

    public NNInfo GetNearest(Vector3 position) => GetNearest(position, NNConstraint.None);

    /// <summary>The closest node of the graphs the constraint allows; with no such graph, the point itself.</summary>
    public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
    {
        NNInfo best = new NNInfo(position, false);
        float bestDist = float.PositiveInfinity;
        foreach (var g in graphs)
        {
            if (constraint != null && !constraint.SuitableGraph((int)g.graphIndex, g)) continue;
            var info = g.GetNearest(position, constraint);
            if (!info.m_Found) continue;
            float d = (info.position - position).sqrMagnitude;
            if (d < bestDist)
            {
                bestDist = d;
                best = info;
            }
        }
        return best;
    }
}

namespace Pathfinding
{
    public enum PathLog { None, Normal, Heavy, InGame, OnlyErrors }

    public delegate void OnPathDelegate(Path p);

    public class AstarData
    {
        public NavGraph[] graphs = new NavGraph[0];

        public GridGraph gridGraph => graphs.OfType<GridGraph>().FirstOrDefault();

        /// <summary>Adds the graphs of serialized graph data: the package's zip (meta.json and graphN.json), or a JSON array of graphs.</summary>
        public void DeserializeGraphsAdditive(byte[] bytes)
        {
            var list = graphs.ToList();
            foreach (var g in GraphFile.Read(bytes))
            {
                g.graphIndex = (uint)list.Count;
                list.Add(g);
            }
            graphs = list.ToArray();
        }

        public bool RemoveGraph(NavGraph graph)
        {
            int index = Array.IndexOf(graphs, graph);
            if (index < 0) return false;
            graphs = graphs.Where(g => g != graph).ToArray();
            for (int i = 0; i < graphs.Length; i++) graphs[i].graphIndex = (uint)i;
            return true;
        }
    }

    static class GraphFile
    {
        internal static List<NavGraph> Read(byte[] bytes)
        {
            var result = new List<NavGraph>();
            if (bytes == null || bytes.Length == 0) return result;
            try
            {
                if (bytes.Length > 1 && bytes[0] == 'P' && bytes[1] == 'K')
                {
                    using var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read);
                    JArray typeNames = null;
                    var meta = zip.GetEntry("meta.json");
                    if (meta != null) typeNames = JObject.Parse(ReadEntry(meta))["typeNames"] as JArray;
                    for (int i = 0; ; i++)
                    {
                        var entry = zip.GetEntry($"graph{i}.json");
                        if (entry == null) break;
                        var json = JObject.Parse(ReadEntry(entry));
                        string type = typeNames != null && i < typeNames.Count ? (string)typeNames[i] : null;
                        var g = Create(type, json);
                        if (g != null) result.Add(g);
                    }
                }
                else
                {
                    var token = JToken.Parse(Encoding.UTF8.GetString(bytes));
                    var items = token is JArray a ? a : token["graphs"] as JArray ?? new JArray(token);
                    foreach (JObject json in items.OfType<JObject>())
                    {
                        var g = Create((string)(json["$type"] ?? json["type"]), json);
                        if (g != null) result.Add(g);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning($"A* graph data could not be read: {e.Message}");
            }
            return result;
        }

        static string ReadEntry(ZipArchiveEntry e)
        {
            using var r = new StreamReader(e.Open());
            return r.ReadToEnd();
        }

        static NavGraph Create(string type, JObject json)
        {
            string shortName = type?.Split(',')[0].Split('.').Last().Trim();
            if (shortName != "GridGraph" && !(shortName == null && json["nodeSize"] != null))
            {
                Debug.LogWarning($"A* graph of type {type ?? "?"} is not supported by the stand-in; skipped");
                return null;
            }
            return new GridGraph
            {
                name = (string)json["name"] ?? "",
                center = Vec(json["center"]),
                rotation = Vec(json["rotation"]),
                nodeSize = (float?)json["nodeSize"] ?? 1f,
                width = (int?)json["width"] ?? 0,
                depth = (int?)json["depth"] ?? 0,
                aspectRatio = (float?)json["aspectRatio"] ?? 1f,
            };
        }

        static Vector3 Vec(JToken t) => t is JObject o ? new Vector3((float?)o["x"] ?? 0f, (float?)o["y"] ?? 0f, (float?)o["z"] ?? 0f) : Vector3.zero;
    }

    public abstract class NavGraph
    {
        public string name = "";
        public uint graphIndex;

        public virtual NNInfo GetNearest(Vector3 position, NNConstraint constraint = null) => new NNInfo(position, false);
    }

    /// <summary>A grid of width × depth square nodes of nodeSize, centred on center and turned by rotation (Euler angles).</summary>
    public class GridGraph : NavGraph
    {
        public Vector3 center;
        public Vector3 rotation;
        public float nodeSize = 1f;
        public float aspectRatio = 1f;
        public int width;
        public int depth;

        public void RelocateNodes(Vector3 center, Quaternion rotation, float nodeSize, float aspectRatio = 1f, float isometricAngle = 0f)
        {
            this.center = center;
            this.rotation = rotation.eulerAngles;
            this.nodeSize = nodeSize;
            this.aspectRatio = aspectRatio;
        }

        public override NNInfo GetNearest(Vector3 position, NNConstraint constraint = null)
        {
            if (width <= 0 || depth <= 0 || nodeSize <= 0f) return new NNInfo(position, false);
            Quaternion rot = Quaternion.Euler(rotation);
            Vector3 local = Quaternion.Inverse(rot) * (position - center);
            float nodeW = nodeSize * aspectRatio;
            int x = Mathf.Clamp(Mathf.FloorToInt(local.x / nodeW + width * 0.5f), 0, width - 1);
            int z = Mathf.Clamp(Mathf.FloorToInt(local.z / nodeSize + depth * 0.5f), 0, depth - 1);
            var node = new Vector3((x + 0.5f - width * 0.5f) * nodeW, 0f, (z + 0.5f - depth * 0.5f) * nodeSize);
            return new NNInfo(center + rot * node, true);
        }
    }

    public struct NNInfo
    {
        public readonly Vector3 position;
        internal readonly bool m_Found;

        internal NNInfo(Vector3 position, bool found)
        {
            this.position = position;
            m_Found = found;
        }
    }

    public struct GraphMask
    {
        public int value;

        public GraphMask(int value) => this.value = value;

        public static GraphMask everything => new GraphMask(-1);

        public bool Contains(int graphIndex) => ((value >> graphIndex) & 1) != 0;

        public static implicit operator int(GraphMask mask) => mask.value;
        public static implicit operator GraphMask(int mask) => new GraphMask(mask);
    }

    public class NNConstraint
    {
        public GraphMask graphMask = -1;
        public bool constrainWalkability = true;
        public bool walkable = true;

        public static NNConstraint Default => new NNConstraint();
        public static NNConstraint None => new NNConstraint { constrainWalkability = false };

        public virtual bool SuitableGraph(int graphIndex, NavGraph graph) => graphMask.Contains(graphIndex);
    }

    public class GraphUpdateObject
    {
        public Bounds bounds;
        public bool updatePhysics = true;
        public bool modifyWalkability;
        public bool setWalkability;

        public GraphUpdateObject() { }
        public GraphUpdateObject(Bounds b) => bounds = b;
    }

    public class Path
    {
        public bool error;
        public string errorLog = "";
        public List<Vector3> vectorPath = new List<Vector3>();
        public OnPathDelegate callback;
        internal bool m_Done;

        public bool IsDone() => m_Done;
    }

    public class ABPath : Path
    {
        public Vector3 startPoint;
        public Vector3 endPoint;

        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null) =>
            new ABPath { startPoint = start, endPoint = end, callback = callback };
    }

    /// <summary>Finds paths for its GameObject: a path is the straight line from start to end, complete as soon as it is asked for.</summary>
    public class Seeker : MonoBehaviour
    {
        public GraphMask graphMask = GraphMask.everything;
        public int traversableTags = -1;
        public OnPathDelegate pathCallback;

        Path m_Path;

        public bool IsDone() => m_Path == null || m_Path.IsDone();

        public Path GetCurrentPath() => m_Path;

        public Path StartPath(Vector3 start, Vector3 end) => StartPath(start, end, null);

        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback) => StartPath(ABPath.Construct(start, end, null), callback);

        public Path StartPath(Path p, OnPathDelegate callback = null)
        {
            m_Path = p;
            p.callback = callback ?? pathCallback;
            if (AstarPath.active == null)
            {
                p.error = true;
                p.errorLog = "There is no AstarPath object in the scene";
                Debug.LogError(p.errorLog);
            }
            else if (p is ABPath ab)
            {
                p.vectorPath = new List<Vector3> { ab.startPoint, ab.endPoint };
            }
            p.m_Done = true;
            p.callback?.Invoke(p);
            return p;
        }
    }

    /// <summary>
    /// The game's own copy of AIPath is driven by its managers: they call GameUpdate each frame and GameFixedUpdate each physics
    /// step. The agent walks straight to its destination at maxSpeed (through the local avoidance of an enabled RVOController
    /// on its object) and stops within endReachedDistance: it moves its Rigidbody2D (MovePosition) in GameFixedUpdate if it
    /// has one, else its transform in GameUpdate.
    /// </summary>
    public class AIPath : MonoBehaviour
    {
        public float maxSpeed = 1f;
        public float radius = 0.5f;
        public float height = 2f;
        public float endReachedDistance = 0.2f;
        public bool canMove = true;
        public bool canSearch = true;
        public bool isStopped;

        /// <summary>Called before the agent heads for its destination (AIDestinationSetter sets the destination here).</summary>
        public Action onSearchPath;

        Vector3 m_Destination = Vector3.positiveInfinity;
        Vector3 m_Velocity;
        bool m_ReachedEnd;
        Rigidbody2D m_Body;
        bool m_BodyLooked;
        Pathfinding.RVO.RVOController m_Rvo;
        bool m_RvoLooked;

        public Vector3 destination { get => m_Destination; set => m_Destination = value; }
        public Vector3 position => transform.position;
        public Vector3 velocity => m_Velocity;
        public bool reachedEndOfPath => m_ReachedEnd;
        public float remainingDistance => HasDestination ? ((Vector2)(m_Destination - transform.position)).magnitude : float.PositiveInfinity;

        public Vector3 desiredVelocity
        {
            get
            {
                if (!HasDestination || m_ReachedEnd) return Vector3.zero;
                Vector2 to = (Vector2)(m_Destination - transform.position);
                return to.sqrMagnitude > 0f ? (Vector3)(to.normalized * maxSpeed) : Vector3.zero;
            }
        }

        bool HasDestination => !float.IsInfinity(m_Destination.x) && !float.IsNaN(m_Destination.x);

        /// <summary>The local avoidance on the agent's object, if it has one.</summary>
        Pathfinding.RVO.RVOController Rvo
        {
            get
            {
                if (!m_RvoLooked)
                {
                    m_Rvo = GetComponent<Pathfinding.RVO.RVOController>();
                    m_RvoLooked = true;
                }
                return m_Rvo;
            }
        }

        Rigidbody2D Body
        {
            get
            {
                if (!m_BodyLooked)
                {
                    m_Body = GetComponent<Rigidbody2D>();
                    m_BodyLooked = true;
                }
                return m_Body;
            }
        }

        public void Teleport(Vector3 newPosition, bool clearPath = true)
        {
            transform.position = newPosition;
            m_Velocity = Vector3.zero;
        }

        public void SearchPath()
        {
            if (canSearch) onSearchPath?.Invoke();
        }

        public void GameUpdate()
        {
            if (!isActiveAndEnabled) return;
            SearchPath();
            if (Body == null) Move(Time.deltaTime);
        }

        public void GameFixedUpdate()
        {
            if (!isActiveAndEnabled || Body == null) return;
            Move(Time.fixedDeltaTime);
        }

        void Move(float dt)
        {
            m_Velocity = Vector3.zero;
            if (!HasDestination) return;
            Vector3 pos = transform.position;
            Vector2 to = (Vector2)(m_Destination - pos);
            float dist = to.magnitude;
            m_ReachedEnd = dist <= endReachedDistance;
            if (m_ReachedEnd || !canMove || isStopped || maxSpeed <= 0f || dt <= 0f) return;
            float step = Mathf.Min(maxSpeed * dt, dist);
            Vector2 delta = to / dist * step;
            if (Rvo != null && Rvo.isActiveAndEnabled) delta = Rvo.Avoid(pos, delta, maxSpeed * dt);
            Vector2 next = (Vector2)pos + delta;
            m_Velocity = delta / dt;
            if (Body != null) Body.MovePosition(next);
            else transform.position = new Vector3(next.x, next.y, pos.z);
        }
    }

    /// <summary>Keeps its AIPath's destination on the target: each frame, and each time the agent looks for a path.</summary>
    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;

        AIPath m_Ai;

        void OnEnable()
        {
            m_Ai = GetComponent<AIPath>();
            if (m_Ai != null) m_Ai.onSearchPath += Update;
        }

        void OnDisable()
        {
            if (m_Ai != null) m_Ai.onSearchPath -= Update;
        }

        void Update()
        {
            if (target != null && m_Ai != null) m_Ai.destination = target.position;
        }
    }
}

namespace Pathfinding.RVO
{
    /// <summary>Local avoidance: the step toward the target at the target speed (the agent stops within 0.2 of the target, as
    /// an AIPath does by default), then out of the other enabled agents its end would overlap, by their radii, no farther than
    /// the agent moves in the step's time. An AIPath on the same object moves through it.</summary>
    public class RVOController : MonoBehaviour
    {
        public float radius = 0.5f;

        static readonly List<RVOController> s_Agents = new List<RVOController>();

        Vector3 m_Target;
        float m_Speed;
        bool m_HasTarget;
        Vector3 m_Velocity;

        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }

        void OnEnable() => s_Agents.Add(this);

        void OnDisable() => s_Agents.Remove(this);

        public void SetTarget(Vector3 pos, float speed, float maxSpeed)
        {
            m_Target = pos;
            m_Speed = Mathf.Min(speed, maxSpeed);
            m_HasTarget = true;
        }

        public Vector3 CalculateMovementDelta(Vector3 position, float deltaTime)
        {
            m_Velocity = Vector3.zero;
            if (!isActiveAndEnabled || !m_HasTarget || deltaTime <= 0f) return Vector3.zero;
            Vector2 to = (Vector2)(m_Target - position);
            float dist = to.magnitude;
            Vector2 delta = dist <= 0.2f ? Vector2.zero : to / dist * Mathf.Min(m_Speed * deltaTime, dist);
            delta = Avoid(position, delta, m_Speed * deltaTime);
            m_Velocity = delta / deltaTime;
            return delta;
        }

        /// <summary>The step from the position, its end moved out of the other agents it overlaps (two that stand on one point
        /// part in opposite ways, by their agents' order), and the whole no longer than maxStep.</summary>
        internal Vector2 Avoid(Vector2 position, Vector2 delta, float maxStep)
        {
            Vector2 next = position + delta;
            int index = s_Agents.IndexOf(this);
            for (int i = 0; i < s_Agents.Count; i++)
            {
                if (i == index) continue;
                Vector2 other = s_Agents[i].transform.position;
                Vector2 away = (position - other).sqrMagnitude < 1e-8f ? Vector2.zero : next - other;
                float gap = radius + s_Agents[i].radius, distance = away.magnitude;
                if (distance >= gap) continue;
                if (distance < 1e-4f) away = new Vector2(Mathf.Cos(index + i), Mathf.Sin(index + i)) * (index < i ? 1f : -1f);
                else away /= distance;
                next += away * (gap - distance);
            }
            return Vector2.ClampMagnitude(next - position, maxStep);
        }
    }
}
