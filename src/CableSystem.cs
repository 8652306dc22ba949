using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
public class CableSystem : MonoBehaviour
{
    #region Fields

    [HideInInspector] [SerializeField] protected Vector3 lastScale;
    [HideInInspector] [SerializeField] protected Vector3 lastPosition;

    [Header("Cable node prefab")]
    [HideInInspector] [SerializeField] protected Transform prefabNode;

    [HideInInspector] [SerializeField] protected int layer;
    [HideInInspector] [SerializeField] protected GameObject objectInsideStart;
    [HideInInspector] [SerializeField] protected GameObject objectInsideEnd;

    [HideInInspector] [SerializeField] protected float nodeMass;
    [HideInInspector] [SerializeField] protected bool ignoreCollisionWithOtherNode;
    [Header("Start cable position")]
    [HideInInspector] [SerializeField] protected Transform cableStartInitialization;
    [Header("End cable position")]
    [HideInInspector] [SerializeField] protected Transform cableEndInitialization;
    [Header("Is start of cable not attached?")]
    [HideInInspector] [SerializeField] protected bool isCableStartFreeForInitialization;
    [Header("Is end of cable not attached?")]
    [HideInInspector] [SerializeField] protected bool isCableEndFreeForInitialization;

    [Header("Collider radius")]
    [HideInInspector] [SerializeField] protected float collisionRadius;
    [Header("Enable colliders")]
    [HideInInspector] [SerializeField] protected bool isCollisions;

    [Header("Cable material")]
    [HideInInspector] [SerializeField] protected Material cableMaterial;
    protected LineRenderer _lineRenderer;

    [Range(-1, 0.75f)]
    [HideInInspector] [SerializeField] protected float drag = -0.1f;
    [Header("Number of solder iteration in one fixed update method")]
    [HideInInspector] [SerializeField] protected int solverIterations = 1;
    [HideInInspector] [SerializeField] protected float nodeRigidbodyDrag = 20;
    [Header("GravityScale")]
    [HideInInspector] [SerializeField] protected float gravityScale = 1f;

    protected float segmentLength;
    [Header("Greater value decreases performance")]
    [HideInInspector] [SerializeField] protected float SegmentLengthError;
    [Header("Number of cable nodes")]
    [HideInInspector] [SerializeField] protected int numberOfNodes = 10;
    [Header("Do initialize cable?")]
    [HideInInspector] [SerializeField] protected bool doInit = true;
    [Header("Cable width")]
    [HideInInspector] [SerializeField] protected float width = 0.2f;
    [HideInInspector] [SerializeField] protected float errorParam = 2;
    [Header("Cable round")]
    [HideInInspector] [SerializeField] protected int roundedCapVertices = 10;
    [HideInInspector] [SerializeField] protected List<CableSystemNode> cableNodes = new List<CableSystemNode>();

    protected bool started = false;
    [HideInInspector] [SerializeField] protected float substepTime = 0.02f;
    [HideInInspector] [SerializeField] protected float cableLength = 10f;
    [HideInInspector] [SerializeField] protected int numSegments = 10;
    [Header("Stop calcucate physics?")]
    [HideInInspector] [SerializeField] protected bool isStoped = false;
    [HideInInspector] [SerializeField] protected Vector3 gravityFactor;

    #endregion

    #region Properties
    public float NodeRigidbodyDrag { 
        get { return nodeRigidbodyDrag; } 
        set { 
            float lastValue = nodeRigidbodyDrag; 
            // Drag is pushed to the rigidbodies only when the clamped value actually changes.
            nodeRigidbodyDrag = Mathf.Max(value, 0); 
            if (!Mathf.Approximately(nodeRigidbodyDrag, lastValue)) 
            { 
                regenerateNodeRigidbodyDrag(); 
            } 
        } 
    }
    public bool IsStoped {
        get { return isStoped; }
        set { isStoped = value; }
    }
    [HideInInspector]
    public bool isStoping = false;

    public float CableLength
    {
        get { return cableLength; }
        set
        {
            // The length is clamped to be non-negative and segment lengths are always recomputed,
            // even when the value is unchanged.
            cableLength = Mathf.Max(value, 0f);
            regenerateLength();
        }
    }
    public float Width
    {
        get { return width; }
        set
        {
            float lastValue = width;
            width = Mathf.Max(value, 0f);
            if (!Mathf.Approximately(lastValue, width))
            {
                initLineRenderer();
            }
        }
    }
    public Material CableMaterial
    {
        get { return cableMaterial; }
        set
        {
            Material lastMaterial = cableMaterial;
            cableMaterial = value;
            if (lastMaterial != cableMaterial)
            {
                initLineRenderer();
            }
        }
    }
    public int RoundedCapVertices
    {
        get { return roundedCapVertices; }
        set
        {
            int lastValue = roundedCapVertices;
            roundedCapVertices = Mathf.Max(value, 1);
            if (lastValue != roundedCapVertices)
            {
                initLineRenderer();
            }
        }
    }
    public bool IsCollisions
    {
        get { return isCollisions; }
        set
        {
            bool lastValue = isCollisions;
            isCollisions = value;
            if (lastValue != isCollisions)
            {
                for (int i = 0; i < CableNodes.Count; i++)
                {
                    regenerateColiders(i);
                }
            }
        }
    }
    public float CollisionRadius
    {
        get { return collisionRadius; }
        set
        {
            float lastValue = collisionRadius;
            collisionRadius = value;
            if (!Mathf.Approximately(lastValue, collisionRadius))
            {
                for (int i = 0; i < CableNodes.Count; i++)
                {
                    regenerateColiders(i);
                }
            }
        }
    }
    public float ErrorParam
    {
        get
        {
            return errorParam;
        }
        set
        {
            float lastValue = errorParam;
            // ErrorParam is a percentage of SegmentLength, clamped from 0 to 25.
            errorParam = Mathf.Max(Mathf.Min(value, 25), 0);
            if (!Mathf.Approximately(lastValue, errorParam))
            {
                regenerateLength();
            }
        }
    }
    public bool DoInit
    {
        get { return doInit; }
        set
        {
            doInit = value;
        }
    }
    public int NumberOfNodes
    {
        get { return numberOfNodes; }
        set
        {
           // This only stores the value. The node count changes on the next init.
           numberOfNodes = Mathf.Max( value, 1);
        }
    }
    public float SegmentLength
    {
        get { return segmentLength; }
        protected set { segmentLength = value; }
    }
    public int NumSegments { get { return numSegments; } protected set { numSegments = value; } }

    public float SubstepTime
    {
        get { return substepTime; }
        set {
            substepTime = value;
            // Physics.gravity is read only here and in the GravityScale setter. A later change to
            // global gravity has no effect until one of these is set again.
            Vector3 gravity = Physics.gravity * GravityScale;
            float dts = substepTime * substepTime;
            GravityFactor = dts * gravity;
        }
    }
    public float GravityScale
    {
        get { return gravityScale; }
        set {
            gravityScale = value;
            Vector3 gravity = Physics.gravity * GravityScale;
            float dts = substepTime * substepTime;
            GravityFactor = dts * gravity;
        }
    }
    public List<CableSystemNode> CableNodes { get { return cableNodes; } set { cableNodes = value; } }
    public bool IsCableStartFreeForInitialization
    {
        get { return isCableStartFreeForInitialization; }
        set { isCableStartFreeForInitialization = value; }
    }
    public bool IsCableEndFreeForInitialization
    {
        get { return isCableEndFreeForInitialization; }
        set { isCableEndFreeForInitialization = value; }
    }
    public Transform CableEndInitialization { get { return cableEndInitialization; } set { cableEndInitialization = value; } }
    public Transform CableStartInitialization { get { return cableStartInitialization; } set { cableStartInitialization = value; } }
    public bool IgnoreCollisionWithOtherNode
    {
        get { return ignoreCollisionWithOtherNode; }
        set
        {
            bool lastValue = ignoreCollisionWithOtherNode;
            ignoreCollisionWithOtherNode = value;
            if (lastValue != ignoreCollisionWithOtherNode)
            {
                regenerateCollisionWithOtherNodes();
            }
        }
    }
    public float NodeMass
    {
        get { return nodeMass; }
        set
        {
            float lastValue = nodeMass;
            nodeMass = Mathf.Max(value, 0);
            if (!Mathf.Approximately(lastValue, nodeMass))
            {
                for (int i = 0; i < CableNodes.Count; i++)
                {
                    CableNodes[i].Rigidbody.mass = nodeMass;
                }
            }
        }
    }
    public int SolverIterations {
        get
        {
            return solverIterations;
        }
        set
        {
            solverIterations = Mathf.Max(value, 1);
        }
    }
    public GameObject ObjectInsideStart
    {
        get { return objectInsideStart; }
        set
        {
            GameObject lastObject = objectInsideStart;
            objectInsideStart = value;
            if (lastObject != objectInsideStart)
            {
                if (lastObject != null)
                {
                    lastObject.transform.parent = lastObject.transform.parent.parent.parent;
                }
                // This clears the end before the object is parented to node 0 below. Clearing the
                // end reparents the object, so attaching afterwards keeps it on node 0.
                if (ObjectInsideEnd == objectInsideStart)
                {
                    ObjectInsideEnd = null;
                }
                if (objectInsideStart != null)
                {
                    objectInsideStart.transform.parent = CableNodes[0].transform;
                    objectInsideStart.transform.localPosition = new Vector3(0, 0, 0);
                }
            }
        }
    }
    public GameObject ObjectInsideEnd
    {
        get { return objectInsideEnd; }
        set
        {
            GameObject lastObject = objectInsideEnd;
            objectInsideEnd = value;
            if (lastObject!=objectInsideEnd)
            {
                if (lastObject != null)
                {
                    lastObject.transform.parent = lastObject.transform.parent.parent.parent;
                }
                if (ObjectInsideEnd == objectInsideStart)
                {
                    ObjectInsideStart = null;
                }
                if (objectInsideEnd != null)
                {
                    objectInsideEnd.transform.parent = GetEndNode().transform;
                    ObjectInsideEnd.transform.localPosition = new Vector3(0, 0, 0);
                }
            }
        }
    }
    public int Layer
    {
        get { return layer; }
        set {
            int lastLayer = layer;
            layer = value;
            if (lastLayer != layer)
            {
                regenerateLayer();
            }
        }
    }
    public float Drag { get { return drag; } set { drag = Mathf.Max(Mathf.Min(value, 0.75f), -1); } }
    public Transform PrefabNode { get { return prefabNode; } set { prefabNode = value; } }
    public Vector3 LastPosition { get { return lastPosition; } set { lastPosition = value; } }
    public Vector3 LastScale { get { return lastScale; } set { lastScale = value; } }

    protected Vector3 GravityFactor {
        get
        {
            return gravityFactor;
        }
        set
        {
            gravityFactor = value;
        }
    }
    #endregion

    #region Methods

    protected void OnValidate()
    {
        if (Application.isPlaying)
        {
            // In play mode the cable is rebuilt whenever the list size differs from the number of
            // node components under this object.
            if( (CableNodes != null) && (CableNodes.Count != GetComponentsInChildren<CableSystemNode>().Length))
            {
                regenerate();
            }
        }
        else
        {
            if ((CableNodes != null) && (CableNodes.Count != GetComponentsInChildren<CableSystemNode>().Length))
            {
                for (int i = 0; i < CableNodes.Count; i++)
                {
                    Transform newNode = Instantiate(PrefabNode, Vector3.zero, Quaternion.identity);
                    newNode.transform.parent = transform;

                    CableSystemNode nodeToDelete = CableNodes[i];
                    CableNodes[i] = newNode.GetComponent<CableSystemNode>();
                    CableNodes[i].name = nodeToDelete.name;
                    CableNodes[i].transform.position = nodeToDelete.transform.position;
                    CableNodes[i].IsFree = nodeToDelete.IsFree;
#if UNITY_EDITOR
                    GameObject oldNode = nodeToDelete.gameObject;
                    UnityEditor.EditorApplication.delayCall += () => { if (oldNode != null) DestroyImmediate(oldNode); };
#endif
                    CableNodes[i].transform.hideFlags = HideFlags.HideInHierarchy;
                    if (CableNodes[i].GetComponent<Collider>() != null)
                    {
                        CableNodes[i].GetComponent<Collider>().hideFlags = HideFlags.HideInHierarchy;
                    }
                }

            }
        }
    }
    protected void Awake()
    {
        init();
    }

    protected void FixedUpdate()
    {
        PreformSubstep();
    }

    protected void InitList()
    {
        if (DoInit)
        {
            if (CableNodes != null)
            {
                var nodes = GetComponentsInChildren<CableSystemNode>();
                for (int i=nodes.Length-1;i>=0;i--)
                {
                    Destroy(nodes[i].gameObject);
                }
                CableNodes.Clear();
            }
            CableNodes = new List<CableSystemNode>(new CableSystemNode[numberOfNodes]);
            for (int i = 0; i < numberOfNodes; i++)
            {
                Transform newNode = Instantiate(PrefabNode, Vector3.zero, Quaternion.identity);
                newNode.transform.parent = transform;
                CableNodes[i] = newNode.GetComponent<CableSystemNode>();
                CableNodes[i].Free();
            }
            // Ends are placed and pinned only when both initialization transforms are set.
            // Otherwise every node stays free where it was instantiated.
            if((CableEndInitialization!=null)&&(CableStartInitialization!=null))
            {
                if(!IsCableStartFreeForInitialization)
                {
                    CableNodes[0].Attach();
                }
                if(!IsCableEndFreeForInitialization)
                {
                    CableNodes[numberOfNodes - 1].Attach();
                }
                CableNodes[0].transform.position = CableStartInitialization.position;
                // With a single node, index 0 and numberOfNodes - 1 are the same node, so the end
                // position wins.
                CableNodes[numberOfNodes - 1].transform.position = CableEndInitialization.position;
                Vector3 vectorBetweenStartEnd=(CableEndInitialization.position-CableStartInitialization.position);

                for (int i=1;i<numberOfNodes-1;i++)
                {
                    // For example, with 10 nodes node 3 sits 3/9 of the way from start to end.
                    float ratioBetweenIndexAndQuantity = i / (float)(numberOfNodes - 1);
                    CableNodes[i].transform.position = CreateInitialNodePosition(CableStartInitialization.transform.position, vectorBetweenStartEnd, ratioBetweenIndexAndQuantity);
                }   
            }
        }
    }

    protected virtual void PreformSubstep()
    {
        if (!IsStoped)
        {
            // prepare value
            var columnCount = NumSegments + 1;
            // set targetPositionMethod on start motion
            for (int segmentIndex = 0; segmentIndex < columnCount; segmentIndex++)
            {
                // Every node gets its target reset here, pinned ones included. VerletIntegrate
                // rewrites only free nodes, so pinned nodes enter the constraint pass at whatever
                // target this sets.
                CableSystemNode tempNode = CableNodes[segmentIndex];
                tempNode.SetTargetPositionOnStart();
            }
            VerletIntegrate();
            // If cable lenght is too long
            if ((CableNodes[0].LocalPosition - CableNodes[NumSegments].LocalPosition).magnitude > CableLength)
            {
                DoSomethingWhenCableLenghtIsToLong();
            }
            SolveConstraints();
            for (int segmentIndex = 0; segmentIndex < columnCount; segmentIndex++)
            {
                CableSystemNode Node = CableNodes[segmentIndex];
                // Only free nodes are moved to their solved targets. Pinned nodes stay where they
                // are.
                if (Node.IsFree)
                {
                    Node.GoToTarget();
                }
            }
        }
    }
    // first apply gravity in the position and calc new target position
    protected virtual void VerletIntegrate()
    {
        var columnCount = NumSegments + 1;
        for (int i = 0; i < columnCount; i++)
        {
            var tempNode = CableNodes[i];
            if (tempNode.IsFree)
            {
                //inertion applying
                Vector3 velocity = (tempNode.OldPosition - tempNode.LocalPosition) * Drag;
                // This has to be stored before the target is built, because the next step's
                // inertia is read from it.
                tempNode.OldPosition = tempNode.LocalPosition;
                // GravityFactor is gravity per step squared. With substepTime 0.02, gravity -9.81
                // and scale 1, each step adds -0.003924 on y.
                tempNode.TargetPosition = tempNode.Position + GravityFactor + velocity;
            }
        }
    }
    // something going when cable is too long
    protected virtual void DoSomethingWhenCableLenghtIsToLong()
    {
    }
    // calc new coords for nodes
    protected virtual void SolveConstraints()
    {
        // Each iteration sweeps the pairs from start to end, so more iterations pull segment
        // lengths closer to SegmentLength at more cost per FixedUpdate.
        for (int i=0;i<SolverIterations;i++)
        {
            for (int segmentIndex = 0; segmentIndex < NumSegments; ++segmentIndex)
            {
                CableSystemNode firstSegment = CableNodes[segmentIndex],
                                secondSegment = CableNodes[segmentIndex + 1];
                SolveDistanceConstraint(firstSegment, secondSegment);
            }
        }
    }
    protected virtual void SolveDistanceConstraint(CableSystemNode NodeA, CableSystemNode NodeB)
    {
        Vector3 dir = NodeB.TargetPosition - NodeA.TargetPosition;
        float currentLength = dir.magnitude;
        float error = currentLength - SegmentLength;
        // Corrections smaller than SegmentLengthError are skipped. With ErrorParam 2 and
        // SegmentLength 1, gaps within 0.02 of the rest length are left as they are.
        if (Mathf.Abs(error)<SegmentLengthError || currentLength <= 0f)
        {
            return;
        }
        // percent is the share of the current length to remove. With SegmentLength 1 and
        // currentLength 1.2, error is 0.2 and percent is 1/6. Each free node then moves 0.1 along
        // dir, so the pair ends at 1.0 apart.
        float percent = error / currentLength;
        if (NodeA.IsFree)
        {
            if (NodeB.IsFree)
            {
                Vector3 push = percent * 0.5f * dir;
                NodeA.TargetPosition += push;
                NodeB.TargetPosition -= push;
            }
            else
            {
                // When only one end of the pair is free, that node takes the whole correction so
                // the pinned node never moves. When neither is free, nothing changes.
                NodeA.TargetPosition += percent * dir;
            }
        }
        else
        {
            if (NodeB.IsFree)
            {
                NodeB.TargetPosition -= percent * dir;
            }                
        }
    }
    #endregion

    #region Utils
    public CableSystemNode GetStartNode()
    {
        return CableNodes[0];
    }

    public CableSystemNode GetEndNode()
    {
        // The end node is taken at NumSegments rather than Count - 1. init, addNode and removeNode
        // keep NumSegments equal to Count - 1.
        return CableNodes[NumSegments];
    }
    public CableSystemNode GetCenterNode()
    {
        // Integer division, so 9 segments give index 4.
        return CableNodes[NumSegments / 2];
    }
    public float GetDistanceStartToEnd()
    {
        return (CableNodes[0].LocalPosition - CableNodes[NumSegments].LocalPosition).magnitude;
    }
    public virtual Vector3 CreateInitialNodePosition(Vector3 startPosition, Vector3 vectorBetweenStartEnd, float ratioBetweenIndexAndQuantity)
    {
        return startPosition+(ratioBetweenIndexAndQuantity * vectorBetweenStartEnd);
    }
    /// <summary>
    /// This toggles rather than sets, so a delayed call on an already stopped cable starts it
    /// again.
    /// </summary>
    public virtual void changeIsStop()
    {
        isStoping = false;
        IsStoped = !IsStoped;
    }
    private void regenerateNodeRigidbodyDrag()
    {
        for (int i = 0; i < CableNodes.Count; i++)
        {
            CableNodes[i].Rigidbody.drag = NodeRigidbodyDrag;
        }
    }
    public void changeStopAfterTime(float time)
    {
        isStoping = true;
        // Invoke finds the method by name, so renaming changeIsStop silently stops this from
        // firing.
        Invoke("changeIsStop", time);
    }

    public void discardStopAfterTime()
    {
        if (isStoping)
        {
            isStoping = false;
            // CancelInvoke by name cancels every pending changeIsStop call, not just the latest.
            CancelInvoke("changeIsStop");
        }
    }
    public virtual void initLineRenderer()
    {
        _lineRenderer = transform.GetComponent<LineRenderer>(); //initialize
        if (_lineRenderer == null)
        {
            _lineRenderer = gameObject.AddComponent<LineRenderer>();
        }
        _lineRenderer.positionCount = NumSegments + 1;
        _lineRenderer.startWidth = Width;
        _lineRenderer.endWidth = Width;
        _lineRenderer.numCapVertices = RoundedCapVertices;
        _lineRenderer.material = CableMaterial;
        // The renderer is re-enabled on every call, so disabling it elsewhere lasts only until the
        // next rebuild.
        _lineRenderer.GetComponent<Renderer>().enabled = true;
        _lineRenderer.textureMode = LineTextureMode.DistributePerSegment;
    }
    /// <summary>
    /// IsStoped is cleared afterwards whatever it was before, so a stopped cable runs again after
    /// regenerate.
    /// </summary>
    public void regenerate()
    {
        IsStoped = true;
        init();
        IsStoped = false;
    }

    protected void RegenerateLayerForNode(CableSystemNode newNode)
    {
        newNode.gameObject.layer = layer;
    }
    public void regenerateLayer()
    {
        gameObject.layer = layer;
        for (int i = 0; i < transform.childCount; i++)
        {
            // Only direct children are given the layer.
            transform.GetChild(i).gameObject.layer = layer;
        }
    }
    public void addNode(int index)
    {
        Transform newNode = Instantiate(PrefabNode, Vector3.zero, Quaternion.identity);
        Vector3 newNodePosition;
        //Set new node position
        if (index == 0) 
        {
            // The 0.001 offset keeps the new node from sitting exactly on its neighbour, because a
            // zero distance would be divided by in SolveDistanceConstraint.
            newNodePosition = CableNodes[index].LocalPosition +new Vector3(0.001f,0,0);
        }
        else if(index == NumberOfNodes)
        {
            newNodePosition = CableNodes[index-1].LocalPosition + new Vector3(0.001f, 0, 0);
        }
        else
        {
            // Valid indices run from 0 to NumberOfNodes. An inner index puts the node halfway
            // between its two neighbours.
            newNodePosition = (CableNodes[index].LocalPosition + CableNodes[index - 1].LocalPosition) / 2;
        }
          
        CableSystemNode cableNode = newNode.GetComponent<CableSystemNode>();

        cableNode.transform.parent = transform;
        cableNode.LocalPosition = newNodePosition;
        // OldPosition equals the new position, so the inserted node starts with no inertia.
        cableNode.OldPosition = newNodePosition;
        cableNode.name = "NewNode" + index.ToString();
        cableNode.Rigidbody.drag = NodeRigidbodyDrag;
        cableNode.Rigidbody.mass = NodeMass;
        //добавление в List на нужное место + переопределение, назначение на объекты parent

        if (index == NumberOfNodes)
        {
            CableNodes.Add(cableNode);
            // An appended node copies the free or pinned state of the previous last node.
            if (CableNodes[index-1].IsFree)
            {
                cableNode.Free();
            }
            else
            {
                cableNode.Attach();
            }

            if (ObjectInsideEnd!=null)
            {
                ObjectInsideEnd.transform.parent = cableNode.transform;
                ObjectInsideEnd.transform.localPosition = new Vector3(0, 0, 0);
            }
        }
        else
        {
            CableNodes.Insert(index, cableNode);
            // An inserted node copies the state of the node it pushed one place forward.
            if (CableNodes[index + 1].IsFree)
            {
                cableNode.Free();
            }
            else
            {
                cableNode.Attach();
            }
            if ((index == 0) && (ObjectInsideStart != null))
            {
                ObjectInsideStart.transform.parent = cableNode.transform;
                ObjectInsideStart.transform.localPosition = new Vector3(0, 0, 0);
            }
        }
        // This runs after the insert, so index now refers to the new node.
        regenerateColiders(index);
        // The counters must grow before initLineRenderer and regenerateLength read NumSegments.
        // For example, a cable of length 10 going from 9 to 10 segments gets a SegmentLength of
        // 1.0.
        NumberOfNodes++;
        NumSegments++;
        regenerateCollisionWithOtherNodes();
        RegenerateLayerForNode(cableNode);
        initLineRenderer();
        regenerateLength();
    }
    public void removeNode(int index)
    {
        // Carried objects move to the neighbour that becomes the new end before the node is
        // removed. This needs at least two nodes.
        if ((index == 0) && (ObjectInsideStart != null))
        {
            ObjectInsideStart.transform.parent = CableNodes[1].transform;
            ObjectInsideStart.transform.localPosition = new Vector3(0, 0, 0);
        }
        if ((index == NumberOfNodes-1) && (ObjectInsideEnd != null))
        {
            ObjectInsideEnd.transform.parent = CableNodes[NumberOfNodes - 2].transform;
            ObjectInsideEnd.transform.localPosition = new Vector3(0, 0, 0);
        }
        // removeNode(node) passes -1 for a node not in the list, and indexing with it throws
        // ArgumentOutOfRangeException before anything is changed.
        var deleteNode = CableNodes[index];
        CableNodes.RemoveAt(index);
        NumberOfNodes--;
        NumSegments--;
        initLineRenderer();
        regenerateLength();
        // The node is destroyed last, after the carried objects have been moved off it and the
        // counts updated.
        Destroy(deleteNode.gameObject);
    }

    public void removeNode(CableSystemNode node)
    {
        removeNode(CableNodes.IndexOf(node));
    }
    public virtual void regenerateCollisionWithOtherNodes()
    {
        for (int i = 0; i < CableNodes.Count; i++)
        {
            for (int j = i + 1; j < CableNodes.Count; j++)
            {
                // The flag is written for every pair, so this both turns ignoring on and turns it
                // off. The number of calls grows with the square of the node count.
                Physics.IgnoreCollision(CableNodes[i].SphereCollider, CableNodes[j].SphereCollider, ignoreCollisionWithOtherNode);
            }
        }
    }

    public virtual void regenerateColiders(int index)
    {
        SphereCollider sphereCollider = CableNodes[index].SphereCollider;
        if (IsCollisions)
        {
            sphereCollider.enabled = true;
            sphereCollider.center = new Vector3(0, 0, 0);
            sphereCollider.radius = CollisionRadius;
        }
        else
        {
            sphereCollider.enabled = false;
        }
    }
    public void regenerateLength()
    {
        // For example, CableLength 10 over 9 segments gives 1.111. With ErrorParam 2 the tolerance
        // below is 0.0222.
        SegmentLength = CableLength / NumSegments;
        SegmentLengthError = SegmentLength *(ErrorParam/100f);
    }
    public virtual void init()
    {
        
        InitList();
        // NumSegments must be set after InitList and before initLineRenderer, which sizes the line
        // from it. When DoInit is false the serialized list is used as it is, and NumberOfNodes
        // has to match its count.
        NumSegments = NumberOfNodes - 1;
        initLineRenderer();
        var columnCount = NumSegments + 1;
        for (int i = 0; i < columnCount; i++)
        {
            Transform newNode = Instantiate(PrefabNode, Vector3.zero, Quaternion.identity);
            Vector3 nodePosition = CableNodes[i].transform.position;
            CableSystemNode cableNode = newNode.GetComponent<CableSystemNode>();
            cableNode.transform.parent = transform;
            cableNode.transform.position = nodePosition;
            // OldPosition equals the current position, so the first step starts with no inertia.
            cableNode.OldPosition = cableNode.LocalPosition;
            cableNode.name = CableNodes[i].name;
            cableNode.Rigidbody.drag = nodeRigidbodyDrag;
            cableNode.Rigidbody.mass = NodeMass;
            if (CableNodes[i].IsFree)
            {
                cableNode.Free();
            }
            else
            {
                cableNode.Attach();
            }
            // The old node is read above before it is destroyed. The new instance copies its world
            // position, name and free or pinned state.
            Destroy(CableNodes[i].gameObject);
            CableNodes[i] = cableNode;
        }
        for (int i=0;i<NumSegments+1;i++)
        {
            regenerateColiders(i);            
        }
        // Carried objects are reparented onto the new instances because the nodes they sat on were
        // just destroyed.
        if(ObjectInsideEnd!=null)
        {
            objectInsideEnd.transform.parent = CableNodes[NumSegments].transform;
            ObjectInsideEnd.transform.localPosition = new Vector3(0, 0, 0);
        }
        if (ObjectInsideStart != null)
        {
            objectInsideStart.transform.parent = CableNodes[0].transform;
            ObjectInsideStart.transform.localPosition = new Vector3(0, 0, 0);
        }
        regenerateLength();
        regenerateCollisionWithOtherNodes();
        regenerateLayer();
        // This is valid only because initLineRenderer set positionCount to NumSegments + 1.
        for (int i = 0; i <= NumSegments; i++)
        {
            CableSystemNode Node = CableNodes[i];
            _lineRenderer.SetPosition(i, Node.Position);
        }
        started = true;
       }
    #endregion

    #region User
    public virtual void onSave()
    {
    }
    public virtual bool onLoad(out bool waitingForBuildingID)
    {
        waitingForBuildingID = false;
        return true;
    }
    #endregion
}
