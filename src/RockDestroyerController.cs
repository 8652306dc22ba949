/*
 * Splits one large rock into many linked pieces and tracks them until every piece is gone. Init or
 * FakeInit runs once and must come first: it collects the child pieces, numbers them, hands them
 * this rock's resources and scan state, and sets the mined counter. When pieces are mined, the
 * neighbour graph is searched to find groups that lost their link. Those groups are moved under
 * new "RockPart" objects, which may get a rigidbody. Index-based methods let coop code act on
 * pieces by the position set in PrepareChildren, and CheckSmallRocksActivity destroys the whole
 * rock once no piece stays active.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.MarsCoop;
using UnityEngine;

public class RockDestroyerController : BaseRockDestroyer
{
    /// <summary>
    /// Filled by PrepareChildren, which appends to it. A piece's IndexOfParent matches its position
    /// here only when the list starts empty.
    /// </summary>
    [SerializeField]
    private List<RockDestroyerFinal> smallRocks;
    [SerializeField]
    private float destructionSplitForceTreshold;

    /// <summary>
    /// Makes Init and FakeInit run only once, so pieces are not appended a second time.
    /// </summary>
    private bool init;
    /// <summary>
    /// Starts at the piece count and goes down by one for each mined piece.
    /// </summary>
    private int minedRocks;

    /// <summary>
    /// Returned as this rock's save identifier. It stays null when the rock was set up with
    /// FakeInit.
    /// </summary>
    private string originalResourcesSaveIdentifier;

    /// <summary>
    /// Turned on by the first SplitRock call that has both pieces. RockDestroyerFinal.OnMined reads
    /// it so the initial split happens only once.
    /// </summary>
    public bool WasAnySplit { get; private set; }
    public List<RockDestroyerFinal> SmallRocks => smallRocks;

    /// <summary>
    /// Guards against re-entry, because a neighbour's OnScanned calls back into OnRockScanned.
    /// </summary>
    private bool isSettingNeighborsAsScanned;

    /// <summary>
    /// Raised from CheckSmallRocksActivity just before the GameObject is destroyed.
    /// </summary>
    public event System.Action OnRockDestroyed;

    private NetworkIdentity networkIdentity;

    public NetworkIdentity NetworkIdentity => networkIdentity;

    /// <summary>
    /// Throws on a null identifier. PrepareChildren must run before SetupResourcesInParts, since
    /// that method walks the list PrepareChildren fills.
    /// </summary>
    public void Init(string originalResourcesSaveIdentifier)
    {
        if (this.init)
        {
            return;
        }
        
        this.init = true;
        
        this.originalResourcesSaveIdentifier = originalResourcesSaveIdentifier ?? throw new System.ArgumentNullException(nameof(originalResourcesSaveIdentifier));

        PrepareChildren();

        SetupResourcesInParts();
        minedRocks = smallRocks.Count;
    }

    /// <summary>
    /// Same setup as Init but keeps no save identifier, so GetSaveIdentifier returns null
    /// afterwards.
    /// </summary>
    public void FakeInit()
    {
        if (this.init)
        {
            return;
        }

        this.init = true;

        PrepareChildren();

        SetupResourcesInParts();
        minedRocks = smallRocks.Count;
    }


    /// <summary>
    /// Null entries are skipped. Each piece receives the resources before its Init, so the piece's
    /// deferred resource setup sees the right value.
    /// </summary>
    private void SetupResourcesInParts()
    {
        for (int z = 0; z < smallRocks.Count; z++)
        {
            if (smallRocks[z] != null)
            {
                smallRocks[z].resources = resources;
                smallRocks[z].NotDestroyToPickables = notDestroyToPickables;
                smallRocks[z].Init(WasScanned);
            }
        }
    }

    public override string GetSaveIdentifier()
    {
        return originalResourcesSaveIdentifier;
    }

    /// <summary>
    /// Left empty, so the rock as a whole takes no damage. Damage is applied to the pieces.
    /// </summary>
    protected override void ApplyBaseDMG(float _damage, UltimateSurvival.EntityEventHandler.DamageType damageType, IRockDamager rockDamager)
    {
    }

    /// <summary>
    /// Depth-first search over the neighbour lists, returning true as soon as an edge reaches
    /// rockB. For a chain A-B-C, AreConnected(A, C) pops A, pushes B, pops B and finds C. The
    /// visited set stops cycles from looping forever.
    /// </summary>
    public bool AreConnected(RockDestroyerFinal rockA, RockDestroyerFinal rockB)
    {
        HashSet<RockDestroyerFinal> visited = new HashSet<RockDestroyerFinal>();
        Stack<RockDestroyerFinal> stack = new Stack<RockDestroyerFinal>();

        stack.Push(rockA);

        while (stack.Count > 0)
        {
            var current = stack.Pop();

            foreach (var neighbor in current.neighbors)
            {
                if (neighbor == rockB)
                {
                    return true;
                }
                if (!visited.Contains(neighbor))
                {
                    stack.Push(neighbor);
                    visited.Add(neighbor);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// With both pieces, rockB and everything still linked to it move under a new "RockPart" child.
    /// With only one piece, that piece is fully cut loose from the rock.
    /// </summary>
    public void SplitRock(RockDestroyerFinal rockA, RockDestroyerFinal rockB)
    {
        if (rockA && rockB)
        {
            // The old parent is read before the move, because the move may take rockA along if it
            // is still linked to rockB.
            var oldParent = rockA.transform.parent;

            var newParent = new GameObject("RockPart").transform;
            newParent.SetParent(transform);
            newParent.transform.localPosition = Vector3.zero;

            SetNewRockParent(rockB, newParent.transform);

            // Groups of more than one piece get a heavy body (mass 300000). No body is made on the
            // coop server.
            if (!MarsCoopServerManager.IsCoopServer)
            {
                if (newParent.childCount > 1)
                {
                    var rb = CreateRigidbodyFor(newParent.gameObject, 300000);

                    rb.maxDepenetrationVelocity = 0.2f;
                    rb.drag = 1;
                }
            }

            // An emptied old parent is removed. A leftover RockPart without a body gets one when
            // the new group also has several pieces.
            if (oldParent.childCount == 0)
            {
                Destroy(oldParent.gameObject);
            }
            else if(oldParent != transform && oldParent.gameObject.GetComponent<Rigidbody>() == null)
            {
                bool makeParentRb = newParent.childCount > 1;
                if (makeParentRb && !MarsCoopServerManager.IsCoopServer)
                {
                    var rb = CreateRigidbodyFor(oldParent.gameObject, 300000);

                    rb.maxDepenetrationVelocity = 0.2f;
                    rb.drag = 1;
                }
            }

            if (newParent.childCount == 0)
            {
                Destroy(newParent.gameObject);
            }

            WasAnySplit = true;
        }
        else if(rockA)
        {
            // A single survivor is unparented, gets a default-mass body, and no longer reports to
            // this controller.
            rockA.transform.parent = null;

            CreateRigidbodyFor(rockA.gameObject);
            rockA.controller = null;
        }
        else if(rockB)
        {
            rockB.transform.parent = null;
            CreateRigidbodyFor(rockB.gameObject);
            rockB.controller = null;
        }
    }

    /// <summary>
    /// Saves resources on the first mined piece. With coop active it stops after saving. The coop
    /// server sends the piece index to clients, and single player checks whether the rock is used
    /// up.
    /// </summary>
    internal void OnSmallRockMined(RockDestroyerFinal rockDestroyerFinal)
    {
        minedRocks--;

        SaveResourcesIfNotSaved();

        if (MarsCoopManager.CoopActive)
            return;

        if (MarsCoopServerManager.IsCoopServer)
        {
            MarsCoopServerManager.Instance.RockManagerCoop.OnMinedRockRpc(this.gameObject, rockDestroyerFinal.IndexOfParent);
        }
        else
        {
            CheckSmallRocksActivity();
        }
        
    }

    /// <summary>
    /// Sets drag, depenetration and angular limits, then gives one push of (-45, 45, -45) in the
    /// default force mode. When a save is being loaded, the body is also watched until it settles.
    /// </summary>
    private Rigidbody CreateRigidbodyFor(GameObject go, float? overrideDefaultMass = null)
    {
        var rb = go.AddComponent<Rigidbody>();

        rb.drag = 1;
        rb.isKinematic = false;
        if (overrideDefaultMass != null)
        {
            rb.mass = (float)overrideDefaultMass;
        }
        rb.maxDepenetrationVelocity = 0.5f;
        rb.maxAngularVelocity = 10f;
        rb.AddForce(-45, 45, -45);

        if (DataManager.isLoadData)
        {
            StartCoroutine(FreezRockpart(rb));
        }
            
        return rb;
    }

    /// <summary>
    /// Checks once a second and makes the body kinematic when its speed drops below 0.5, which ends
    /// the loop. It also ends if the body is destroyed.
    /// </summary>
    IEnumerator FreezRockpart(Rigidbody rigid)
    {
        while (rigid && !rigid.isKinematic) {

            yield return new WaitForSeconds(1);
            if (rigid)
            {
                if(rigid.velocity.magnitude < 0.5f)
                {
                    rigid.isKinematic = true; // just stop falling, forever (until we load new game)
                }
            }
        }
    }

    /// <summary>
    /// Depth-first walk from rock that moves every reached piece under parent and records that
    /// parent as its PartParent.
    /// </summary>
    private void SetNewRockParent(RockDestroyerFinal rock, Transform parent)
    {
        HashSet<RockDestroyerFinal> visited = new HashSet<RockDestroyerFinal>();
        Stack<RockDestroyerFinal> stack = new Stack<RockDestroyerFinal>();

        stack.Push(rock);

        while (stack.Count > 0)
        {
            var current = stack.Pop();
            current.transform.parent = parent;
            current.PartParent = parent.gameObject;

            foreach (var neighbor in current.neighbors)
            {
                if (!visited.Contains(neighbor))
                {
                    stack.Push(neighbor);
                    visited.Add(current);
                }
            }
        }
    }

    /// <summary>
    /// Passes each piece's maxHP into subComponents through RockExtensions. If the list is null or
    /// empty, it scans the children instead, inactive ones included. Non-special
    /// RockDestroyerBigRock pieces are skipped in both paths.
    /// </summary>
    public void GetChildrenMassSum(ref int[] subComponents)
    {
        if (smallRocks == null || smallRocks.Count == 0)
        {
            var bigRocks = this.GetComponentsInChildren<RockDestroyerFinal>(true);

            foreach (var item in bigRocks)
            {
                if (item == null)
                    continue;
                // We exclude dynamically spawned rocks ti arleady used functions
                if(item is RockDestroyerBigRock && !(item as RockDestroyerBigRock).special )
                    continue; 
                
                RockExtensions.AddSubComponentsByMass(ref subComponents, item.maxHP);
            }

            return;
        }


        foreach (var item in smallRocks)
        {
            if (item == null)
                continue;
            
            if(item is RockDestroyerBigRock && !(item as RockDestroyerBigRock).special )
                continue; 

            RockExtensions.AddSubComponentsByMass(ref subComponents, item.maxHP);
        }
    }

    /// <summary>
    /// Same as GetChildrenMassSum, but counts only pieces whose PartParent is part. In this code
    /// PartParent is set only by SetNewRockParent, so pieces that were never split keep null.
    /// </summary>
    public void GetChildrenMassSumInPart(ref int[] subComponents, GameObject part)
    {
        if (smallRocks == null || smallRocks.Count == 0)
        {
            var bigRocks = this.GetComponentsInChildren<RockDestroyerFinal>(true);

            foreach (var item in bigRocks)
            {
                if (item == null)
                    continue;
                // We exclude dynamically spawned rocks ti arleady used functions
                if(item is RockDestroyerBigRock && !(item as RockDestroyerBigRock).special )
                    continue; 
                
                if (item.PartParent != part)
                    continue;

                RockExtensions.AddSubComponentsByMass(ref subComponents, item.maxHP);
            }

            return;
        }


        foreach (var item in smallRocks)
        {
            if (item == null)
                continue;
            
            if(item is RockDestroyerBigRock && !(item as RockDestroyerBigRock).special )
                continue; 
            
            if (item.PartParent != part)
                continue;
            
            RockExtensions.AddSubComponentsByMass(ref subComponents, item.maxHP);
        }
    }

    /// <summary>
    /// GetComponentsInChildren without includeInactive collects only active pieces. The index given
    /// here is the one used by the network calls, such as OnMinedRockRpc and the *AtIndex methods.
    /// </summary>
    private void PrepareChildren()
    {
        var smalls = this.gameObject.GetComponentsInChildren<RockDestroyerFinal>();

        for (int i = 0; i < smalls.Length; i++)
        {
            smallRocks.Add(smalls[i]);
            smalls[i].controller = this;
            smalls[i].UseSave = UseSave;
            smalls[i].IndexOfParent = i;
        }
    }

    /// <summary>
    /// Every explosion hits every piece, scaled linearly by distance. For radius 10 and a piece 4
    /// away, factor is 0.6, so 100 damage becomes 60. Pieces still unmined afterwards are also
    /// checked for splitting.
    /// </summary>
    internal void HandleExplosionsOnRockBreak(IEnumerable<ExplosionEffectParams> expToHandle)
    {
        foreach (var item in smallRocks)
        {
            foreach (var exp in expToHandle)
            {
                var dist = (exp.Position - item.transform.position).magnitude;
                var factor = (exp.Radius - dist)/exp.Radius;
                item.applyDamage(
                    exp.damage * factor, 
                    UltimateSurvival.EntityEventHandler.DamageType.Explosion, 
                    exp.effect.ExplosionInstantatior,
                    exp.Radius, 
                    exp.Position);
                if (!item.mined)
                {
                    item.HandleSplittingOnExplosion(exp.effect, item.transform.position);
                }
            }
        }     
    }

    /// <summary>
    /// Flood fill that marks every piece reachable from startRock as scanned.
    /// </summary>
    internal void OnRockScanned(RockDestroyerFinal startRock)
    {
        // To avoid loop
        if (isSettingNeighborsAsScanned)
        {
            return;
        }
        
        isSettingNeighborsAsScanned = true;
        HashSet<RockDestroyerFinal> visited = new HashSet<RockDestroyerFinal>();
        Stack<RockDestroyerFinal> stack = new Stack<RockDestroyerFinal>();

        stack.Push(startRock);

        while (stack.Count > 0)
        {
            var current = stack.Pop();

            foreach (var neighbor in current.neighbors)
            {
                if (!neighbor.WasScanned)
                {
                    neighbor.OnScanned();
                }
                
                if (!visited.Contains(neighbor))
                {
                    stack.Push(neighbor);
                    visited.Add(neighbor);
                }
            }
        }

        isSettingNeighborsAsScanned = false;
    }

    /// <summary>
    /// Once this is set, the pieces' applyDamage sends damage to the server instead of applying it
    /// locally.
    /// </summary>
    public void OnServerSpawned()
    {
        this.SpawnedOnServer = true;

        foreach (var item in smallRocks)
        {
            item.SpawnedOnServer = true;
        }
    }

    /// <summary>
    /// Index-based entry points like this one use the IndexOfParent numbering. An index outside the
    /// list throws.
    /// </summary>
    public void DetachChildRockAtIndex(int index)
    {
        if(smallRocks[index] != null)
        {
            smallRocks[index].DetachFromRock();
        }
    }

    /// <summary>
    /// Hides the piece and saves it as destroyed, then checks whether the whole rock is now gone.
    /// </summary>
    public void DestroyRockChildAtIndex(int index)
    {
        if (smallRocks[index] != null)
        {
            smallRocks[index].gameObject.SetActive(false);
            smallRocks[index].SaveAsDestroyed();
        }

        CheckSmallRocksActivity();
    }

    public void SplitRockWithIndexes(int rockAIndex, int rockBIndex)
    {
        SplitRock(smallRocks[rockAIndex], smallRocks[rockBIndex]);
    }

    /// <summary>
    /// Uses activeSelf, so a piece hidden only through a parent still counts as active. A destroyed
    /// piece (one saved as broken, after a load) counts as gone. An empty list destroys the rock at
    /// once. The event fires before Destroy.
    /// </summary>
    public void CheckSmallRocksActivity()
    {
        // Stops at the first piece that is not null and active.
        bool shouldBeDestroyed = true;
        for(int i = 0; i < smallRocks.Count; i++)
        {
            if(smallRocks[i] != null && smallRocks[i].gameObject.activeSelf)
            {
                shouldBeDestroyed = false;
                break;
            }
        }
        if(shouldBeDestroyed)
        {
            OnRockDestroyed?.Invoke();
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Runs the same mining path as a local hit, with Intentional as the damage type.
    /// </summary>
    public void OnMinedRockAtIndex(int index)
    {
        smallRocks[index].OnMined(UltimateSurvival.EntityEventHandler.DamageType.Intentional);
    }

    public void AwardForDrilling(int index, int damageType)
    {
        smallRocks[index].AwardForMining(damageType);
    }
}
