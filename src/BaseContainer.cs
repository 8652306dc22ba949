/*
 * Base behaviour for a resource container moved between a semi-trailer and drop zones, holding the
 * connected rover panel, the trailer handler and the step-progress state that subclasses share.
 * Drop and DropTo both start by locking the rover through DisableVehicleUsagePossibility, and
 * subclass coroutines end by calling OnDropFinished to unlock it. ProgressEnumerator is the shared
 * timer whose step points subclass coroutines poll to sequence their phases. When no rover panel
 * is connected, the code connects the crane's RPC instead.
 */
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.SemiTrailer;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class BaseContainer : MonoBehaviour
{
    [Header("None/Silicon = 0, Iron = 1, Uranium = 2, Aluminium = 3, Calcium = 4")]
    [SerializeField] protected int[] currAmmount = new int[5];

    public int[] CurrAmmount { get => currAmmount; set => currAmmount = value; }

    [SerializeField]
    protected List<Transform> contentKeeperList = new List<Transform>();

    [SerializeField] protected bool _isOnDropZone;
    /// <summary>
    /// Setting the flag also shows or hides the connected rover's unload question panel; with no
    /// rover connected only the flag changes.
    /// </summary>
    public bool IsOnDropZone
    {
        get
        {
            return _isOnDropZone;
        }

        set
        {
            _isOnDropZone = value;

            if (ConnectedRover != null)
            {
                ConnectedRover.SetUnloadQuestionPanelActive(IsOnDropZone);
            }
        }
    }

    [SerializeField] protected GameObject DustParticl;
    [SerializeField] protected ParticleSystem rocksParticle;
    [SerializeField] protected GameObject dropParticle;

    [SerializeField] protected float stopParticleParam = 0.025f;
    [SerializeField] protected float dropStartTime = 0.7f;

    [SerializeField] protected AudioSource m_AudioSource;
    protected IVehiclePanelController _connectedRover;
    public virtual IVehiclePanelController ConnectedRover
    {
        get => _connectedRover; set => _connectedRover = value;
    }
    protected bool oldParticle;

    protected ISemiTrailerHandler semiTrailerHandler;
    public ISemiTrailerHandler SemiTrailerHandler
    {
        get => semiTrailerHandler;
        set => semiTrailerHandler = value;
    }

    [SerializeField] protected ItemDatabase itemDatabase;

    [SerializeField] protected Transform centralPoint;

    public Transform CentralPoint { get => centralPoint; set => centralPoint = value; }
    private Trailer _semiTrailer;

    private bool _semiTrailerNotFound;

    /// <summary>
    /// Caches the Trailer found on the crane's rover enabler object; if that lookup returns
    /// nothing, _semiTrailerNotFound is set and later reads return null without searching again.
    /// </summary>
    protected Trailer SemiTrailer
    {
        get
        {
            if (_semiTrailer == null && !_semiTrailerNotFound)
            {
                _semiTrailer = CrainManipulation.Instance._roverEnabler.tyl.GetComponent<Trailer>();
            }

            if (_semiTrailer == null && !_semiTrailerNotFound)
            {
                _semiTrailerNotFound = true;
            }

            return _semiTrailer;
        }   
    }

    /// <summary>
    /// Units moved per loading tick and seconds between ticks; subclasses use both to load and to
    /// estimate load time.
    /// </summary>
    [SerializeField] protected int loadingTempoRbPerTick = 5;
    [SerializeField] protected float loadingTempoTickTime = 0.15f;

    public virtual void connectRover(IVehiclePanelController rover)
    {
        ConnectedRover = rover;
    }      
    
    // Start is called before the first frame update
    void Start()
    {
        ConnectedRover = null;
    }

    /// <summary>
    /// Undoes DisableVehicleUsagePossibility: rover enabler on, usage allowed, vehicle reset
    /// unblocked.
    /// </summary>
    protected virtual void OnDropFinished()
    {
        CrainManipulation.Instance._roverEnabler.enabled = true;
        CrainManipulation.Instance._roverEnabler.UsableRover.DisableUsagePossibility = false;

        if (ConnectedRover == null)
        {
            connectRover(CrainManipulation.Instance.RPC);
        }

        if (ConnectedRover != null)
        {
            ConnectedRover.VehicleReset.Blocked = false;
        }
    }

    public virtual void Drop()
    {
        DisableVehicleUsagePossibility();

        if (oldParticle) DustParticl.SetActive(true);

        if (rocksParticle) rocksParticle.Play();
    }

    /// <summary>
    /// Save/load state is stored before it is blocked so the load coroutine can restore it
    /// afterwards; semiTrailerHandler must already be set, as by a trigger.
    /// </summary>
    public void DropTo()
    {
        DisableVehicleUsagePossibility();

        semiTrailerHandler.SetImortality(true);

        DataManager.Instance.SaveLastStateOfCanSaveLoad();
        DataManager.Instance.BlockCanSaveLoad(true);
        StartCoroutine(AddStuffByTime());
    }

    public virtual void EmergencyDrop()
    {

    }

    protected virtual void SetKinematicParentRigidbody()
    {

    }

    public virtual IEnumerator DropStuffByTime() //this will drop stuff to surface of planet
    {
        yield return null;
    }    
    public virtual IEnumerator AddStuffByTime() //this will add stuff to trailer
    {
        yield return null;
    }

    public virtual float CalculateSimulatedAddStuffTime() //calculate time that add stuff will need
    {  
        return 0;
    }

    /// <summary>
    /// Parallel lists: entry i turns true once ProgressEnumerator's elapsed time fraction reaches
    /// progressStepPassedPointsEndValue[i]; end values must be ascending because points are marked
    /// strictly in order.
    /// </summary>
    protected List<bool> progressStepPassedPoints = new List<bool>();
    protected List<float> progressStepPassedPointsEndValue = new List<float>();

    protected Coroutine progressCor;

    protected float actualProgressInProgressEnumerator;
    /// <summary>
    /// Every 0.1 s it pushes the value lerped from startValue to endValue to the rover panel and
    /// the trailer handler. Step points are compared with the time fraction, not the lerped value:
    /// with time 7 and end values 2/7, 5/7 and 1, the first is marked once 2 s have passed. The
    /// last check runs after the final wait, when the fraction is at least 1, so for a positive
    /// time an end value of 1 is marked before the loop exits.
    /// </summary>
    protected IEnumerator ProgressEnumerator(float time, float startValue, float endValue, RoverPanelController.ProgressRoverNotification.ProgressType progressType)
    {
        actualProgressInProgressEnumerator = 0f;
        int actualStepPointID = 0;

        float startTime = Time.time;
        float actualTime = startTime;

        while(actualTime < startTime + time)
        {
            if (ConnectedRover == null)
            {
                connectRover(CrainManipulation.Instance.RPC);
            }

            if (ConnectedRover != null)
            {
                ConnectedRover.RefreshUnloadProgressPanel(Mathf.Lerp(startValue, endValue, (actualTime - startTime) / time), progressType);
            }

            semiTrailerHandler.SetProgress(Mathf.Lerp(startValue, endValue, (actualTime - startTime) / time));

            yield return new WaitForSeconds(0.1f);
            actualTime = Time.time;
            actualProgressInProgressEnumerator = Mathf.Lerp(startValue, endValue, (actualTime - startTime) / time);

            if(progressStepPassedPoints != null)
            {
                while (progressStepPassedPoints.Count > actualStepPointID && progressStepPassedPointsEndValue[actualStepPointID] <= (actualTime - startTime) / time)
                {
                    progressStepPassedPoints[actualStepPointID] = true;
                    actualStepPointID++;
                }

            }
        }

        progressCor = null;
    }

    protected virtual void DisableVehicleUsagePossibility()
    {
        CrainManipulation.Instance._roverEnabler.enabled = false;
        CrainManipulation.Instance._roverEnabler.UsableRover.DisableUsagePossibility = true;

        if (ConnectedRover == null)
        {
            connectRover(CrainManipulation.Instance.RPC);
        }

        if (ConnectedRover != null)
        {
            ConnectedRover.VehicleReset.Blocked = true;
        }
    }
}
