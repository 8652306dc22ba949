/*
 * Runs a gantry crane that swaps, stores or fetches the content on the trailer held by the
 * BigShredder on the same object, and animates a 3D printer. Each crane job is a list of integer
 * step codes in path. Decision runs the step at pathIndex and schedules a tween OnComplete or an
 * Invoke that calls Decision again, so the steps chain until step 10 hands off to stopWorking. The
 * entry methods reset pathIndex and set path and contentToSet. StartDecision then locks saving and
 * vehicle reset, and the panel's progress bar gets the summed step times from GetDecisionTime.
 * Printing runs BeforePrinting, then PrinterIsReady, then repeated Pirnting calls; progress 1
 * opens the doors and drops the item.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

/// <summary>
/// Awake reads BigShredder and PieceVitals from this GameObject, so both components must be on it.
/// </summary>
public class TrailerChanger : MonoBehaviour
{
    public delegate void trailerChanger(Trailer.SemiTruckType type);
    /// <summary>
    /// Raised in step 8 of Decision with the content type that has just been set on the trailer.
    /// </summary>
    public trailerChanger OnTrailerChange;
    public Transform mainGantry;
    public Transform gantry;        //dół-góra
    public Transform gantryGrabber; //przechwyt
    public Transform mover;         //duża przycioła do przenoszenia itemów
    /// <summary>
    /// Step 13 overwrites this with one of the four type-specific spawn points, and step 4 uses it
    /// to realign the held content.
    /// </summary>
    public Transform spownPlace;        //miejsce spawnu wyszukanego clonu 
    public Transform spownPlaceKeeper;  //miejsce spawnu wyszukanego clonu keeper
    public Transform spownPlaceContainer;   //miejsce spawu wyszukanego clonu kontenera
    public Transform spownPlaceTank;    //miejsce spawu wyszukneago clonu zbiornika
    public Transform spownPlaceTan3in1; //miejsce spawnu wyszukanego clonu szambo
    public GameObject Tank3in1;     //szambo 3 w 1 prefab
    public GameObject Tank;         //zbiornik prefab
    public GameObject Container;    //kontener prefab
    public GameObject Keeper;       //keeper prefab
    /// <summary>
    /// Set true on every Decision call and false only in stopWorking.
    /// </summary>
    public bool isWorking;          //zmiennna do sprawdzania czy jest włączona przyczepa
    [HideInInspector]
    public Transform GrabberContent;
    public MeshRenderer steelRope;      //materiał liny
    public Animator magazineDoors; //drzwi magazynu
    public AudioSource _as;
    public AudioSource _as2;
    /// <summary>
    /// Step codes 1 to 13, handled by Decision in order. Every path built here ends with 10, so the
    /// chain stops before pathIndex runs past the end of the array.
    /// </summary>
    int[] path;
    public BigShredder _shredder;
    /// <summary>
    /// Decision increments this after it schedules its callback, so the value already points at the
    /// next step by the time the callback fires.
    /// </summary>
    int pathIndex;
    /// <summary>
    /// Captured and disabled on the first Decision of a job, then re-enabled and cleared in
    /// stopWorking. Null therefore means it has not yet been captured in the current job.
    /// </summary>
    RoverEnabler mEnabler;
    Trailer.SemiTruckType contentToSet;
    /// <summary>
    /// Multiplies most step durations, for example 7 × 1.25 = 8.75 s per move. GetDecisionTime may
    /// overwrite the field with the tutorial time, and the new value stays for later jobs.
    /// </summary>
    [SerializeField] float speeedParam = 1.25f;
    /// <summary>
    /// Holds a reference to the same Transform object as mover, not a saved position, so the reset
    /// in step 10 restores the reference only.
    /// </summary>
    Transform defaultMoverTransform;
    PieceVitals pieceVitals;
    /// <summary>
    /// Created in step 13, hung on the grabber in step 3 and cleared in step 8.
    /// </summary>
    GameObject NewContent;      //zmienna do spawnu lub odejmowania wyszukanego prefabu

    [Header("Wizualizacja drukowania")]
    public GameObject PrinterMain;
    public GameObject PrinterMainMovingTransform; //  obiekt do przesuwania drukarki poziomej w pionie co będzie powodować efekt drukowania
    public GameObject PrinterHead;
    public GameObject PrinterSmallElement;
    public GameObject DoorR;
    public GameObject DoorL;
    public Animator PrinterDoors;

    /// <summary>
    /// Test value passed to Pirnting by the "Drukuj" context menu.
    /// </summary>
    [Range(0,1)]
    public float _progress;
    [Space(10)] 
    public GameObject defaultPrefab;
    /// <summary>
    /// Head targets are drawn from −maxMoveY to +maxMoveY and small-element targets from −maxMoveX
    /// to +maxMoveX.
    /// </summary>
    public float maxMoveX = 1.4f;   // Maksymalne przesunięcie dla pozycji X
    public float maxMoveY = 0.75f;   // Maksymalne przesunięcie dla pozycji Y

    /// <summary>
    /// Seconds for a full sweep across the range. For example, moving 0.7 of the 2.8-wide X range
    /// takes 3.1 × 0.25 = 0.775 s.
    /// </summary>
    public float timeMoveX = 3.1f;
    public float timeMoveY = 1.55f;
    /// <summary>
    /// Keeps the head and small-element loops running. It is cleared at 75% of print height, at
    /// progress 1, or on cancel.
    /// </summary>
    bool printing = false;
    /// <summary>
    /// RefreshPrintingMaterial loops only while this is true.
    /// </summary>
    public bool isReadyToPrint = false;
    /// <summary>
    /// Lets the finish sequence start only once per print, even if progress 1 is reported again.
    /// AfterCloseDoor resets it.
    /// </summary>
    public bool isOpenDoors = false;
    [SerializeField] float headMaterialCoroutineSpeed = 1.2f;
    Material currentMaterial;        //materiał z shader graph
    public GameObject currentPrintingObj; 
    public Transform printingBoxStartTransform;     //pozycja z shader graphami z nimi zmianami
    Rigidbody objRB;

    /// <summary>
    /// Vertical travel of the printer beam for a full print, set to 2 in BeforePrinting.
    /// </summary>
    float _heightModel;
    /// <summary>
    /// Static, so all instances share it. It is cleared before each fill.
    /// </summary>
    static List<Material> materialsPrinting = new();
    public SkinnedMeshRenderer headMaterialMesh;
    Material headMaterial;
    public Transform bone;
    Coroutine boxMaterialCor;
    Coroutine boneCor;
    Coroutine headMaterialCor;
    public ParticleSystem printingParticle;

    void Awake()
    {
        // Both lookups must succeed. StartDecision, stopWorking and every step use them without
        // checks.
        _shredder = GetComponent<BigShredder>();
        pieceVitals = GetComponent<PieceVitals>();
        defaultMoverTransform = mover;
    }

    /// <summary>
    /// do testow
    /// </summary>
    [ContextMenu("Zmień na kontener")]
    private void ChangeToContainer()
    {
        ChangeTrailerContent(Trailer.SemiTruckType.Container);
    }
    /// <summary>
    /// do testow
    /// </summary>
    [ContextMenu("Zmień na Keeper")]
    private void ChangeToKeeper()
    {
        ChangeTrailerContent(Trailer.SemiTruckType.Tipper);
    }
    /// <summary>
    /// do testow
    /// </summary>
    [ContextMenu("Zmień na zbiornik")]
    private void ChangeToTank()
    {
        ChangeTrailerContent(Trailer.SemiTruckType.Tank);
    }
    [ContextMenu("Zmień na 3 w 1")]
    private void ChangeTo3in1()
    {
        ChangeTrailerContent(Trailer.SemiTruckType.Tank3in1);
    }
    public void ChangeTrailerContent(Trailer.SemiTruckType ContentToSet)
    {
        pathIndex = 0;
        // 13 spawns the new content. Then 5, 11, 6, 7 drive to the trailer's current content and
        // grab it. 4, 12, 1, 2 lift it, centre it and lower it into the open magazine, where step
        // 3 destroys it and hangs the new content. 4, 5, 11, 6, 8 carry the new content back and
        // set it on the trailer. 4, 12, 10 return the crane.
        path = new int[] { 13,        //spawn nowej malej zawartości i przypisanie jej do grabbera
                            5, 11, 6,  7, 4, 12, 1, 2,3,     //włożenie starej zawartosci
                            4, 5, 11, 6, 8,     //przyjecie nowej zawartości
                            4, 12, 10   //wyslijmy do trailera i zabierz z rozkładnika na miejsce 

                            };
        contentToSet = ContentToSet;
        // Without a rover nothing runs, although path and contentToSet have already been
        // overwritten.
        if (_shredder.HasRover())
        {
            Trailer semi = _shredder.Trailer;
            SemiTrailerData semitrailerData = semi.ConnectedObject.GetComponent<SemiTrailerData>();
            SemiTrailerData.trailersList.Remove(semitrailerData);
            // Aims the crane at the trailer's current content: the third child of ParentPoint's
            // first child. Steps 5, 6 and 11 read this mover position as their target.
            mover.transform.position = _shredder.Trailer.ParentPoint.GetChild(0).GetChild(2).transform.position;
            GrabberContent = null;
            StartDecision();
            // With speeedParam 1.25 this path sums to 14 moves × 8.75 + 0.5 + 3 + 0.5 = 126.5 s.
            // Step 13 itself adds nothing to the total.
            _shredder.shredderPrinterPanel.startProgressBar(GetDecisionTime(path));
        }
    }
    [ContextMenu("Schowaj do magazynu")]
    public void HideTrailerContentInMagazine()
    {
        // Path: drive to and grab the current content (5, 11, 6, 7), lift, centre and lower into
        // the magazine (4, 12, 1, 2), destroy it with the trailer reset (9), lift (4) and return
        // (10). At 1.25 the total is 9 × 8.75 + 0.5 + 3 = 82.25 s.
        pathIndex = 0;

        //schowanie starej zawartości
        path = new int[] { 
            5, 11, 6,       //ciągnie do poz 0,2679695
            7, 4, 12, 1, 2,9,    //chwytanie i do poz -9
            4,  //winda w dół
            10  //do swojej pozycji 
            };
        if (_shredder.HasRover())
        {
            mover.transform.position = _shredder.Trailer.ParentPoint.GetChild(0).GetChild(2).transform.position;
            GrabberContent = null;
            Trailer semi = _shredder.Trailer;
            SemiTrailerData semitrailerData = semi.ConnectedObject.GetComponent<SemiTrailerData>();
            SemiTrailerData.trailersList.Remove(semitrailerData);

            StartDecision();
            _shredder.shredderPrinterPanel.startProgressBar(GetDecisionTime(path));
        }
    }
    /// <summary>
    /// do testow
    /// </summary>
    [ContextMenu("Weź kontener")]
    private void TakeContainer()
    {
        TakeTrailerContentFromMagazine(Trailer.SemiTruckType.Container);
    }
    /// <summary>
    /// do testow
    /// </summary>
    [ContextMenu("Weź Keeper")]
    private void TakeKeeper()
    {
        TakeTrailerContentFromMagazine(Trailer.SemiTruckType.Tipper);
    }
    /// <summary>
    /// do testow
    /// </summary>
    [ContextMenu("Weź zbiornik")]
    private void TakeTank()
    {
        TakeTrailerContentFromMagazine(Trailer.SemiTruckType.Tank);
    }
    [ContextMenu("Weź 3 w 1")]
    private void TakeTank3in1()
    {
        TakeTrailerContentFromMagazine(Trailer.SemiTruckType.Tank3in1);
    }

    public void TakeTrailerContentFromMagazine(Trailer.SemiTruckType ContentToSet)
    {
        //eventy
        GameEvents.Instance.CallOnTrailerChange();
        pathIndex = 0;
        // With speeedParam 1.25 this path sums to 9 × 8.75 + 3 + 0.5 = 82.25 s.
        path = new int[] {13,      //spawn z świata
                          1, 2,3, //winda jest w górze i przenosimy z trailera
                          4,        //winda w dół
                          5,11, 6,  //ustawienie podest w miejsce z kikuta i ciągniemy
                          8,        //opuszczenie podestu z rozkładnika  na trailera
                          4,        //winda w górę
                          12,       //odjazd na środek
                          10        //powrót na miejsce
                        };

        contentToSet = ContentToSet;
        if (_shredder.HasRover())
        {
            //dla każdej przyczepy inna pozycja
            switch (ContentToSet)
            {
                case Trailer.SemiTruckType.Container:
                    mover.transform.position = _shredder.Trailer.containerGrabPoint.position;
                    break;
                case Trailer.SemiTruckType.Tipper:
                    mover.transform.position = _shredder.Trailer.keeperGrabPoint.position;
                    break;
                case Trailer.SemiTruckType.Tank3in1:
                    mover.transform.position = _shredder.Trailer.tank3In1GrabPoint.position;
                    break;
                case Trailer.SemiTruckType.Tank:
                    mover.transform.position = _shredder.Trailer.tankGrabPoint.position;
                    break;
                case Trailer.SemiTruckType.None:
                    break;
                default:
                    break;
            }
            // Step 8 resets this trigger once the content is on the trailer.
            _shredder.Trailer.m_Animator.SetTrigger("PickUp");
            GrabberContent = null;
            StartDecision();
            _shredder.shredderPrinterPanel.startProgressBar(GetDecisionTime(path));
        }
        else
        {
            Debug.Log("Trailer nuLL");
        }
    }

    private void StartDecision()
    {
        // Raised to 1 for the whole job; stopWorking sets it back to 0.
        pieceVitals.m_Resistance = 1f;
        // The current save/load permission must be stored before blocking it, or stopWorking would
        // restore the blocked state.
        DataManager.Instance.SaveLastStateOfCanSaveLoad();
        DataManager.Instance.BlockCanSaveLoad(true, true);
        _shredder.RoverEnabler.VehicleReset.Blocked = true;

        // Runs the first step at once; every later step runs from a callback.
        Decision();
        
    }
    /// <summary>
    /// Sums the per-step times; an empty array gives 0.
    /// </summary>
    float GetDecisionTime(int[] value)
    {
        float totalTime = 0;
        foreach (int item in value) 
        { 
            totalTime += GetDecisionTime(item);
        }
        return totalTime;
    }
    /// <summary>
    /// Mirrors the tween and Invoke durations used in Decision. Steps 3, 7, 8 and 9 have fixed
    /// times, while 13 and unknown codes count as 0.
    /// </summary>
    private float GetDecisionTime(int value)
    {
        if (TutorialHelper.SpeedUpSemiTrailerChange)
        {
            speeedParam = TutorialHelper.TimeToChange;
        }

        switch (value)
        {
            case 1:
                return 7f * speeedParam;
            case 2:
                return 7f * speeedParam;
            case 3:
                return 3f;
            case 4:
                return 7f * speeedParam;
            case 5:
                return 7f * speeedParam;
            case 6:
                return 7f * speeedParam;
            case 7:
                return 0.5f;
            case 8:
                return 0.5f;
            case 9:
                return 3f;
            case 10:
                return 7f * speeedParam;
            case 11:
                return 7f * speeedParam;
            case 12:
                return 7f * speeedParam;
            default:
                return 0f;
        }
    }
    /// <summary>
    /// Each case schedules exactly one continuation: a tween OnComplete or an Invoke back into
    /// Decision. Case 10 is the exception and completes into stopWorking, and an unknown code ends
    /// the chain.
    /// </summary>
    private void Decision()
    {
        isWorking = true;
        // Only the first step of a job captures and disables the rover enabler.
        if(mEnabler == null)
        {
            mEnabler = _shredder.RoverEnabler;
            _shredder.RoverEnabler.enabled = false;
        }
        
        
        switch (path[pathIndex])
        {
            
            case 1:         //Opuszczenie chwytaka i otworzenie magazynu
                _as.Stop();
                if (!magazineDoors.GetBool("isOpen"))
                {
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 22);
                    magazineDoors.SetBool("isOpen", true);

                }

               

                // Freezes the trailer body while the crane works; step 10 removes the constraints.
                _shredder.Trailer.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

                // Parenting mover to mainGantry lets it travel with the main gantry. Steps 11 and
                // 12 detach it again before moving mainGantry.
                if (mover.parent != mainGantry)
                {
                    mover.parent = mainGantry;
                }
                if (GrabberContent != null)
                {
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 18, true);

                }

                // Lowers the gantry to local Y −8.5, the magazine level.
                gantry.DOLocalMoveY(-8.5f, 7f * speeedParam).SetEase(Ease.InOutQuint).OnComplete(new TweenCallback(Decision));
                break;
            case 2:         //Spuszczenie chwytaka w kierunku przyczepy 
                _as.Stop();
                if (GrabberContent != null)
                {
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 21, true);

                }
                else
                {
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 19, true);

                }

                // Lowers the grabber to local Z −9. The rope shader's "_Lenght" grows to 30 over
                // the same time so the rope keeps pace.
                gantryGrabber.DOLocalMoveZ(-9f, 7f * speeedParam).SetEase(Ease.InOutQuad).OnComplete(new TweenCallback(Decision));
                steelRope.material.DOFloat(30f, "_Lenght", 7f * speeedParam);
                break;
            case 3:         //Spawn i przypisanie prefabu
                if (GrabberContent != null)
                {
                    // Removes the old content in this same frame, before NewContent takes its
                    // place on the grabber.
                    DestroyImmediate(GrabberContent.gameObject);
                }
                if (_shredder.Trailer.WhatIsConnected == Trailer.SemiTruckType.None)
                {
                    _shredder.Trailer.WaitForContentFromCrusher();
                }
                // Needs NewContent from an earlier step 13 in the same path.
                _shredder.shredderPrinterPanel.setParameterToDeploying(NewContent);
                // The content is zeroed under its spawn point first. SetParent keeps world
                // position by default, so it joins the grabber at the spawn point and only its
                // local Y is then set to −0.3.
                NewContent.transform.localPosition = Vector3.zero;
                NewContent.transform.localEulerAngles = Vector3.zero;
                GrabberContent = NewContent.transform;
                GrabberContent.SetParent(gantryGrabber);
                GrabberContent.transform.localPosition = new Vector3(GrabberContent.transform.localPosition.x, -0.3f, GrabberContent.transform.localPosition.z);
                GrabberContent.GetComponent<SemiTrailerData>().attached = true;
                Invoke("Decision", 3f);

                break;
            case 4:         //Uniesienie chwytaka 
                _as.Stop();
                if (GrabberContent != null)
                {
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 21, true);

                }
                else
                {
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 19, true);

                }

                // Step 2 drops the grabber to −9, so below −8 means it is down. The content is
                // snapped to spownPlace and re-parented, keeping that aligned pose.
                if (GrabberContent != null && gantryGrabber.localPosition.z < -8f)
                {
                    GrabberContent.SetParent(spownPlace);
                    GrabberContent.transform.localPosition = Vector3.zero;
                    GrabberContent.transform.localEulerAngles = Vector3.zero;
                    GrabberContent.SetParent(gantryGrabber);
                }
                // Raises the grabber to local Z −1 and shortens the rope to 6.
                gantryGrabber.DOLocalMoveZ(-1f, 7f * speeedParam).SetEase(Ease.InOutQuad).OnComplete(new TweenCallback(Decision));
                steelRope.material.DOFloat(6f, "_Lenght", 7f * speeedParam);
                break;
            case 5:         //Główny gantry do tyłu
                _as.Stop();
                if (GrabberContent != null)
                {
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 18, true);

                }

                if (mover.parent != mainGantry)
                {
                    mover.parent = mainGantry;
                }
                // Mover has just been made a child of mainGantry, so its local Y is read in
                // mainGantry's space.
                gantry.DOLocalMoveY(mover.transform.localPosition.y, 7f * speeedParam).SetEase(Ease.InOutQuint).OnComplete(new TweenCallback(Decision));
                _shredder.Trailer.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
                break;
            case 6:         //Chwycenie przyczepy na kikucie
                _as.Stop();
                if (GrabberContent != null)
                {
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 21, true);

                }
                else
                {
                    MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 19, true);

                }

                if (GrabberContent != null)
                {
                    // For both tank types the first child's BoxCollider is switched off while the
                    // content is lowered.
                    if (contentToSet == Trailer.SemiTruckType.Tank || contentToSet == Trailer.SemiTruckType.Tank3in1)
                    {
                        GrabberContent.GetChild(0).GetComponent<BoxCollider>().enabled = false;
                    }
                }

                // Unlike steps 2 and 4, this move is in world space, to the mover's world Y.
                gantryGrabber.DOMoveY(mover.transform.position.y, 7f * speeedParam).SetEase(Ease.InOutQuad).OnComplete(new TweenCallback(Decision));
                steelRope.material.DOFloat(30f, "_Lenght", 7f * speeedParam);
                break;
            case 7:     //Przyczepa do schowania
                _as.Stop();
                MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 20);

                // Takes the trailer's first child under ParentPoint, marks the trailer empty and
                // lets its body move again.
                GrabberContent = _shredder.Trailer.ParentPoint.GetChild(0);
                GrabberContent.SetParent(gantryGrabber);
                _shredder.Trailer.WhatIsConnected = Trailer.SemiTruckType.None;
                _shredder.Trailer.GetComponent<Rigidbody>().isKinematic = false;
                Invoke("Decision", 0.5f);
                break;
            case 8:         //Przyczepa z grabbera na trailer
                _as.Stop();
                MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 20);

                // Sibling index 0 keeps the content as ParentPoint's first child, which the
                // GetChild(0) reads here, in step 7 and in the entry methods rely on.
                GrabberContent.SetParent(_shredder.Trailer.ParentPoint);
                GrabberContent.SetSiblingIndex(0);
                _shredder.Trailer.ParentPoint.GetChild(0).localPosition = Vector3.zero;
                _shredder.Trailer.ParentPoint.GetChild(0).localRotation = Quaternion.Euler(Vector3.zero);
                _shredder.Trailer.SetFromCrusher(contentToSet, GrabberContent);
                _shredder.Trailer.GetComponent<Rigidbody>().isKinematic = false;
                NewContent = null;
                _shredder.Trailer.m_Animator.ResetTrigger("PickUp");
                if (OnTrailerChange != null)
                {
                    OnTrailerChange(contentToSet);
                }
                Invoke("Decision", 0.5f);
                
                break;
            case 9:        //Kasowanie przyczepy z trailera do niszczenia
                _as.Stop();
                MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 23);
                MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 24);
                // Resets the trailer, then destroys the held content at the end of the frame.
                _shredder.Trailer.ResetTrailer();
                Destroy(GrabberContent.gameObject);
                Invoke("Decision", 3f);

                break;
            case 10:        //Animacja z powrotem grabbera na miejsce i zamknięcie magazynu
                _as.Stop();
                MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 22);

                magazineDoors.SetBool("isOpen", false);
                // Completes into stopWorking instead of Decision, ending the chain. pathIndex is
                // still incremented below.
                gantry.DOLocalMoveY(-10.6f, 7f * speeedParam).SetEase(Ease.InOutQuint).OnComplete(new TweenCallback(stopWorking));
                mover = defaultMoverTransform;
                contentToSet = Trailer.SemiTruckType.None;
                _shredder.Trailer.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                _shredder.Trailer.isPicking = false;
                break;
            case 11:        //Główny gantry do przodu
                _as.Stop();
                MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 18, true);

                // As a sibling of mainGantry, mover's local X is in the same space as
                // mainGantry's. Moving to it lines the gantry up with the mover.
                if (mover.parent == mainGantry)
                {
                    mover.parent = mainGantry.parent;
                }
                mainGantry.DOLocalMoveX(mover.transform.localPosition.x, 7f * speeedParam).SetEase(Ease.InOutQuad).OnComplete(new TweenCallback(Decision));
                break;
            case 12:        //Główny gantry do domyślnej pozycji
                _as.Stop();
                MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 18, true);

                if (mover.parent == mainGantry)
                {
                    mover.parent = mainGantry.parent;
                }
                // −0.37 is the gantry's central position.
                mainGantry.DOLocalMoveX(-0.37f, 7f * speeedParam).SetEase(Ease.InOutQuad).OnComplete(new TweenCallback(Decision));
                break;
            case 13:     //Spawn nowego wyszukanego modelu
                // The Rigidbody is set on the prefab asset before Instantiate, so the clone starts
                // kinematic and without gravity. Only the Container gets SetId(-1).
                switch (contentToSet)
                {
                    case Trailer.SemiTruckType.Container:
                        Container.GetComponent<Rigidbody>().isKinematic = true;
                        Container.GetComponent<Rigidbody>().useGravity = false;
                        NewContent = Instantiate(Container, spownPlaceContainer);
                        NewContent.transform.SetParent(spownPlaceContainer);
                        mover.transform.position = _shredder.Trailer.containerGrabPoint.position;
                        spownPlace = spownPlaceContainer;
                        NewContent.GetComponent<SemiTrailerData>().SetId(-1);
                        break;
                    case Trailer.SemiTruckType.Tipper:
                        Keeper.GetComponent<Rigidbody>().isKinematic = true;
                        Keeper.GetComponent<Rigidbody>().useGravity = false;
                        NewContent = Instantiate(Keeper, spownPlaceKeeper);
                        mover.transform.position = _shredder.Trailer.keeperGrabPoint.position;
                        spownPlace = spownPlaceKeeper;
                        break;
                    case Trailer.SemiTruckType.Tank:
                        Tank.GetComponent<Rigidbody>().isKinematic = true;
                        Tank.GetComponent<Rigidbody>().useGravity = false;
                        NewContent = Instantiate(Tank, spownPlaceTank);
                        mover.transform.position = _shredder.Trailer.tankGrabPoint.position;
                        spownPlace = spownPlaceTank;
                        break;
                    case Trailer.SemiTruckType.Tank3in1:
                        Tank3in1.GetComponent<Rigidbody>().isKinematic = true;
                        Tank3in1.GetComponent<Rigidbody>().useGravity = false;
                        NewContent = Instantiate(Tank3in1, spownPlaceTan3in1);
                        NewContent.transform.SetParent(spownPlaceTan3in1);
                        mover.transform.position = _shredder.Trailer.tank3In1GrabPoint.position;
                        spownPlace = spownPlaceTan3in1;
                        break;

                    default:
                        break;
                }
                NewContent.GetComponent<SemiTrailerData>().attached = true;
                // Short 0.2 s wait; GetDecisionTime counts this step as 0.
                Invoke("Decision", 0.2f);
                break;
            default:
                break;
        }
        // Runs after the callback has been scheduled. Every continuation fires later, so it reads
        // the next index.
        pathIndex++;
    }

    /// <summary>
    /// Undoes StartDecision. It needs mEnabler, which only a Decision run sets, so it must follow a
    /// job.
    /// </summary>
    public void stopWorking()
    {
        pieceVitals.m_Resistance = 0f;
        _as.Stop();

        isWorking = false;
        _shredder.shredderPrinterPanel.trailerChangerStopWorking();
        mEnabler.enabled = true;
        mEnabler = null;

        DataManager.Instance.RestoreLastStateOfCanSaveLoad();
        _shredder.RoverEnabler.VehicleReset.Blocked = false;
    }
     /// <summary>
    /// Do testów
    /// </summary>
    [ContextMenu("Drukuj")]
    void SetPrint()
    {
        Pirnting(_progress);
    }

    /// <summary>
    /// Puts the object back at its start pose. The first call caches the body, the first material
    /// and the head's own material instance, so a null objRB marks the first call. Later calls
    /// cancel a pending PrintingDone.
    /// </summary>
    public void BeforePrinting()
    {
        isReadyToPrint = false;
        currentPrintingObj.transform.localPosition = printingBoxStartTransform.localPosition;
        currentPrintingObj.transform.localRotation = printingBoxStartTransform.localRotation;
        if (objRB == null) 
        {
            objRB = currentPrintingObj.GetComponent<Rigidbody>();
            materialsPrinting.Clear();
            currentPrintingObj.GetComponent<MeshRenderer>().GetMaterials(materialsPrinting);
            currentMaterial = materialsPrinting[0];
            headMaterial = headMaterialMesh.material;
        }
        else
        {
            CancelInvoke("PrintingDone");
        }

        // Raises the printer beam to 3.23 over 3 s, then PrinterIsReady starts the print.
        _heightModel = 2f;
        PrinterMain.transform.DOLocalMoveY(3.23f, 3f).SetEase(Ease.OutExpo).OnComplete(PrinterIsReady);
    
    }

    void PrinterIsReady()
    {
        // Resets progress to 0 and aligns the moving transform with the beam, so height is
        // measured from the base.
        currentPrintingObj.SetActive(true);
        currentMaterial.SetFloat("_Progress", 0);
        isReadyToPrint = true;
        PrinterMainMovingTransform.transform.position = PrinterMain.transform.position;
        // The printing flag stops a second set of loops and coroutines from starting if the
        // printer is readied again mid-print.
        if (!printing)
        {
            printing = true;
            boxMaterialCor = StartCoroutine(RefreshPrintingMaterial());
            if(headMaterialCor != null)
            {
                StopCoroutine(headMaterialCor);
            }
            headMaterialCor = StartCoroutine(headMaterialEnumerator(0,1));
            PrinterHeadMoving();


            PrintinSmallMoving();
            boneCor = StartCoroutine(boneEnumerator());
        }
    }
    /// <summary>
    /// Each frame the bone closes 18% of the gap to the head's Y and the small element's X. A gap
    /// of 1.0 shrinks to 0.82, then to about 0.67.
    /// </summary>
    private IEnumerator boneEnumerator()
    {
        while (true)
        {
            yield return null;

            float newY = Mathf.Lerp(bone.transform.localPosition.y, PrinterHead.transform.localPosition.y, 0.18f);
            float newX = Mathf.Lerp(bone.transform.localPosition.x, PrinterSmallElement.transform.localPosition.x, 0.18f);
            bone.transform.localPosition = new Vector3(newX, newY, bone.transform.localPosition.z);

        }
    }

    void stopBoneEnumerator()
    {
        if (boneCor != null)
        {
            StopCoroutine(boneCor);
        }
    }
    /// <summary>
    /// While printing, the head picks a random Y in ±maxMoveY and chains itself on completion. Once
    /// printing is false it glides to 0 and stops. For example, 0.75 to −0.75 takes 1.5 / 1.5 ×
    /// 1.55 = 1.55 s.
    /// </summary>
    void PrinterHeadMoving()
    {
        if (!printing)
        {
            float _tragetY = 0f;
            if (!_as2.isPlaying)
            {
                MonoSingleton<SoundManager>.Instance.PlayClip(_as2, MonoSingleton<SoundManager>.Instance.buildingClips, 17);
            }
            float timeToMove = Mathf.Abs(PrinterHead.transform.localPosition.y - _tragetY) / (maxMoveY * 2f) * timeMoveY;
            PrinterHead.transform.DOLocalMoveY(_tragetY, timeToMove).SetEase(Ease.Linear);
        }
        else
        {
            float newY = Random.Range(-maxMoveY, maxMoveY);
            if (!_as2.isPlaying)
            {
                MonoSingleton<SoundManager>.Instance.PlayClip(_as2, MonoSingleton<SoundManager>.Instance.buildingClips, 17);
            }
            float timeToMove = Mathf.Abs(PrinterHead.transform.localPosition.y - newY) / (maxMoveY*2f) * timeMoveY;
            PrinterHead.transform.DOLocalMoveY(newY, timeToMove).SetEase(Ease.Linear).OnComplete(PrinterHeadMoving);
        }
    }
    /// <summary>
    /// While printing, it loops on random X targets. Once printing is false, it makes one last
    /// random move and then stops the bone coroutine. From −1.4 to 0 takes 1.4 / 2.8 × 3.1 = 1.55
    /// s.
    /// </summary>
    void PrintinSmallMoving()
    {
        if (!printing)
        {
            if (!_as2.isPlaying)
            {
                MonoSingleton<SoundManager>.Instance.PlayClip(_as2, MonoSingleton<SoundManager>.Instance.buildingClips, 17);
            }
            float newX = Random.Range(-maxMoveX, maxMoveX);
            float timeToMove = Mathf.Abs(PrinterSmallElement.transform.localPosition.x - newX) / (maxMoveX * 2f) * timeMoveX; 
            PrinterSmallElement.transform.DOLocalMoveX(newX, timeToMove).SetEase(Ease.Linear).OnComplete(stopBoneEnumerator);
        }
        else
        {
            if (!_as2.isPlaying)
            {
                MonoSingleton<SoundManager>.Instance.PlayClip(_as2, MonoSingleton<SoundManager>.Instance.buildingClips, 17);
            }
            float newX = Random.Range(-maxMoveX, maxMoveX);
            float timeToMove = Mathf.Abs(PrinterSmallElement.transform.localPosition.x - newX) / (maxMoveX * 2f) * timeMoveX;
            PrinterSmallElement.transform.DOLocalMoveX(newX, timeToMove).SetEase(Ease.Linear).OnComplete(PrintinSmallMoving);
        }
    }

    /// <summary>
    /// Ramps "_StartStop" upward by headMaterialCoroutineSpeed per second, clamped between the two
    /// values. Both calls here go upward: 0 to 1 and −1 to 0, each taking 1 / 1.2 ≈ 0.83 s.
    /// </summary>
    IEnumerator headMaterialEnumerator(float startValue, float targetValue)
    {
        headMaterial.SetFloat("_StartStop", startValue);
        // Particles stop when a ramp toward 0 begins and play once a ramp reaches 1.
        if (targetValue == 0)
        {
            printingParticle.Stop();
        }

        while (Mathf.Abs(targetValue-startValue) > Mathf.Epsilon)
        {
            yield return null;
            startValue = Mathf.Clamp(startValue + Time.deltaTime * headMaterialCoroutineSpeed, Mathf.Min(startValue, targetValue), Mathf.Max(startValue, targetValue));
            headMaterial.SetFloat("_StartStop", startValue);
        }
        if (Mathf.Approximately(targetValue, 1f))
        {
            printingParticle.Play();
        }
        // Cleared so callers can tell that no ramp is running.
        headMaterialCor = null;
    }

    public void Pirnting(float progress)
    {
        PirntingUpdate(progress, _heightModel);
    }

    /// <summary>
    /// Progress maps to beam height between 3.23 and 3.23 + height; Mathf.Lerp clamps progress to
    /// 0..1. For example, 0.5 with height 2 gives 4.23, reached over 1 s.
    /// </summary>
    void PirntingUpdate(float progress, float height)
    {
        float newY = Mathf.Lerp(3.23f,height + 3.23f,progress);
        PrinterMainMovingTransform.transform.DOLocalMoveY(newY, 1f).SetEase(Ease.Linear);
        if (Mathf.Approximately(progress,1))
        {
            if (!isOpenDoors)
            {
                isOpenDoors = true;
                printing = false;
                // At progress 1 the doors open after 1 s, the item drops, CloseDoors runs at 2.3 s
                // and PrintingDone at 3 s.
                Invoke("PrintingDone", 3);
                Invoke("OpenDoor", 1);
            }
        }
    }

    /// <summary>
    /// Each frame, progress is the beam's height above 3.23 divided by the model height. A beam at
    /// 4.23 gives 0.5.
    /// </summary>
    IEnumerator RefreshPrintingMaterial()
    {
        bool stopped = false;

        while (isReadyToPrint)
        {
            yield return null;
            float newProgress = (PrinterMainMovingTransform.transform.localPosition.y - 3.23f) / _heightModel;
            currentMaterial.SetFloat("_Progress", newProgress);
            float newHeight = PrinterMainMovingTransform.transform.localPosition.y - 3.23f;
            // Above 68% of the height, PrinterMain stops following the moving transform. Above
            // 75%, or 1.5 units for height 2, the head loops stop once and the head material ramps
            // down.
            if (newHeight > _heightModel*0.68f)
            {
                if (!stopped && newHeight > _heightModel*0.75f) 
                {
                    printing = false;
                    stopped = true;
                    if (headMaterialCor != null)
                    {
                        StopCoroutine(headMaterialCor);
                    }
                    headMaterialCor = StartCoroutine(headMaterialEnumerator(-1,0));
                }
            }
            else
            {
                PrinterMain.transform.position = PrinterMainMovingTransform.transform.position;
            }
        }
    }

    /// <summary>
    /// Needs objRB and headMaterial from an earlier BeforePrinting. PrintingDone raises the beam to
    /// 6.2 and stops the material coroutine.
    /// </summary>
    public void CanclePrinting()
    {
        printing = false;
        StopAllDoTweens();
        PrintingDone();
        if (headMaterialCor != null)
        {
            StopCoroutine(headMaterialCor);
        }
        currentPrintingObj.SetActive(false);
        objRB.isKinematic = true;
        printingParticle.Stop();
        headMaterial.SetFloat("_StartStop", 0);
    }

    void OpenDoor()
    {
        // The item is released as the doors start opening.
        PrinterDoors.SetBool("isOpen", true);
        DropPrintingItem();
    }

    void DropPrintingItem()
    {
        objRB.isKinematic = false;
        // After 1.3 s the item is hidden and the doors close. 0.2 s later the body turns kinematic
        // again and the finish guard resets.
        Invoke("CloseDoors", 1.3f);
    }

    void CloseDoors()
    {
        currentPrintingObj.SetActive(false);
        PrinterDoors.SetBool("isOpen", false);
        MonoSingleton<SoundManager>.Instance.PlayClip(_as2, MonoSingleton<SoundManager>.Instance.buildingClips, 22);
        Invoke("AfterCloseDoor", 0.2f);
    }

    void AfterCloseDoor()
    {
        objRB.isKinematic = true;
        isOpenDoors = false;
    }

    void PrintingDone()
    {
        // Lifts the beam to 6.2 away from the print area.
        PrinterMain.transform.DOLocalMoveY(6.2f, 3f).SetEase(Ease.OutExpo);
        if(boxMaterialCor != null)
        {
            StopCoroutine(boxMaterialCor);
        }
    }

    /// <summary>
    /// DOKill stops these tweens without running their OnComplete, so the head and small-element
    /// loops end here too.
    /// </summary>
    void StopAllDoTweens()
    {
        PrinterMain.transform.DOKill();
        PrinterMainMovingTransform.transform.DOKill();
        PrinterSmallElement.transform.DOKill();
        PrinterHead.transform.DOKill();
    }
}
